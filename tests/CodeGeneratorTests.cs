/*
 * Runs the build host over a scratch folder under the temp directory and checks the files it
 * writes there. The first test copies three files of the 002 sample program and adds a rule file
 * with three rules and a second window under Views. It then builds and checks the generated loop
 * and actions text, checks that each checked file parses as C#, and checks that the copied files
 * keep their text. A second build must leave the outputs as they were. The second test builds a
 * folder with no rule file and checks that nothing is generated or inserted.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using VisualStudio;
using Xunit;

namespace EventAbstractionAPI.Tests
{
    /// <summary>The code generator add-in in devenv's build host, as `devenv.exe FOLDER /build` runs it.</summary>
    public class CodeGeneratorTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder name. Nothing
        /// creates the folder until a test does, and Dispose's recursive delete expects it to
        /// exist.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Takes a path relative to the scratch folder; names with forward slashes, such as
        /// Event_Handling/Event_Loop.cs, are combined as given.
        /// </summary>
        private string Read(string name)
        {
            return File.ReadAllText(Path.Combine(_folder, name));
        }

        /// <summary>
        /// Passes when the Roslyn parser reports no error-severity diagnostic. This is a syntax
        /// check only, so names or types the generated code cannot resolve do not fail it.
        /// </summary>
        private static void AssertParses(string code)
        {
            Assert.DoesNotContain(CSharpSyntaxTree.ParseText(code).GetDiagnostics(), d => d.Severity == DiagnosticSeverity.Error);
        }

        [Fact]
        public void BuildGeneratesTheEventLoopAndActionsAndStartsTheLoopInWindowsOnce()
        {
            // 002's program without its event loop and actions, with a second window in a folder.
            string program = Path.Combine(SampleProgramTests.RepositoryRoot, "002_WindowsApplication", "src");
            // Creating Views also creates the scratch folder itself.
            Directory.CreateDirectory(Path.Combine(_folder, "Views"));
            foreach (string file in new[] { "App.cs", "Window1.xaml", "Window1.xaml.cs" })
                File.Copy(Path.Combine(program, file), Path.Combine(_folder, file));
            // The first rule's call gets a quote and a backslash in its string and a second, untyped argument;
            // a third rule calls open() as the table writes it: one empty untyped argument.
            File.WriteAllText(Path.Combine(_folder, "ReactionRules.r2ml"), R2MLTests.TwoRules
                .Replace("lexicalValue=\"hi\" />", "lexicalValue=\"h&quot;i\\\" /><r2ml:TypedLiteral r2ml:datatypeID=\"\" r2ml:lexicalValue=\"4\" />").Replace("</r2ml:ReactionRuleSet>",
                "<r2ml:ReactionRule r2ml:ruleID=\"rule3\"><r2ml:Documentation><r2ml:SourceCode><r2ml:Method>method3</r2ml:Method></r2ml:SourceCode></r2ml:Documentation>" +
                "<r2ml:triggeringEvent><r2ml:MessageEventExpression r2ml:eventType=\"KeyDown\" r2ml:sender=\"//TextBox\" /></r2ml:triggeringEvent><r2ml:producedAction>" +
                "<r2ml:InvokeActionExpression r2ml:operationID=\"open\"><r2ml:arguments><r2ml:TypedLiteral r2ml:datatypeID=\"\" r2ml:lexicalValue=\"\" /></r2ml:arguments>" +
                "<r2ml:contextArgument><r2ml:objectVariable name=\"//TextBox\" /></r2ml:contextArgument></r2ml:InvokeActionExpression></r2ml:producedAction></r2ml:ReactionRule></r2ml:ReactionRuleSet>"));
            // A window's code-behind is an item of its markup.
            File.WriteAllText(Path.Combine(_folder, "Views", "Window2.xaml"), "");
            // Window2's constructor body ends with the Title assignment, and the check below
            // expects the loop start to be inserted right after it.
            File.WriteAllText(Path.Combine(_folder, "Views", "Window2.xaml.cs"),
                "namespace WindowsApplication\n{\n    public class Window2 : System.Windows.Window\n    {\n        public Window2()\n        {\n            Title = \"Second\";\n        }\n    }\n}\n");

            new BuildHost(_folder).Build();

            // In the expected actions below, rule 1's string h"i\ appears with its quote and
            // backslash escaped and its untyped 4 as a bare number. Rule 3's single empty untyped
            // argument appears as no argument at all. Runs of whitespace are collapsed before
            // comparing.
            string loop = Read("Event_Handling/Event_Loop.cs"), actions = Read("Event_Handling/Actions.cs");
            // Singleline lets .* span lines, so the pattern needs the MouseDown case, its index
            // written as 1 - 1 and its call to method1 before the Click case with 2 - 1 and
            // method2.
            Assert.Matches(new Regex("case \"MouseDown\":.*getReactionRules\\(\\)\\[1 - 1\\].*_actions.method1\\(e\\);.*case \"Click\":.*getReactionRules\\(\\)\\[2 - 1\\].*_actions.method2\\(e\\);", RegexOptions.Singleline), loop);
            // The resource name joins WindowsApplication and the rule file's name.
            Assert.Contains("GetManifestResourceStream(\"WindowsApplication.ReactionRules.r2ml\")", loop);
            // Each method runs its own rule's action.
            Assert.Equal(new[] {
                "method1(ICapturedEvent evt) { AOM.Execute(\"//RichTextBox\", ApplicationObjectModel.CallType.Method, \"Focus\", \"h\\\"i\\\\\", 4); }",
                "method2(ICapturedEvent evt) { AOM.Execute(\"//*[@Tag='PrintItem']\", ApplicationObjectModel.CallType.Property, \"IsEnabled\", false); }",
                "method3(ICapturedEvent evt) { AOM.Execute(\"//TextBox\", ApplicationObjectModel.CallType.Method, \"open\"); }" },
                Regex.Matches(actions, "method\\d\\(.*?}", RegexOptions.Singleline).Cast<Match>().Select(m => Regex.Replace(m.Value, "\\s+", " ")));
            AssertParses(loop);
            AssertParses(actions);
            string window2 = Read("Views/Window2.xaml.cs");
            // The start line goes at the end of the constructor body, unindented, with only a
            // newline before the closing brace's indentation.
            Assert.Contains("Title = \"Second\";\nEventLoop c = new EventLoop();\n        }", window2);
            AssertParses(window2);
            // Window1 and App must keep exactly the text copied from the sample.
            Assert.Equal(File.ReadAllText(Path.Combine(program, "Window1.xaml.cs")), Read("Window1.xaml.cs"));
            Assert.Equal(File.ReadAllText(Path.Combine(program, "App.cs")), Read("App.cs"));

            // Building again over its own output must not insert a second start line, and it must
            // rewrite the loop file with the same text.
            new BuildHost(_folder).Build();
            Assert.Equal(window2, Read("Views/Window2.xaml.cs"));
            Assert.Equal(loop, Read("Event_Handling/Event_Loop.cs"));
        }

        [Fact]
        public void BuildOfAProjectWithoutRulesChangesNothing()
        {
            Directory.CreateDirectory(_folder);
            File.WriteAllText(Path.Combine(_folder, "Window2.cs"), "public class Window2 : Window\n{\n    public Window2()\n    {\n    }\n}\n");

            // With no ReactionRules.r2ml in the folder, the build creates no Event_Handling folder
            // and leaves the window's constructor untouched.
            new BuildHost(_folder).Build();

            Assert.False(Directory.Exists(Path.Combine(_folder, "Event_Handling")));
            Assert.DoesNotContain("EventLoop", Read("Window2.cs"));
        }
    }
}
