/*
 * Delegate types for handlers receiving popup-closed and popup-cancel event data.
 */
namespace EventAbstractionAPI.RuleTableCtrl
{
    public delegate void PopupClosedEventHandler(object sender, PopupClosedEventArgs e);

    public delegate void PopupCancelEventHandler(object sender, PopupCancelEventArgs e);
}
