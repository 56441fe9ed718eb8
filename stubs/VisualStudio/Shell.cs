// Stand-in for Visual Studio (devenv.exe): the shell that loads the rule editor package, opens a file
// in the editor factory the package registers for its extension, shows the pane in a window and the
// file's text in a code window over the same buffer. Its shell and DTE objects implement the interop
// interfaces with the members the project calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using EventAbstractionAPI.RuleEditor;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Moq;
using IServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace VisualStudio
{
    /// <summary>
    /// Simulates one editor session. A mocked service provider serves only the objects in the
    /// services table, and editor factories registered through it are kept by GUID. Open picks the
    /// factory named for the file's extension, creates its pane over a TextBuffer and hosts it in a
    /// form. Open must run before ViewCode or Close, which use the Pane and Buffer it sets.
    /// </summary>
    public class Shell
    {
        private delegate int QueryService(ref Guid service, ref Guid iid, out IntPtr pointer);
        private delegate int RegisterEditor(ref Guid editorGuid, IVsEditorFactory factory, out uint cookie);

        private readonly Dictionary<Guid, object> _services = new Dictionary<Guid, object>();
        private readonly Dictionary<Guid, IVsEditorFactory> _factories = new Dictionary<Guid, IVsEditorFactory>();
        private readonly IServiceProvider _serviceProvider;
        private string _fileName;

        public Shell()
        {
            Mock<IServiceProvider> provider = new Mock<IServiceProvider>();
            provider.Setup(p => p.QueryService(ref It.Ref<Guid>.IsAny, ref It.Ref<Guid>.IsAny, out It.Ref<IntPtr>.IsAny))
                .Returns(new QueryService((ref Guid service, ref Guid iid, out IntPtr pointer) =>
                {
                    object found;
                    pointer = _services.TryGetValue(service, out found) ? Marshal.GetIUnknownForObject(found) : IntPtr.Zero;
                    return pointer == IntPtr.Zero ? VSConstants.E_NOTIMPL : VSConstants.S_OK;
                }));
            _serviceProvider = provider.Object;

            Mock<IVsRegisterEditors> registerEditors = new Mock<IVsRegisterEditors>();
            registerEditors.Setup(r => r.RegisterEditor(ref It.Ref<Guid>.IsAny, It.IsAny<IVsEditorFactory>(), out It.Ref<uint>.IsAny))
                .Returns(new RegisterEditor((ref Guid editorGuid, IVsEditorFactory factory, out uint cookie) =>
                {
                    _factories[editorGuid] = factory;
                    cookie = (uint)_factories.Count;
                    return VSConstants.S_OK;
                }));
            _services[typeof(SVsRegisterEditors).GUID] = registerEditors.Object;

            Mock<EnvDTE.DTE> dte = new Mock<EnvDTE.DTE>();
            dte.Setup(d => d.Events.GetObject("ProjectItemsEvents")).Returns(new Mock<EnvDTE.ProjectItemsEvents>().Object);
            // OpenFile ignores both arguments and returns null, where Visual Studio's
            // ItemOperations.OpenFile returns the Window it opens; here it shows a text box that
            // writes each edit back to the buffer.
            dte.Setup(d => d.ItemOperations.OpenFile(It.IsAny<string>(), It.IsAny<string>()))
                .Returns((string fileName, string viewKind) => { OpenCodeWindow(); return null; });
            _services[typeof(EnvDTE.DTE).GUID] = dte.Object;
            _services[typeof(EnvDTE._DTE).GUID] = dte.Object;
        }

        public TextBuffer Buffer { get; private set; }
        public Form EditorWindow { get; private set; }
        public IVsWindowPane Pane { get; private set; }
        public TextBox CodeView { get; private set; }

        /// <summary>
        /// Loads the package, takes the factory that its ProvideEditorExtension attributes name for
        /// the file's extension, and shows the pane it creates over a buffer of the file's text.
        /// </summary>
        public Form Open(string fileName)
        {
            _fileName = Path.GetFullPath(fileName);
            IVsPackage package = new RuleEditorPackage();
            ErrorHandler.ThrowOnFailure(package.SetSite(_serviceProvider));

            string extension = Path.GetExtension(_fileName);
            ProvideEditorExtensionAttribute registration = typeof(RuleEditorPackage)
                .GetCustomAttributes(typeof(ProvideEditorExtensionAttribute), true).Cast<ProvideEditorExtensionAttribute>()
                .First(a => string.Equals(a.Extension, extension, StringComparison.OrdinalIgnoreCase));
            IVsEditorFactory factory = _factories[registration.Factory];
            ErrorHandler.ThrowOnFailure(factory.SetSite(_serviceProvider));

            Buffer = new TextBuffer(File.ReadAllText(_fileName));
            IntPtr docView, docData;
            string caption;
            Guid cmdUI;
            int flags;
            ErrorHandler.ThrowOnFailure(factory.CreateEditorInstance(VSConstants.CEF_OPENFILE, _fileName, null, null, 0,
                Marshal.GetIUnknownForObject(Buffer.VsTextLines), out docView, out docData, out caption, out cmdUI, out flags));
            Pane = (IVsWindowPane)Marshal.GetObjectForIUnknown(docView);

            EditorWindow = new Form { Text = Path.GetFileName(_fileName) + caption, Width = 900, Height = 560, KeyPreview = true };
            EditorWindow.CreateControl();
            ErrorHandler.ThrowOnFailure(Pane.SetSite(_serviceProvider));
            IntPtr paneWindow;
            ErrorHandler.ThrowOnFailure(Pane.CreatePaneWindow(EditorWindow.Handle, 0, 0, EditorWindow.ClientSize.Width, EditorWindow.ClientSize.Height, out paneWindow));
            EditorWindow.KeyDown += (sender, e) => { if (e.KeyCode == Keys.F7) ViewCode(); };
            EditorWindow.FormClosed += (sender, e) => Close();
            EditorWindow.Show();
            return EditorWindow;
        }

        /// <summary>F7: the pane's View Code command.</summary>
        public void ViewCode()
        {
            Guid commandSet = VSConstants.GUID_VSStandardCommandSet97;
            ErrorHandler.ThrowOnFailure(((IOleCommandTarget)Pane).Exec(ref commandSet, (uint)VSConstants.VSStd97CmdID.Code, 0, IntPtr.Zero, IntPtr.Zero));
        }

        private void OpenCodeWindow()
        {
            Form codeWindow = new Form { Text = Path.GetFileName(_fileName), Width = 700, Height = 500 };
            CodeView = new TextBox { Multiline = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, Text = Buffer.Text.Replace("\n", Environment.NewLine) };
            CodeView.TextChanged += (sender, e) => Buffer.Text = CodeView.Text.Replace("\r\n", "\n");
            codeWindow.Controls.Add(CodeView);
            codeWindow.Show(EditorWindow);
        }

        /// <summary>Closing writes the buffer to the file.</summary>
        public void Close()
        {
            Pane.ClosePane();
            File.WriteAllText(_fileName, Buffer.Text);
        }
    }
}
