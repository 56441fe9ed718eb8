/*
 * Drives the rule editor through the Shell host. Opening an .r2ml file shows the rule table in
 * EditorWindow, while the code view and Buffer hold the file's text. Edits on either side must
 * reach the other side and the file. The constructor clears the process-wide rule base so no other
 * test's rules show. Dispose disposes every open form, popups included, and deletes the temporary
 * file. The last test checks the XML designer entries the package writes to its pkgdef.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using R2ML;
using VisualStudio;
using Xunit;

namespace EventAbstractionAPI.Tests
{
    /// <summary>The rule editor package in devenv's shell, as `devenv.exe FILE.r2ml` runs it, under Xvfb.</summary>
    public class RuleEditorPackageTests : IDisposable
    {
        private readonly string _file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".r2ml");
        private readonly Shell _shell = new Shell();

        public RuleEditorPackageTests()
        {
            RuleFactory.Instance.ruleBase = new RuleBase();
            RuleFactory.Instance.ruleBase.ruleSet = new ReactionRuleSet();
        }

        public void Dispose()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                form.Dispose();
            File.Delete(_file);
        }

        /// <summary>
        /// Pumps pending messages so the table has rebuilt after an edit, then searches the whole
        /// editor for a cell named txtbx&amp;rule&amp;column. It returns null for a missing cell
        /// and throws if two cells share the name.
        /// </summary>
        private Control Find(string name)
        {
            Application.DoEvents();
            return _shell.EditorWindow.Controls.Find(name, true).SingleOrDefault();
        }

        /// <summary>
        /// Finds the first visible control under the editor with exactly this text, such as a
        /// button caption or a link.
        /// </summary>
        private Control Named(string text)
        {
            Application.DoEvents();
            return RuleTableCtrlTests.Descendants(_shell.EditorWindow).First(c => c.Visible && c.Text == text);
        }

        [Fact]
        public void TableEditsRewriteTheFileAndCodeEditsRebuildTheTable()
        {
            File.WriteAllText(_file, R2MLTests.TwoRules);
            _shell.Open(_file);
            // With two rules, row 2 has a seventh column and there is no row 3.
            Assert.NotNull(Find("txtbx&2&7"));
            Assert.Null(Find("txtbx&3&1"));

            // Text edits in the code view (F7) rebuild the table.
            _shell.ViewCode();
            // Replacing MouseDown in the code view's text is enough for row 1's Event cell to show
            // KeyDown.
            _shell.CodeView.Text = _shell.CodeView.Text.Replace("\"MouseDown\"", "\"KeyDown\"");
            Assert.Equal("KeyDown", Find("txtbx&1&2").Text);

            ((Button)Named("Add Rule")).PerformClick();
            Find("txtbx&3&5").Text = "open()";
            // Closing the editor window must dispose the pane and leave the file holding both
            // edits, which the factory then reads back.
            _shell.EditorWindow.Close();
            Assert.True(((Control)_shell.Pane).IsDisposed);

            RuleFactory.Instance.LoadRules(File.ReadAllText(_file));
            Assert.Equal(3, RuleFactory.Instance.ruleBase.ruleSet.reactionRuleList.Count);
            Assert.Equal("KeyDown", RuleFactory.Instance.ruleBase.ruleSet.reactionRuleList[0].triggeringEvent.messageEventExpression.eventType);
            Assert.Equal("open", RuleFactory.Instance.ruleBase.ruleSet.reactionRuleList[2].producedAction.invokeActionExpression.operationID);
        }

        [Fact]
        public void TheTableShowsItsOwnEditsOfAnEmptyFile()
        {
            File.WriteAllText(_file, "");
            _shell.Open(_file);
            Control link = Named("click here");
            RuleTableCtrlTests.Raise(link, "OnClick");
            // Clicking the link must write rule1 into the buffer, hide the link and build row 1.
            Assert.Contains("r2ml:ruleID=\"rule1\"", _shell.Buffer.Text);
            Assert.False(link.Visible);
            Assert.NotNull(Find("txtbx&1&7"));

            // A choice in the Event cell's completion list shows in the cell.
            Find("txtbx&1&2").Text = "D";
            // The completion popup is the last open Intellisense form, and its first child is the
            // list.
            ListBox list = (ListBox)RuleTableCtrlTests.OpenPopup<RuleTableCtrl.Intellisense>().Controls[0];
            list.SelectedItem = "DoubleClick";
            RuleTableCtrlTests.Raise(list, "OnDoubleClick");
            Assert.Equal("DoubleClick", Find("txtbx&1&2").Text);
            Assert.Contains("r2ml:eventType=\"DoubleClick\"", _shell.Buffer.Text);
        }

        [Fact]
        public void SetupWritesTheXmlViewRegistration()
        {
            // PkgDef.Write writes to a null writer here and its returned text is used. The five
            // values right after the XmlDesigners key must come in this order.
            string pkgdef = PkgDef.Write(typeof(RuleEditor.RuleEditorPackage), TextWriter.Null);
            string key = "[$RootKey$\\XmlDesigners\\{95880e18-f450-491d-a503-31ed22b0c63e}]";
            string[] values = pkgdef.Substring(pkgdef.IndexOf(key) + key.Length).Trim().Split('\n').Select(l => l.Trim()).ToArray();
            Assert.Equal(new[] {
                "\"Editor\"=\"95880e18-f450-491d-a503-31ed22b0c63e\"",
                "\"LogicalView\"=\"7651a702-06e5-11d1-8ebd-00a0c90f26ea\"",
                "@=\"Rule Editor\"",
                "\"Namespace\"=\"http://www.ruleml.org/dtd/0.83/ruleml-oodatalog.dtd\"",
                "\"Extension\"=\"r2ml\"" }, values.Take(5));
        }
    }
}
