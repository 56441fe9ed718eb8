/*
 * Hosts a rule file as a WinForms control inside a Visual Studio document window pane, and joins
 * the rule-change traffic of Sync_Proxy. Building it forces the Cml_Updater singleton into
 * existence, which subscribes that updater. The control then subscribes itself and stores the
 * package, the document moniker and the text buffer. The shell is expected to call SetSite before
 * CreatePaneWindow or Exec, because both use the service provider it stores. The ISyncronize
 * methods pass rule events on to the proxy with this pane as the source, the IUpdate methods take
 * no action, and disposing the pane unsubscribes it.
 */
using System;
using System.Data;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

using EventAbstractionAPI.RuleTableCtrl;

using Company;
using Company.Spike3;

namespace Microsoft.Xml.Designers
{
    public sealed class RuleVisualization : UserControl, Microsoft.VisualStudio.Shell.Interop.IVsWindowPane, Microsoft.VisualStudio.OLE.Interop.IOleCommandTarget, IVsDeferredDocView, IUpdate, ISyncronize
    {
        /// <summary>
        /// The document moniker received at construction, which is the file the Open command
        /// reopens.
        /// </summary>
        private string fileName;
        /// <summary>
        /// The full text of the buffer as last read by SyncData.
        /// </summary>
        private string lastxml;

        private EventAbstractionAPI.RuleEditor.RuleEditorPackage myPackage;
        private ServiceProvider vsServiceProvider = null;
        private IVsTextLines buffer = null;

        public RuleVisualization() { }

        /// <summary>
        /// Fetching the Cml_Updater instance matters even though the local is unused, because
        /// creating it subscribes the updater to Sync_Proxy.
        /// </summary>
        public RuleVisualization(EventAbstractionAPI.RuleEditor.RuleEditorPackage package, string pszMkDocument, IVsTextLines textBuffer)
        {
            SourceCodeHandler tester = SourceCodeHandler.Instance;

            Cml_Updater updater = Cml_Updater.Instance;

            Sync_Proxy.Instance.Subscribe(this);

            PrivateInit(package, pszMkDocument, textBuffer);

            InitializeComponent();
        }


        /// <summary>
        /// Passes false, so the Unsubscribe call in Dispose is skipped when the finalizer runs.
        /// </summary>
        ~RuleVisualization()
        {
            Dispose(false);
        }

        #region Private Helper Methods

        private void PrivateInit(EventAbstractionAPI.RuleEditor.RuleEditorPackage package, string pszMkDocument, IVsTextLines textBuffer)
        {
            myPackage = package;
            buffer = textBuffer;
            fileName = pszMkDocument;
        }
        #endregion

        #region InitializeComponent
        
        public void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // RuleVisualization
            // 
            this.Name = "RuleVisualization";
            this.Size = new System.Drawing.Size(642, 467);
            this.Load += new System.EventHandler(this.RuleVisualization_Load);
            this.ResumeLayout(false);
        }

        #endregion

        #region IVsWindowPane methods

        /// <summary>
        /// Must run before CreatePaneWindow and Exec, since both read vsServiceProvider, which is
        /// null until this call.
        /// </summary>
        public int SetSite(Microsoft.VisualStudio.OLE.Interop.IServiceProvider psp)
        {
            vsServiceProvider = new ServiceProvider(psp);
            return VSConstants.S_OK;
        }

        int IVsWindowPane.TranslateAccelerator(MSG[] lpmsg)
        {
            // S_FALSE tells the shell the pane did not handle the key, so the shell processes it
            // normally.
            return (int)VSConstants.S_FALSE;
        }

        /// <summary>
        /// Returning 0 (S_OK) with nothing written means no view state is kept between sessions.
        /// </summary>
        int IVsWindowPane.SaveViewState(IStream pStream)
        {
            return 0;
        }

        int IVsWindowPane.LoadViewState(IStream pStream)
        {
            return 0;
        }
        
        int IVsWindowPane.GetDefaultSize(SIZE[] size)
        {
            // Guards against an empty array, which would otherwise throw on index 0.
            if (size.Length >= 1)
            {
                size[0].cx = Size.Width;
                size[0].cy = Size.Height;
            }
            return VSConstants.S_OK;
        }

        int IVsWindowPane.CreatePaneWindow(IntPtr hwndParent, int x, int y, int cx, int cy, out IntPtr hwnd)
        {
            // The buffer text is read before the control is attached to the frame.
            SyncData();

            // Reading Handle creates the control's window if it does not exist yet, and SetParent
            // then places it under the frame's window.
            Microsoft.VisualStudio.Win32Methods.SetParent(base.Handle, hwndParent);
            hwnd = Handle;

            // cx and cy are the pane's width and height.
            Size = new System.Drawing.Size(cx, cy);

            return VSConstants.S_OK;
        }

        public int ClosePane() {
            Dispose(true);
            return VSConstants.S_OK;
        }

        #endregion
        #region IOleCommandTarget methods

        /// <summary>
        /// Only prgCmds[0] is examined, whatever cCmds says. Open in the standard 97 set is
        /// reported as supported and enabled, and every other command or group is reported as not
        /// supported.
        /// </summary>
        public int QueryStatus(ref System.Guid guidCmdGroup, uint cCmds, OLECMD[] prgCmds, System.IntPtr pCmdText)
        {
            if (prgCmds == null)
                return VSConstants.E_INVALIDARG;

            OLECMDF cmdf = OLECMDF.OLECMDF_INVISIBLE;	// default is invisible

            if (guidCmdGroup == VSConstants.GUID_VSStandardCommandSet97)
            {
                switch (prgCmds[0].cmdID)
                {
                    case (uint)VSConstants.VSStd97CmdID.Open:
                        cmdf = OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
                        break;
                    default:
                        return ((int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED);
                }
            }
            else
                return ((int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED);

            // set the flag to indicate what happended
            prgCmds[0].cmdf = (uint)cmdf;

            return VSConstants.S_OK;
        }

        /// <summary>
        /// Handles only Open in the standard 97 set, reopening fileName with the view kind given by
        /// the GUID. When DTE cannot be obtained, nothing opens but S_OK is still returned.
        /// </summary>
        public int Exec(ref System.Guid guidCmdGroup, uint nCmdID, uint nCmdexecopt,
               System.IntPtr pvaIn, System.IntPtr pvaOut)
        {
            if (guidCmdGroup == VSConstants.GUID_VSStandardCommandSet97)
            {
                switch (nCmdID)
                {
                    case (uint)VSConstants.VSStd97CmdID.Open:

                        EnvDTE.DTE dte = vsServiceProvider.GetService(typeof(EnvDTE._DTE)) as EnvDTE.DTE;

                        if (dte != null) dte.ItemOperations.OpenFile(fileName,
                                                "{7651A703-06E5-11D1-8EBD-00A0C90F26EA}");
                        break;
                    default:
                        return VSConstants.OLECMDERR_E_NOTSUPPORTED;
                }
            }
            else
                return VSConstants.OLECMDERR_E_UNKNOWNGROUP;

            return VSConstants.S_OK;
        }

        #endregion

        #region IVsDeferredDocView methods

        /// <summary>
        /// Directs the shell to the editor factory's GUID for this view's command UI.
        /// </summary>
        public int get_CmdUIGuid(out Guid pGuidCmdId)
        {
            pGuidCmdId = GuidList.guidEditor2Factory;
            return VSConstants.S_OK;
        }

        public int get_DocView(out IntPtr ppUnkDocView)
        {
            // Hands the shell this control's IUnknown as the document view once the view is
            // created on demand.
            ppUnkDocView = Marshal.GetIUnknownForObject(this);
            return VSConstants.S_OK;
        }

        #endregion

        /// <summary>
        /// Reads the whole buffer from (0,0) to the end of the last line. For example, 3 lines with
        /// a last line of 10 characters give GetLineText(0, 0, 2, 10). Any nonzero HRESULT stops
        /// early and leaves lastxml unchanged. Exceptions are only written to the console,
        /// preferring the inner exception's message.
        /// </summary>
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        private void SyncData()
        {
            Object obj = vsServiceProvider.GetService(typeof(SVsUIShell));
            IVsUIShell uiService = (IVsUIShell)obj;

            if (buffer != null)
            {
                try
                {
                    if (buffer.GetLineCount(out int lines) != 0) return;
                    if (buffer.GetLengthOfLine(lines - 1, out int index) != 0) return;

                    if (buffer.GetLineText(0, 0, lines - 1, index, out string xmlOfBuffer) != 0) return;

                    if (lastxml != xmlOfBuffer)
                    {
                        lastxml = xmlOfBuffer; 
                    }

                }
                catch (Exception ex)
                {
                    Console.WriteLine((ex.InnerException ?? ex).Message);
                }
            }
        }

        /// <summary>
        /// Tries the buffer's IVsUserData first, then IPersistFileFormat.GetCurFile. COM errors
        /// from either source are swallowed, and null is returned when neither yields a path.
        /// </summary>
        public Uri BaseUri
        {
            get
            {
                string path = null;
                //try to get the path name from the buffer
                try
                {
                    IVsUserData userData = buffer as IVsUserData;
                    if (userData != null)
                    {
                        Guid documentUrl = typeof(IVsUserData).GUID;
                        userData.GetData(ref documentUrl, out object varFileName);

                        if (varFileName != null)
                            path = varFileName.ToString();
                    }
                }
                catch (COMException)
                {
                    // do nothing
                }
                //try to get the path name from IPersistFileFormat
                if (string.IsNullOrEmpty(path))
                {
                    try
                    {
                        IPersistFileFormat pff = buffer as IPersistFileFormat;
                        if (pff != null)
                        {
                            pff.GetCurFile(out path, out uint formatIndex);
                        }
                    }
                    catch (COMException) { }
                }
                if (string.IsNullOrEmpty(path) == false)
                {
                    // The trailing separator makes the startup folder itself the base; without it
                    // the folder's last segment would be dropped. An absolute file path resolves
                    // to itself against this base.
                    Uri baseUri = new Uri(System.Windows.Forms.Application.StartupPath + Path.DirectorySeparatorChar);
                    Uri fileUri = new Uri(path);
                    return new Uri(baseUri, fileUri);
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// Dispose data through IDisposable pattern
        /// </summary>
        /// <param name="disposing">Disposing</param>
        protected override void Dispose(bool disposing)
        {
            // Unsubscribes only on an explicit Dispose, such as the one from ClosePane, not from
            // the finalizer.
            if (disposing)
            {
                // A closed pane takes no more rule changes.
                Sync_Proxy.Instance.Unsubscribe(this);
            }
            base.Dispose(disposing);
        }

        #region ISyncronize methods

        /// <summary>
        /// The updateableObject argument is not used; this pane is always passed to the proxy as
        /// the origin.
        /// </summary>
        public void RuleCreated(int id, IUpdate updateableObject)
        {
            Sync_Proxy proxy = Sync_Proxy.Instance;
            proxy.RuleCreated(id, this);
        }

        public void RuleDeleted(int id, IUpdate updateableObject)
        {
            Sync_Proxy proxy = Sync_Proxy.Instance;
            proxy.RuleDeleted(id, this);
        }

        public void RuleAttributeChanged(int id, string attribute, string value, IUpdate updateableObject)
        {
            Sync_Proxy proxy = Sync_Proxy.Instance;
            proxy.RuleAttributeChanged(id, attribute, value, this);
        }

        #endregion

        #region IUpdate methods

        /// <summary>
        /// The handlers take no action, so rule changes sent to this pane leave the control as it
        /// is.
        /// </summary>
        public void CreateRule(int id) { }

        public void DeleteRule(int id) { }

        public void ChangeRuleAttribute(int id, string attribute, string value) { }

        #endregion

        private void RuleVisualization_Load(object sender, EventArgs e) { 
            
        }
    } // Class
} // Namespace
