/*
 * Reads the rule file embedded in each built sample program and loads it into the shared
 * RuleFactory.Instance. It checks the trigger, documented method and assign action of the first
 * reaction rule, then feeds the same text to a rule table control on a shown form and checks its
 * cells.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using R2ML;
using Xunit;

namespace EventAbstractionAPI.Tests
{
    /// <summary>The WPF samples do not run here; their embedded rules are read from their built programs.</summary>
    public class SampleProgramTests
    {
        internal static string RepositoryRoot
        {
            // Goes four directories up from the test output folder, so tests/bin/Debug/net48/
            // resolves to the repository root.
            get { return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../..")); }
        }

        private static string EmbeddedRules(string part)
        {
            // tests/bin/<Configuration>/net48/: the programs are built in the same configuration.
            string configuration = Path.GetFileName(Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)));
            // With a base directory of tests/bin/Release/net48/, configuration is "Release".
            // Assembly.LoadFile needs an absolute path, which RepositoryRoot supplies.
            Assembly program = Assembly.LoadFile(Path.Combine(RepositoryRoot, part, "bin", configuration, "net48", "WindowsApplication.exe"));
            using (StreamReader reader = new StreamReader(program.GetManifestResourceStream("WindowsApplication.ReactionRules.r2ml")))
                return reader.ReadToEnd();
        }

        [Theory]
        [InlineData("002_WindowsApplication", "MouseDown", "IsEnabled", "false", "xpath://*[@Tag='PrintItem']")]
        [InlineData("005_WindowsApplication", "TripleClick", "Height", "100", "xpath://*[@Name='button1']")]
        public void EachSampleEmbedsTheRuleItsEventLoopAndActionsRelyOn(string part, string eventType, string property, string value, string query)
        {
            string rules = EmbeddedRules(part);
            RuleFactory.Instance.LoadRules(rules);
            // The rules are read back from the singleton after loading, and only the first
            // reaction rule is checked.
            ReactionRule rule = RuleFactory.Instance.ruleBase.ruleSet.getReactionRules()[0];
            Assert.Equal(eventType, rule.triggeringEvent.messageEventExpression.eventType);
            Assert.Equal("xpath://button1", rule.triggeringEvent.messageEventExpression.sender);
            Assert.Equal("method1", rule.Documentation.SourceCode.MethodInstance.Name);
            Assert.Equal(property, rule.producedAction.assignActionExpression.propertyID);
            Assert.Equal(value, rule.producedAction.assignActionExpression.arguements[0].lexicalValue);
            Assert.Equal(query, rule.producedAction.assignActionExpression.contextArguement[0].name);

            // The rule editor shows the same file in the rule table.
            using (Form form = new Form())
            {
                RuleTableCtrl.RuleTableCtrl table = new RuleTableCtrl.RuleTableCtrl();
                form.Controls.Add(table);
                form.Show();
                table.updateUI(rules);
                // Cells are found by name with a recursive search over row 1, columns 1, 2, 4, 5
                // and 6; for the 005 case, column 2 must read "TripleClick" and column 6 "100".
                // Single throws unless exactly one control matches.
                Assert.Equal(new[] { "xpath://button1", eventType, query, property, value },
                    new[] { 1, 2, 4, 5, 6 }.Select(c => table.Controls.Find("txtbx&1&" + c, true).Single().Text));
            }
        }
    }
}
