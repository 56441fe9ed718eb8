// Stand-in for Visual Studio (devenv.exe). devenv.exe FILE.r2ml opens the file in the rule editor
// package's editor; devenv.exe /setup writes the package's registration as pkgdef text;
// devenv.exe FOLDER /build builds the project in FOLDER with the code generator add-in loaded.
using System;
using System.Windows.Forms;

namespace VisualStudio
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: devenv.exe FILE.r2ml | devenv.exe /setup | devenv.exe FOLDER /build");
                return 2;
            }
            if (args[0] == "/setup")
            {
                Console.Write(PkgDef.Write(typeof(EventAbstractionAPI.RuleEditor.RuleEditorPackage), Console.Error));
                return 0;
            }
            if (args.Length > 1 && args[1] == "/build")
            {
                new BuildHost(args[0]).Build();
                return 0;
            }
            Application.Run(new Shell().Open(args[0]));
            return 0;
        }
    }
}
