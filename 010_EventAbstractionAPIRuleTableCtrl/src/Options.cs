using System;
using System.Drawing;
using System.Windows.Forms;

namespace EventAbstractionAPI.RuleTableCtrl
{
    /// <summary>
    /// The popup for choosing an XPath expression. It starts with the text of the button that
    /// opened it; RuleTableCtrl reads xpathExpression back when the popup is deactivated.
    /// </summary>
    public class Options : Form
    {
        private TextBox _expressionBox = new TextBox();

        public Options(string xpathExpression)
        {
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.ShowInTaskbar = false;
            this.Size = new Size(300, 60);

            _expressionBox.Dock = DockStyle.Fill;
            _expressionBox.Text = xpathExpression;
            this.Controls.Add(_expressionBox);
        }

        public string xpathExpression
        {
            get { return _expressionBox.Text; }
            set { _expressionBox.Text = value; }
        }
    }
}
