using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace EventAbstractionAPI.RuleTableCtrl
{
    /// <summary>
    /// Shows popup forms at a screen location, owned by the form that hosts the table.
    /// </summary>
    public class PopupWindowHelper
    {
        public void ShowPopup(Form owner, Form popup, Point location)
        {
            popup.StartPosition = FormStartPosition.Manual;
            popup.Location = location;
            popup.Show(owner);
        }
    }

    /// <summary>
    /// Data for PopupClosedEventHandler.
    /// </summary>
    public class PopupClosedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Data for PopupCancelEventHandler.
    /// </summary>
    public class PopupCancelEventArgs : CancelEventArgs
    {
    }
}
