/*
 * Starts the WPF application: Main builds the App, sets its startup URI to Window1.xaml, then Run
 * blocks on the message loop until shutdown.
 */
namespace WindowsApplication
{
    using System;
    using System.Windows;

    public class App : System.Windows.Application {

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            this.StartupUri = new System.Uri("Window1.xaml", System.UriKind.Relative);
        }

        /// <summary>
        /// Application Entry Point.
        /// </summary>
        [System.STAThreadAttribute()]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public static void Main() {
            App app = new App();
            app.InitializeComponent();
            app.Run();
        }
    }
}
