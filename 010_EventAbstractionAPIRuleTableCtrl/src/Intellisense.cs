using System;
using System.Drawing;
using System.Windows.Forms;

namespace EventAbstractionAPI.RuleTableCtrl
{
    /// <summary>
    /// The completion list for the Event cell of one rule. Key presses and double clicks in the
    /// list are passed on with the ListBox as sender.
    /// </summary>
    public class Intellisense : Form
    {
        public event KeyPressEventHandler List_KeyPressed;
        public event EventHandler List_DoubleClicked;

        private ListBox _list = new ListBox();
        private int _ruleNumber;
        private int _column;

        public Intellisense(int ruleNumber, int column)
        {
            _ruleNumber = ruleNumber;
            _column = column;

            this.FormBorderStyle = FormBorderStyle.None;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Size = new Size(150, 100);

            // The user interface events that the event loops and the event algebra handle.
            _list.Items.AddRange(new object[] { "Click", "DoubleClick", "TripleClick", "MouseDown" });
            _list.Dock = DockStyle.Fill;
            _list.KeyPress += (sender, e) => { if (List_KeyPressed != null) List_KeyPressed(sender, e); };
            _list.DoubleClick += (sender, e) => { if (List_DoubleClicked != null) List_DoubleClicked(sender, e); };
            this.Controls.Add(_list);
        }

        public int RuleNumber
        {
            get { return _ruleNumber; }
        }

        public int Column
        {
            get { return _column; }
        }
    }
}
