/*
 * Loads the window markup, then creates an event loop kept alive by the window handler it
 * registers.
 */
namespace WindowsApplication
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;


    public partial class Window1 : System.Windows.Window
    {
        
        public Window1()
        {
            InitializeComponent();
            EventLoop eventLoop = new EventLoop();
        }
    }
}
