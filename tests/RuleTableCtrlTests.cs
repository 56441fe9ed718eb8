/*
 * Hosts a RuleTableCtrl docked in a shown 900 by 500 form and drives it as a user would: through
 * cell text, button clicks and the Options and Intellisense popups. Each test checks both the
 * cells and the shared RuleFactory rule base. Cells are named txtbx&rule&column, with rule and
 * column counted from 1. Protected On-methods are called by reflection to raise clicks, double
 * clicks and deactivation. The static helpers are shared with the editor package tests.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EventAbstractionAPI.RuleTableCtrl;
using R2ML;
using Xunit;

namespace EventAbstractionAPI.Tests
{
    /// <summary>The rule table in a form, as a host shows it, under Xvfb.</summary>
    public class RuleTableCtrlTests : IDisposable
    {
        private readonly Form _form = new Form();
        private readonly RuleTableCtrl.RuleTableCtrl _table = new RuleTableCtrl.RuleTableCtrl();
        /// <summary>
        /// Counts raises of ViewUpdateOccured. The add-rule test expects 1 after Add Rule and 10
        /// after its nine edits.
        /// </summary>
        private int _updates;

        public RuleTableCtrlTests()
        {
            RuleFactory.Instance.ruleBase = new RuleBase();
            RuleFactory.Instance.ruleBase.ruleSet = new ReactionRuleSet();
            _table.Dock = DockStyle.Fill;
            _table.ViewUpdateOccured += () => _updates++;
            _form.Width = 900;
            _form.Height = 500;
            _form.Controls.Add(_table);
            _form.Show();
            Application.DoEvents();
        }

        public void Dispose()
        {
            // Closes popups a test left open before the form itself, so a later OpenPopup cannot
            // find them.
            foreach (Form popup in Application.OpenForms.Cast<Form>().Where(f => f != _form).ToList())
                popup.Close();
            _form.Close();
            _form.Dispose();
        }

        private Control Cell(int rule, int column)
        {
            return _table.Controls.Find("txtbx&" + rule + "&" + column, true).Single();
        }

        /// <summary>
        /// Looks up the protected instance method with one EventArgs parameter, such as OnClick,
        /// and calls it with EventArgs.Empty. If the type has no such method, the lookup gives null
        /// and the call throws.
        /// </summary>
        internal static void Raise(Control control, string onEvent)
        {
            control.GetType().GetMethod(onEvent, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(EventArgs) }, null)
                .Invoke(control, new object[] { EventArgs.Empty });
        }

        private Control Named(string text)
        {
            return Descendants(_table).First(c => c.Visible && c.Text == text);
        }

        /// <summary>
        /// Yields the control tree depth first, each control before its own children.
        /// </summary>
        internal static System.Collections.Generic.IEnumerable<Control> Descendants(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in Descendants(child)) yield return grandChild;
            }
        }

        /// <summary>
        /// Pumps messages so a popup opened by the last action exists, then returns the last open
        /// form of that type. It throws if none is open.
        /// </summary>
        internal static T OpenPopup<T>() where T : Form
        {
            Application.DoEvents();
            return Application.OpenForms.OfType<T>().Last();
        }

        [Fact]
        public void TwoRulesShowAsTwoRowsOfCells()
        {
            _table.updateUI(R2MLTests.TwoRules);
            // Row 1 shows the invoke as Focus() with its string argument quoted, and row 2 shows
            // the assign as IsEnabled with a bare false. Empty conditions show as an empty cell.
            Assert.Equal(new[] { "//Button[@Name='button1']", "MouseDown", "//Window", "//RichTextBox", "Focus()", "\"hi\"", "a" },
                Enumerable.Range(1, 7).Select(c => Cell(1, c).Text));
            Assert.Equal(new[] { "//MenuItem", "Click", "", "//*[@Tag='PrintItem']", "IsEnabled", "false", "b" },
                Enumerable.Range(1, 7).Select(c => Cell(2, c).Text));
            Assert.Empty(_table.Controls.Find("txtbx&3&1", true));
        }

        [Fact]
        public void EmptyTextOffersALinkThatCreatesADocumentOfOneRule()
        {
            // Shown twice, the link still creates one rule.
            _table.updateUI("");
            _table.updateUI("");
            Control link = Named("click here");
            Assert.StartsWith("The Document appears empty", Named("The Document appears empty to generate a new document ").Text);

            Raise(link, "OnClick");
            // Only the link click counts as an update; showing the empty view twice does not.
            Assert.Equal(1, _updates);
            RuleFactory.Instance.LoadRules(_table.getXML());
            ReactionRule rule = RuleFactory.Instance.ruleBase.ruleSet.reactionRuleList.Single();
            Assert.Equal("rule1", rule.ruleID);
            Assert.Equal("method1", rule.Documentation.SourceCode.MethodInstance.Name);
        }

        [Fact]
        public void InvalidR2MLShowsItsError()
        {
            _table.updateUI("<notR2ML/>");
            Assert.True(Named("The XML is not valid with the XML schema. Please fix before using a design view. ").Visible);
            Assert.True(Named("Details").Visible);
        }

        [Fact]
        public void EveryCellOfAnAddedRuleIsWrittenIntoTheRuleBase()
        {
            _table.updateUI(R2MLTests.TwoRules);
            ((Button)Named("Add Rule")).PerformClick();
            Assert.Equal(1, _updates);
            Assert.Equal(3, RuleFactory.Instance.ruleBase.ruleSet.reactionRuleList.Count);
            ReactionRule rule = RuleFactory.Instance.ruleBase.ruleSet.reactionRuleList[2];

            // Event source and action source: the Options popup, closed by deactivation.
            ((Button)Cell(3, 1)).PerformClick();
            // Clicking column 1 of the new row opened Options. Setting its XPath and then
            // deactivating it writes the sender.
            Options options = OpenPopup<Options>();
            options.xpathExpression = "//Button";
            Raise(options, "OnDeactivate");
            Assert.Equal("//Button", rule.triggeringEvent.messageEventExpression.sender);
            ((Button)Cell(3, 4)).PerformClick();
            options = OpenPopup<Options>();
            options.xpathExpression = "//TextBox";
            Raise(options, "OnDeactivate");
            // A new rule's action starts as an assign expression, and column 4 sets its context
            // argument.
            Assert.Equal("//TextBox", rule.producedAction.assignActionExpression.contextArguement[0].name);

            // Event: typing opens the completion list; a double click there chooses the event.
            Cell(3, 2).Text = "D";
            // Each keystroke is written to eventType at once, before any completion is chosen.
            Assert.Equal("D", rule.triggeringEvent.messageEventExpression.eventType);
            ListBox list = (ListBox)OpenPopup<Intellisense>().Controls[0];
            list.SelectedItem = "DoubleClick";
            Raise(list, "OnDoubleClick");
            Assert.Equal("DoubleClick", rule.triggeringEvent.messageEventExpression.eventType);

            Cell(3, 3).Text = "//Window";
            Assert.Equal("//Window", rule.conditions);

            // A trailing () turns the action into an invoke of open and keeps the context
            // argument. Text without () switches it back to an assign of that property.
            Cell(3, 5).Text = "open()";
            Assert.Null(rule.producedAction.assignActionExpression);
            Assert.Equal("open", rule.producedAction.invokeActionExpression.operationID);
            Assert.Equal("//TextBox", rule.producedAction.invokeActionExpression.contextArguement[0].name);
            Cell(3, 5).Text = "Text";
            Assert.Null(rule.producedAction.invokeActionExpression);
            Assert.Equal("Text", rule.producedAction.assignActionExpression.propertyID);

            // A quoted argument becomes a String literal without its quotes, and an unquoted one
            // gets an empty datatypeID: "hi", 5 gives hi as String and 5 untyped.
            Cell(3, 6).Text = "\"hi\", 5";
            TypedLiteral[] literals = rule.producedAction.assignActionExpression.arguements;
            Assert.Equal(new[] { "hi", "5" }, literals.Select(l => l.lexicalValue));
            Assert.Equal(new[] { "String", "" }, literals.Select(l => l.datatypeID));

            Cell(3, 7).Text = "Person";
            Assert.Equal("Person", rule.postcondition.objectClassificationAtom.classID);
            Assert.Equal(10, _updates);

            // The host writes getXML() back; shown again, the row reads as it was edited.
            string xml = _table.getXML();
            // Column 7 is left out of this comparison; the postcondition is checked in the XML
            // instead.
            _table.updateUI(xml);
            Assert.Equal(new[] { "//Button", "DoubleClick", "//Window", "//TextBox", "Text", "\"hi\", 5" },
                Enumerable.Range(1, 6).Select(c => Cell(3, c).Text));
            Assert.Contains("classID=\"Person\"", xml);
        }

        [Fact]
        public void AHostThatShowsTheTableAgainAfterEachEditKeepsItWorking()
        {
            // This host rebuilds the whole table after every edit. Controls taken before an edit
            // are disposed, so cells must be looked up again.
            _table.ViewUpdateOccured += () => _table.updateUI(_table.getXML());
            _table.updateUI(R2MLTests.TwoRules);
            Control firstCell = Cell(1, 3);

            ((Button)Cell(1, 1)).PerformClick();
            Options options = OpenPopup<Options>();
            options.xpathExpression = "//Button";
            Raise(options, "OnDeactivate");
            Assert.Equal("//Button", Cell(1, 1).Text);
            Assert.True(firstCell.IsDisposed);

            // Each keystroke in the Event cell replaces the completion window.
            Cell(1, 2).Text = "C";
            Cell(1, 2).Text = "Cl";
            // Only one completion popup stays open, and the typed text survives the rebuilds.
            Assert.Single(Application.OpenForms.OfType<Intellisense>());
            Assert.Equal("Cl", Cell(1, 2).Text);
        }

        [Fact]
        public void ShowConditionsTogglesTheConditionColumns()
        {
            _table.updateUI(R2MLTests.TwoRules);
            // The cells' parent is the TableLayoutPanel. Its column styles at index 3 and 7 start
            // absolute, and the one at 7 is one unit wide.
            TableLayoutPanel table = (TableLayoutPanel)Cell(1, 1).Parent;
            Assert.Equal(SizeType.Absolute, table.ColumnStyles[3].SizeType);
            Assert.Equal(1f, table.ColumnStyles[7].Width);

            ((Button)Named("Show Conditions")).PerformClick();
            Assert.Equal(SizeType.Percent, table.ColumnStyles[3].SizeType);
            Assert.Equal(SizeType.Percent, table.ColumnStyles[7].SizeType);

            ((Button)Named("Show Conditions")).PerformClick();
            // A second click sets the column style at index 3 back to absolute.
            Assert.Equal(SizeType.Absolute, table.ColumnStyles[3].SizeType);
        }
    }
}
