using System.Windows;

namespace WindowsApplication
{
   public partial class App : Application
   {
   }
}
