using System;
using System.IO;
using System.Reflection;
using R2ML;
using Xunit;

namespace EventAbstractionAPI.Tests
{
    /// <summary>The WPF samples do not run here; their embedded rules are read from their built programs.</summary>
    public class SampleProgramTests
    {
        internal static string RepositoryRoot
        {
            get { return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../..")); }
        }

        private static ReactionRule LoadEmbeddedRules(string part)
        {
            // tests/bin/<Configuration>/net48/: the programs are built in the same configuration.
            string configuration = Path.GetFileName(Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)));
            Assembly program = Assembly.LoadFile(Path.Combine(RepositoryRoot, part, "bin", configuration, "net48", "WindowsApplication.exe"));
            using (StreamReader reader = new StreamReader(program.GetManifestResourceStream("WindowsApplication.ReactionRules.r2ml")))
                RuleFactory.Instance.LoadRules(reader.ReadToEnd());
            return RuleFactory.Instance.ruleBase.ruleSet.getReactionRules()[0];
        }

        [Theory]
        [InlineData("002_WindowsApplication", "MouseDown", "IsEnabled", "false", "xpath://*[@Tag='PrintItem']")]
        [InlineData("005_WindowsApplication", "TripleClick", "Height", "100", "xpath://*[@Name='button1']")]
        public void EachSampleEmbedsTheRuleItsEventLoopAndActionsRelyOn(string part, string eventType, string property, string value, string query)
        {
            ReactionRule rule = LoadEmbeddedRules(part);
            Assert.Equal(eventType, rule.triggeringEvent.messageEventExpression.eventType);
            Assert.Equal("xpath://button1", rule.triggeringEvent.messageEventExpression.sender);
            Assert.Equal("method1", rule.Documentation.SourceCode.MethodInstance.Name);
            Assert.Equal(property, rule.producedAction.assignActionExpression.propertyID);
            Assert.Equal(value, rule.producedAction.assignActionExpression.arguements[0].lexicalValue);
            Assert.Equal(query, rule.producedAction.assignActionExpression.contextArguement[0].name);
        }
    }
}
