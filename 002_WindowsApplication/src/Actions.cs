/*
 * Sets the IsEnabled property of elements tagged PrintItem to false when the event loop finds a
 * matching MouseDown.
 */
namespace WindowsApplication
{
    using System.Windows;

    using EventAbstractionAPI.RuleEngine;

    using EventAbstractionAPI.ApplicationObjectModel;

    public class Actions
    {
        ApplicationObjectModel AOM = new ApplicationObjectModel(true);

        public void method1(ICapturedEvent evt)
        {
            AOM.Execute("xpath://*[@Tag='PrintItem']", ApplicationObjectModel.CallType.Property, "IsEnabled", false);
        }
    }
}
