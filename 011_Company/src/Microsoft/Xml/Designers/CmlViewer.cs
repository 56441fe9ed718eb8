using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.Win32;
using VSLangProj80;
using EventAbstractionAPI.RuleTableCtrl;


namespace Microsoft.Xml.Designers
{
    /// <summary>
    /// Visual editor pane for a rule-list document: the grid and a text box share one IVsTextLines
    /// buffer, so grid edits are written back as text and buffer edits rebuild the grid.
    /// </summary>
    public sealed class CmlViewer : UserControl, IVsWindowPane, IOleCommandTarget, IVsDeferredDocView, IVsTextLinesEvents
    {

        private Microsoft.VisualStudio.Shell.ServiceProvider vsServiceProvider = null;
        IVsTextLines buffer = null;
        private string fileName;
        string lastxml;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.TextBox textBox1;
        private EventAbstractionAPI.RuleTableCtrl.RuleTableCtrl ruleTableCtrl1;

        EventAbstractionAPI.RuleEditor.RuleEditorPackage myPackage;
        uint cookie;
        bool updatingOnUserEdit;

        public CmlViewer()
        {
        }

        public CmlViewer(EventAbstractionAPI.RuleEditor.RuleEditorPackage package, string pszMkDocument, IVsTextLines textBuffer)
        {
            // Reading Instance forces the singletons to be built now, so SourceCodeHandler
            // subscribes to the sync proxy before any rule can be created or deleted.
            Company.Spike3.SourceCodeHandler sourceCodeHandler = Company.Spike3.SourceCodeHandler.Instance;
            Company.Spike3.Cml_Updater cmlUpdater = Company.Spike3.Cml_Updater.Instance;

            // Fields must be set before InitializeComponent, since later handlers read buffer and
            // fileName.
            PrivateInit(package, pszMkDocument, textBuffer);
            InitializeComponent();

            // Every grid edit is pushed into the text buffer through this handler.
            ruleTableCtrl1.ViewUpdateOccured += () => DocumentContentChangedHandler(ruleTableCtrl1, EventArgs.Empty);

        }

        ~CmlViewer()
        {
            Dispose(false);
        }


        /// <summary>
        /// Only stores references; the buffer belongs to the document and is not released here.
        /// </summary>
        void PrivateInit(EventAbstractionAPI.RuleEditor.RuleEditorPackage package, string pszMkDocument, IVsTextLines textBuffer)
        {

            myPackage = package;
            buffer = textBuffer;
            fileName = pszMkDocument;
        }


        public void InitializeComponent()
        {

            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.ruleTableCtrl1 = new EventAbstractionAPI.RuleTableCtrl.RuleTableCtrl();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();

            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.ruleTableCtrl1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.textBox1);
            this.splitContainer1.Size = new System.Drawing.Size(642, 467);
            this.splitContainer1.SplitterDistance = 373;
            this.splitContainer1.TabIndex = 1;
            // 
            // ruleTableCtrl1
            // 
            this.ruleTableCtrl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ruleTableCtrl1.Location = new System.Drawing.Point(0, 0);
            this.ruleTableCtrl1.Name = "ruleTableCtrl1";
            this.ruleTableCtrl1.Size = new System.Drawing.Size(642, 373);
            this.ruleTableCtrl1.TabIndex = 0;
            this.ruleTableCtrl1.Load +=new EventHandler(ruleTableCtrl1_Load);
            // 
            // textBox1
            // 
            this.textBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox1.Location = new System.Drawing.Point(0, 0);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(642, 90);
            this.textBox1.TabIndex = 0;

            this.Controls.Add(this.splitContainer1);
            this.Name = "CmlViewer";
            this.Size = new System.Drawing.Size(642, 467);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
        }


        #region ServiceProvider
        /// <summary>
        /// Set the service provider. This service provider provides access to DTE and ProjectItem
        /// </summary>
        /// <param name="psp">Service provider passed in by the env.</param>
        /// <returns>Returns S_OK if setting up the service provider succeeded.</returns>
        public int SetSite(Microsoft.VisualStudio.OLE.Interop.IServiceProvider psp)
        {
            this.vsServiceProvider = new Microsoft.VisualStudio.Shell.ServiceProvider(psp);
            return VSConstants.S_OK;
        }
        #endregion

        #region IVsWindowPane interface

        /// <summary>
        /// The windows message can be modified before being sent to the view. This can 
        /// be used to re-map the key assignments. The document can also handle the key 
        /// strokes and call the services as appropriate
        /// </summary>
        /// <param name="lpmsg">The WIndows Message</param>
        /// <returns>Return S_FALSE to send it as-is, S_OK if handled, else it will be sent to viewcharfilter of TextView</returns>
        int IVsWindowPane.TranslateAccelerator(Microsoft.VisualStudio.OLE.Interop.MSG[] lpmsg)
        {
            return VSConstants.S_FALSE;
        }

        /// <summary>
        /// Passes in the IStream pointer that can be used to save the view state. The view 
        /// can then store any such state by making calls on the IStream interface pointer. 
        /// The space taken by the data should be as minimal as possible. No operations 
        /// should be performed directly on the IStream pointer.
        /// </summary>
        /// <param name="pStream">Stream interface to which the cursor, scroll position etc is saved to</param>
        /// <returns>S_OK if successful</returns>
        int IVsWindowPane.SaveViewState(IStream pStream)
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Passes in the IStream pointer that can be used to restore the view state. 
        /// The view can then store any such state by making calls on the IStream 
        /// interface pointer. No operations should be performed directly on the IStream pointer.
        /// </summary>
        /// <param name="pStream">Stream interface, streamed from persistance store</param>
        /// <returns>S_OK if successful</returns>
        int IVsWindowPane.LoadViewState(IStream pStream)
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Passes the default size of the view
        /// </summary>
        /// <param name="size">Passes in the size of the view</param>
        /// <returns>S_OK if successful</returns>
        int IVsWindowPane.GetDefaultSize(Microsoft.VisualStudio.OLE.Interop.SIZE[] size)
        {
            if (size.Length >= 1)
            {
                size[0].cx = this.Size.Width;
                size[0].cy = this.Size.Height;
            }
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Passes in the handle of the parent window.
        /// </summary>
        /// <param name="hwndParent">The windows handle of the parent window</param>
        /// <param name="x">x coordinate of the window</param>
        /// <param name="y">y coordinate of the window</param>
        /// <param name="cx">The width of the window</param>
        /// <param name="cy">The height of the window</param>
        /// <param name="hwnd">Handle of the created window</param>
        /// <returns>S_OK if succssful</returns>
        int IVsWindowPane.CreatePaneWindow(IntPtr hwndParent, int x, int y, int cx, int cy, out IntPtr hwnd)
        {
            // Advise the text lines events
            this.AdviseTextLinesEvents(true);
            // Updates the UI
            int count;
            // Reads the whole buffer: from line 0, column 0, to the end of the last line. An empty
            // buffer still reports one line, so count - 1 is zero, not negative.
            buffer.GetLineCount(out count);
            int lineLength;
            buffer.GetLengthOfLine(count - 1, out lineLength);
            string txt;
            buffer.GetLineText(0, 0, count - 1, lineLength, out txt);
            try
            {
                // A document that cannot be shown throws here and the pane is never created,
                // because SetParent below is not reached; the text lines events are unadvised.
                ruleTableCtrl1.updateUI(txt);
            }
            catch (Exception)
            {
                this.AdviseTextLinesEvents(false);
                throw;
            }
            // Reparents this WinForms control into the window supplied by the shell and hands its
            // handle back as the pane.
            Win32Methods.SetParent(this.Handle, hwndParent);
            hwnd = this.Handle;
            // cx and cy are the pane's width and height.
            this.Size = new System.Drawing.Size(cx, cy);
            return 0;
        }

        /// <summary>
        /// Close the view
        /// </summary>
        /// <returns>S_OK if successful</returns>
        public int ClosePane()
        {
            this.Dispose(true);
            return VSConstants.S_OK;
        }

        #endregion

        #region IOLeCommandTarget Interface
        /// <summary>
        /// Determines whether the command is supported, and if so, whether it is enabled, latched or checked.
        /// </summary>
        /// <param name="guidCmdGroup">The GUID of the command group</param>
        /// <param name="cCmds">The count of the command in prgCmds parameter</param>
        /// <param name="prgCmds">Is an array of OLECMD structures that indicate the commands to query</param>
        /// <param name="pCmdText">Pointer to an OLECMDTEXT structure in which to return name and/or status information of a single command.</param>
        /// <returns>S_OK if successful</returns>
        public int QueryStatus(ref System.Guid guidCmdGroup, uint cCmds, Microsoft.VisualStudio.OLE.Interop.OLECMD[] prgCmds, IntPtr pCmdText)
        {
            // Only the first entry of prgCmds is examined, whatever cCmds says.
            OLECMDF cmdf = OLECMDF.OLECMDF_INVISIBLE;
            if (prgCmds == null)
                return VSConstants.E_INVALIDARG;
            // Only the standard View Code command is enabled; every other command is reported as
            // not supported so the shell can route it elsewhere.
            if (guidCmdGroup == VSConstants.GUID_VSStandardCommandSet97)
            {
                switch (prgCmds[0].cmdID)
                {
                    case (uint)VSConstants.VSStd97CmdID.Code:
                        cmdf = OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
                        break;
                    default:
                        return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;
                }
            }
            else
                return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;
            prgCmds[0].cmdf = (uint)cmdf;
            return (int)VSConstants.S_OK;
        }

        /// <summary>
        /// Executes the specific command or displays help text associated with the command.
        /// </summary>
        /// <param name="guidCmdGroup">Unique identifier of the command group</param>
        /// <param name="nCmdID">The command to be executed</param>
        /// <param name="nCmdexecopt">Values taken from the OLECMDEXECOPT enumeration which describe how the object should execute the command</param>
        /// <param name="pvaIn">The address of a VARIANTARG structure containing input arguments.</param>
        /// <param name="pvaOut">The address of a VARIANTARG structure to receive output arguments</param>
        /// <returns>S_OK if it executes successfully</returns>
        public int Exec(ref System.Guid guidCmdGroup, uint nCmdID, uint nCmdexecopt, System.IntPtr pvaIn, System.IntPtr pvaOut)
        {
            if (guidCmdGroup == VSConstants.GUID_VSStandardCommandSet97)
            {
                switch ((VSConstants.VSStd97CmdID)nCmdID)
                {
                    case VSConstants.VSStd97CmdID.Code:
                        // Get the dte
                        DTE dte = vsServiceProvider.GetService(typeof(_DTE)) as DTE;
                        if (dte != null)
                        {
                            // Reopens the same file in the editor with this logical view GUID,
                            // which takes the user to the raw text of the document.
                            dte.ItemOperations.OpenFile(fileName, "{7651A703-06E5-11D1-8EBD-00A0C90F26EA}");
                        }
                        break;
                    default:
                        return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;
                }
            }
            else
                return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_UNKNOWNGROUP;
            return (int)VSConstants.S_OK;
        }
        #endregion

        #region DocView
        /// <summary>
        /// This method loads a localized string based on the specified resource.
        /// </summary>
        /// <param name="pGuidCmdId">Get the Guid for Comand UI</param>
        /// <returns>S_OK if successful</returns>
        public int get_CmdUIGuid(out Guid pGuidCmdId)
        {
            // The command UI GUID returned here is the first editor factory's, not
            // guidEditor2Factory.
            pGuidCmdId = Company.Spike3.GuidList.guidEditorFactory;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// A deferred (non cocreatable) document view object supported by the editor if 
        /// IVsWindowFrame::Show, IVsWindowFrame::ShowNoActivate, IVsWindowFrame::GetProperty 
        /// or IVsWindowFrame::SetProperty is called with the VSFPROPID_DocView property ID 
        /// The document view object should support the IVsDocView interface.
        /// </summary>
        /// <param name="ppUnkDocView">The deferred document view as an IUnknown</param>
        /// <returns>S_OK if the operation succeeds</returns>
        public int get_DocView(out IntPtr ppUnkDocView)
        {
            // The pane is its own document view; each call returns a new reference that the caller
            // must release.
            ppUnkDocView = Marshal.GetIUnknownForObject(this);
            return VSConstants.S_OK;
        }

        #endregion


        #region IVsTextLinesEvents Interface
        /// <summary>
        /// This method gets called when the attributes of a set of lines changed.
        /// </summary>
        /// <param name="iFirstLine">First line in the range</param>
        /// <param name="iLastLine">Last line in the range</param>
        public void OnChangeLineAttributes(int iFirstLine, int iLastLine)
        {
            // Do nothing - not interested
        }      

        /// <summary>
        /// This method gets called when the content of the buffer changed.
        /// </summary>
        /// <param name="pTextLineChange">A TextLineChange record of information about the edit change action</param>
        /// <param name="fLast">Indicates whether this is the last event in a batch of change notifications</param>
        public void OnChangeLineText(TextLineChange[] pTextLineChange, int fLast)
        {
            // Skips the refresh while the grid is writing its own XML into the buffer, so a grid
            // edit is not read back and applied to the grid again.
            if (!ruleTableCtrl1.updatingOnUserEdit)
            {
                int count;
                buffer.GetLineCount(out count);
                int lineLength;
                buffer.GetLengthOfLine(count - 1, out lineLength);
                string txt;
                buffer.GetLineText(0, 0, count - 1, lineLength, out txt);
                try
                {
                    ruleTableCtrl1.updateUI(txt);
                }
                catch (XmlException)
                {
                    throw;
                }
            }
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// When the user edits the grid change the IVsTextLines buffer to have the appropriate values
        /// </summary>
        /// <param name="newText">New Text for the buffer</param>
        void SetText(string newText)
        {
            int line, index;
            // Replaces everything from line 0, column 0, to the last line and index, so the buffer
            // ends up holding exactly newText.
            ErrorHandler.ThrowOnFailure(buffer.GetLastLineIndex(out line, out index));
            // A null newText gives a length of 0, which empties the buffer.
            int textLength = ((newText == null) ? 0 : newText.Length);

            // The buffer takes a native string, so the text is copied to COM memory and freed in
            // finally even when ReplaceLines fails.
            IntPtr ptr = Marshal.StringToCoTaskMemAuto(newText);
            try
            {
                ErrorHandler.ThrowOnFailure(buffer.ReplaceLines(0, 0, line, index, ptr, textLength, null));
            }
            finally
            {
                Marshal.FreeCoTaskMem(ptr);
            }
        }

        

        /// <summary>
        /// Document Content Changed Handler
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">Event Arguments</param>
        void DocumentContentChangedHandler(object sender, EventArgs e)
        {
            try
            {
                // Set for the length of the write-back; finally clears it even when SetText
                // throws, so text-change handling is not blocked afterwards.
                updatingOnUserEdit = true;
                SetText(ruleTableCtrl1.getXML());
            }
            finally
            {
                updatingOnUserEdit = false;
            }
        }

        bool gettingCheckoutStatus;

        void AdviseTextLinesEvents(bool subscribe)
        {
            // subscribe to IVSTextLinesEvent, based on if already being subcribed or not.
            IConnectionPointContainer cpc = (IConnectionPointContainer)buffer;
            if (cpc != null)
            {
                Guid ivstlguid = typeof(IVsTextLinesEvents).GUID;

                IConnectionPoint cp;
                cpc.FindConnectionPoint(ref ivstlguid, out cp);
                if (subscribe)
                {
                    // The cookie from Advise is the only handle that can undo the subscription; it
                    // must be kept until Dispose.
                    cp.Advise(this, out cookie);
                }
                else
                {
                    // A cookie of 0 means no subscription is active, which keeps a second
                    // unsubscribe from calling Unadvise again.
                    if (cookie == 0)
                    {
                        return;
                    }
                    cp.Unadvise(cookie);
                    cookie = 0;
                }
            }

            IVsTextManager textMgr = GetService(typeof(SVsTextManager)) as IVsTextManager;
            if (textMgr != null)
            {
                if (subscribe)
                {
                    // Registering as an independent view makes the text manager treat this pane as
                    // a view on the buffer even though it is not a text view.
                    textMgr.RegisterIndependentView(this, buffer);
                }
                else
                {
                    textMgr.UnregisterIndependentView(this, buffer);
                }
            }

        }

        bool CanEditFile()
        {
            // Stops reentry: QueryEditFiles can pump messages and come back here while a query is
            // still pending.
            if (gettingCheckoutStatus)
                return false;
            try
            {
                gettingCheckoutStatus = true;
                IVsQueryEditQuerySave2 queryEditQuerySave = (IVsQueryEditQuerySave2)GetService(typeof(SVsQueryEditQuerySave));

                string[] files = new string[] { fileName };
                uint result, ignored;
                int hr = queryEditQuerySave.QueryEditFiles(0, 1, files, null, null,
                    out result, out ignored);
                // Editing is allowed only when the call succeeds and the result is 0, which is the
                // edit-OK answer.
                if (ErrorHandler.Succeeded(hr) && result == 0)
                {
                    return true;
                }

                return false;
            }
            finally
            {
                gettingCheckoutStatus = false;
            }
        }

        #endregion


        #region SyncData
        // Synchronize the UI with the data being changed outside of the editor
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
        void SyncData()
        {
            object service = this.vsServiceProvider.GetService(typeof(SVsUIShell));

            IVsUIShell shell = (IVsUIShell)service;
            IVsTextLines textLines = this.buffer;
            if (textLines != null)
            {

                try
                {
                    int total;
                    if (textLines.GetLineCount(out total) != 0)
                        return;

                    int length;
                    if (textLines.GetLengthOfLine(total - 1, out length) != 0)
                        return;

                    string strUi;
                    if (textLines.GetLineText(0, 0, total - 1, length, out strUi) != 0)
                        return;

                    // Rebuilds the grid only when the text differs from the last text applied, so
                    // repeated syncs with unchanged content cost nothing.
                    if (lastxml != strUi)
                    {
                        lastxml = strUi;

                        ruleTableCtrl1.updateUI(strUi);
                    }
                }
                catch (Exception exception)
                {
                    // Failures are logged and swallowed so an outside change never breaks the
                    // pane; the inner exception's message is preferred.
                    System.Console.WriteLine((exception.InnerException ?? exception).Message);
                }
            }
        }
        #endregion

        #region Documnet Properties

        public Uri BaseUri
        {
            get
            {
                string strFile = null;
                try
                {
                    // The file name is looked up through the buffer's user data first, then
                    // through IPersistFileFormat; COM errors in either lookup leave the name
                    // empty.
                    if (this.buffer is IVsUserData)
                    {
                        object objData;
                        Guid guidViewHelper = typeof(IVsUserData).GUID;
                        (this.buffer as IVsUserData).GetData(ref guidViewHelper, out objData);
                        if (objData != null)
                            strFile = objData.ToString();
                    }
                }
                catch (COMException)
                {
                }
                if (string.IsNullOrEmpty(strFile))
                {
                    try
                    {
                        if (this.buffer is IPersistFileFormat)
                        {
                            uint formatIndex;
                            (this.buffer as IPersistFileFormat).GetCurFile(out strFile, out formatIndex);
                        }
                    }
                    catch (COMException)
                    {
                    }
                }
                if (!string.IsNullOrEmpty(strFile))
                {
                    // A relative name is resolved against the application startup folder; an
                    // absolute path ignores that base.
                    Uri baseUri = new Uri(Application.StartupPath + Path.DirectorySeparatorChar);
                    Uri relFile = new Uri(strFile);
                    return new Uri(baseUri, relFile);
                }
                return null;
            }
        }

        #endregion



        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only an explicit dispose unsubscribes; the finalizer passes false, because COM
                // objects must not be touched during finalization.
                this.AdviseTextLinesEvents(false);
            }
            base.Dispose(disposing);
        }

        private void ruleTableCtrl1_Load(object sender, EventArgs e)
        {

        }
    }
}
