namespace Microsoft.Xml.Designers {
  using System;
  using System.Windows.Forms;
  using System.Drawing;
  using System.Runtime.InteropServices;
  using System.Xml;
  using System.Xml.Serialization;

  using Microsoft.VisualStudio.Shell;
  using Microsoft.VisualStudio.Shell.Interop;
  using Microsoft.VisualStudio.TextManager.Interop;
  using Microsoft.VisualStudio.OLE.Interop;
  using Microsoft.VisualStudio;
  using EventAbstractionAPI.RuleEditor;
  using EnvDTE;
  using System.IO;

  /// <summary>
  /// Editor pane for rule files: the rule table sits above a multiline text box in a horizontal
  /// split. The pane is its own window and listens to the shared text buffer, which stays the
  /// document data that every view of the file edits.
  /// </summary>
  public sealed class R2MLEditor : UserControl,
    IVsWindowPane,
    IOleCommandTarget,
    IVsDeferredDocView,
    IVsTextLinesEvents {

      private System.Windows.Forms.SplitContainer splitContainer1;
      private System.Windows.Forms.TextBox textBox1;
      private EventAbstractionAPI.RuleTableCtrl.RuleTableCtrl ruleTableCtrl1;
      private RuleEditorPackage myPackage;
      private bool updatingOnUserEdit;
      private ServiceProvider vsServiceProvider = null;
      private IVsTextLines buffer = null;

      public R2MLEditor() {
       }

      /// <summary>
      /// PrivateInit stores the buffer before InitializeComponent builds the controls, and the
      /// ViewUpdateOccured handler is attached last, so table edits can reach the buffer only once
      /// the control exists.
      /// </summary>
      public R2MLEditor(RuleEditorPackage package, string pszMkDocument, IVsTextLines textBuffer) {
          PrivateInit(package, pszMkDocument, textBuffer);
          InitializeComponent();

          // Handle changes in the UI by regenerating XML
          this.ruleTableCtrl1.ViewUpdateOccured += () => DocumentContentChangedHandler(this.ruleTableCtrl1, EventArgs.Empty);
          
      }

      /// <summary>
      /// The finalizer passes false, so it never touches the buffer; only ClosePane, through
      /// Dispose(true), unadvises the text events.
      /// </summary>
      ~R2MLEditor() {
          Dispose(false);
      }

      private void PrivateInit(RuleEditorPackage package, string pszMkDocument, IVsTextLines textBuffer) {
          
          myPackage = package;
          // Save the text buffer away for later use
          buffer = textBuffer;

          fileName = pszMkDocument;
      }

      public void InitializeComponent() {
          this.splitContainer1 = new System.Windows.Forms.SplitContainer();
          this.ruleTableCtrl1 = new EventAbstractionAPI.RuleTableCtrl.RuleTableCtrl();
          this.textBox1 = new System.Windows.Forms.TextBox();
          this.splitContainer1.Panel1.SuspendLayout();
          this.splitContainer1.Panel2.SuspendLayout();
          this.splitContainer1.SuspendLayout();
          this.SuspendLayout();
          // 
          // splitContainer1
          // 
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
          this.ruleTableCtrl1.Load += new System.EventHandler(this.ruleTableCtrl1_Load);
          // 
          // textBox1
          // 
          this.textBox1.Dock = System.Windows.Forms.DockStyle.Fill;
          this.textBox1.Location = new System.Drawing.Point(0, 0);
          this.textBox1.Multiline = true;
          this.textBox1.Name = "textBox1";
          this.textBox1.Size = new System.Drawing.Size(642, 90);
          this.textBox1.TabIndex = 0;
          // 
          // R2MLViewer
          // 
          this.Controls.Add(this.splitContainer1);
          this.Name = "R2MLViewer";
          this.Size = new System.Drawing.Size(642, 467);
          this.splitContainer1.Panel1.ResumeLayout(false);
          this.splitContainer1.Panel2.ResumeLayout(false);
          this.splitContainer1.Panel2.PerformLayout();
          this.splitContainer1.ResumeLayout(false);
          this.ResumeLayout(false);
      }

      #region IVsWindowPane

      ///<summary>Get's called first when creating a new instance of this editor type.
      ///         Use this to your advantage to feed services.</summary>
      ///<param name="psp">Service provider for this document, we use it to get access to the package, thus the env, thus the buffer.</param>
      public int SetSite(Microsoft.VisualStudio.OLE.Interop.IServiceProvider psp) {
          // Exec gets DTE from this provider, so the Code command throws a NullReferenceException
          // if the shell never called SetSite.
          vsServiceProvider = new ServiceProvider(psp);
          //gets called first when creating a new instance of this editor type.
          //Use this to your advantage to feed services
          
          return VSConstants.S_OK;
      }
      
      int IVsWindowPane.TranslateAccelerator(MSG[] lpmsg) {
          // S_FALSE reports the key message as not handled, so the shell keeps processing it.
          return VSConstants.S_FALSE;
      }


      int IVsWindowPane.SaveViewState(IStream pStream) {
          return VSConstants.S_OK;
      }

      int IVsWindowPane.LoadViewState(IStream pStream) {
          return VSConstants.S_OK;
      }

      int IVsWindowPane.GetDefaultSize(SIZE[] size) {
          // An empty array is left alone. Only element 0 is filled, with the current control size,
          // 642 x 467 unless resized.
          if(0 < size.Length) {
              size[0].cx = this.Size.Width;
              size[0].cy = this.Size.Height;
          }          
          return VSConstants.S_OK;
      }
      #endregion

      #region IVsWindowPane.CreatePaneWindow
      int IVsWindowPane.CreatePaneWindow(IntPtr hwndParent, int x, int y, int cx, int cy, out IntPtr hwnd) {
          // Events are advised before the text is read, so changes made after this initial read
          // also reach the table.
          AdviseTextLinesEvents(true);

              // Initialize initial contents of the document

              int lines;
              buffer.GetLineCount(out lines);
              int lineLength;
              // Reads the whole buffer from (0,0) to the end of the last line. With 3 lines and a
              // last line of 10 characters, the range is (0,0)-(2,10).
              buffer.GetLengthOfLine(lines - 1, out lineLength);
              String text;
              buffer.GetLineText(0, 0, lines - 1, lineLength, out text);

              // Generate the Rule Table
              try {
                  // An exception from the text leaves CreatePaneWindow before the window is
                  // parented and before hwnd is returned, and the buffer events are unadvised.
                  this.ruleTableCtrl1.updateUI(text);
              } catch (Exception) {
                  AdviseTextLinesEvents(false);
                  throw;
              }

          // Our designer is associated as the parent
          Win32Methods.SetParent(Handle, hwndParent);

          hwnd = this.Handle;
          // cx and cy are the pane's width and height.
          this.Size = new Size(cx, cy);
        return VSConstants.S_OK;
      }
      #endregion

      public int ClosePane() {
          // Disposing unadvises the buffer events and unregisters the independent view.
          Dispose(true);
          return VSConstants.S_OK;
      }

      #region IOleCommandTarget
      //This special case code handles when user hits F7 on a selected node in the designer.  
      //For F7 we will simply tell the shell to open the doc data in the code editor
      public int QueryStatus(ref Guid guidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText) {
          // Only prgCmds[0] is examined, whatever cCmds says.
          if (prgCmds == null) {
              return VSConstants.E_INVALIDARG;
          }

          OLECMDF cmdf = OLECMDF.OLECMDF_LATCHED | OLECMDF.OLECMDF_INVISIBLE | OLECMDF.OLECMDF_DEFHIDEONCTXTMENU;
          // Only the Code command of the standard 97 set is enabled. Every other command or group
          // returns not supported, so the shell routes it elsewhere.
          if (guidCmdGroup == VSConstants.GUID_VSStandardCommandSet97) {
              switch (prgCmds[0].cmdID) {
                  case (uint)VSConstants.VSStd97CmdID.Code:
                      cmdf = OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
                      break;
                  default:
                      return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;
              }
          } else {
              return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;
          }

          prgCmds[0].cmdf = (uint)cmdf;
          return VSConstants.S_OK;
      }

      public int Exec(ref Guid guidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut) {
          if (guidCmdGroup == VSConstants.GUID_VSStandardCommandSet97) {
              switch (nCmdID) {
                  case (uint)VSConstants.VSStd97CmdID.Code:
                      // If DTE is unavailable, the command does nothing but still returns S_OK.
                      DTE dte = vsServiceProvider.GetService(typeof(EnvDTE._DTE)) as DTE;

                      if (dte != null) {
                          // Open the document in the text editor
                          dte.ItemOperations.OpenFile(fileName, "{7651A703-06E5-11D1-8EBD-00A0C90F26EA}");
                      }
                      break;
                  default:
                      return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;
              }

          } else return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_UNKNOWNGROUP;

          return VSConstants.S_OK;
      }


      #endregion

      #region IPersist
      public int get_CmdUIGuid(out Guid pGuidCmdId) {
          // Must match the pguidCmdUI that EditorFactory.CreateEditorInstance returns.
          pGuidCmdId = GuidList.guidEditorFactory;
          return VSConstants.S_OK;
      }
      #endregion

      //========================================================================================
      // Implementation of IVsDeferredDocView interface
      //========================================================================================

      #region IVsDeferredDocView Members
      public int get_DocView(out IntPtr ppUnkDocView) {
          // The pane is its own document view. GetIUnknownForObject adds a reference that the
          // caller releases.
          ppUnkDocView = Marshal.GetIUnknownForObject(this);          
          return VSConstants.S_OK;
      }
      #endregion

      //========================================================================================
      // Implementation of IVsTextLinesEvents for receiving events when text changes.
      //========================================================================================

      #region IVsTextLinesEvents Members

      public void OnChangeLineAttributes(int iFirstLine, int iLastLine) {
      }

      /// <summary>
      /// Text changes rebuild the table unless the rule table control's own updatingOnUserEdit flag
      /// is set, which is only while its getXML serializes: the table's own edits, written into the
      /// buffer, rebuild it too. Each event rereads the whole buffer; the changed ranges in
      /// pTextLineChange are not used.
      /// </summary>
      public void OnChangeLineText(TextLineChange[] pTextLineChange, int fLast) {

          if (this.ruleTableCtrl1.updatingOnUserEdit == false) {

              int lines;
              buffer.GetLineCount(out lines);
              int lineLength;
              buffer.GetLengthOfLine(lines - 1, out lineLength);
              String text;
              buffer.GetLineText(0, 0, lines - 1, lineLength, out text);

              // Generate the Rule Table
              this.ruleTableCtrl1.updateUI(text);

          }
      }

      #endregion

      /// <summary>
      /// Replaces the entire buffer, from (0,0) to the last line and index, with the new text in
      /// one ReplaceLines call. A null string is written with length 0.
      /// </summary>
      private void SetText(string newText) {
          int lastLine, lastIndex;
          // A failing HRESULT becomes an exception that propagates back into the rule table's
          // ViewUpdateOccured event.
          ErrorHandler.ThrowOnFailure(buffer.GetLastLineIndex(out lastLine, out lastIndex));

          int length = newText == null ? 0 : newText.Length;

          // Copy the modified text to the buffer so the user may save it
          IntPtr newContentPointer = System.Runtime.InteropServices.Marshal.StringToCoTaskMemAuto(newText);
          // The CoTaskMem copy is freed in finally, so it is released even when ReplaceLines
          // fails.
          try {
              ErrorHandler.ThrowOnFailure(buffer.ReplaceLines(0, 0, lastLine, lastIndex, newContentPointer, length, null));
          } finally {
              System.Runtime.InteropServices.Marshal.FreeCoTaskMem(newContentPointer);
          }
      }

      /// <summary>
      /// Runs when the rule table raises ViewUpdateOccured and pushes the table's regenerated XML
      /// into the buffer. The flag is cleared in finally, so a failed write does not leave it set.
      /// </summary>
      private void DocumentContentChangedHandler(object sender, EventArgs e) {

          try {
              this.updatingOnUserEdit = true;
              SetText(this.ruleTableCtrl1.getXML());
          } finally {
              this.updatingOnUserEdit = false;
          }
      }

      #region Source File Control

      #region Local Member Declarations
      string fileName;
      #endregion

      private bool gettingCheckoutStatus;
      private bool CanEditFile() {
          if (this.gettingCheckoutStatus) {
              return false;
          }

          try {
              this.gettingCheckoutStatus = true;

              // Can the file be edited (is writable or can be checked out) or user
              // can make it writable manually
              uint pfEditVerdict;
              uint prgfMoreInfo;
              IVsQueryEditQuerySave2 queryEditQuerySave = (IVsQueryEditQuerySave2)this.GetService(typeof(SVsQueryEditQuerySave));
              string[] files = { this.fileName };
              int hr = queryEditQuerySave.QueryEditFiles(0, 1, files, null, null, out pfEditVerdict, out prgfMoreInfo);
              if (ErrorHandler.Succeeded(hr) && (pfEditVerdict == (uint)tagVSQueryEditResult.QER_EditOK)) {
                  // Allow to edit only when file status is ok
                  return true;
              }
          } finally {
              this.gettingCheckoutStatus = false;
          }

          return false;
      }


      #endregion

      #region Events hookup

      // The buffer has events, we need to know about. We use IConnectionPointContainer
      // to sink the events.
      private uint cookie;
      /// <summary>
      /// Subscribing and unsubscribing both cover two registrations: the IVsTextLinesEvents
      /// connection point and the text manager's independent view.
      /// </summary>
      private void AdviseTextLinesEvents(bool subscribe) {
          IConnectionPointContainer cpcontainer = (IConnectionPointContainer)buffer;
          if (cpcontainer != null) {
              Guid id = typeof(IVsTextLinesEvents).GUID;
              IConnectionPoint cp;
              cpcontainer.FindConnectionPoint(ref id, out cp);
              if (subscribe) {
                  cp.Advise(this, out cookie);
              } else {
                  // A zero cookie means nothing is advised. This early return also skips
                  // UnregisterIndependentView, so calling this twice does nothing the second time.
                  if (cookie == 0) return;
                  cp.Unadvise(cookie);
                  cookie = 0;
              }
          }
          // The pane is not sited as a component: the shell's services come through SetSite.
          IVsTextManager tm = (IVsTextManager)vsServiceProvider.GetService(typeof(SVsTextManager));
          if (tm != null) {
              if (subscribe) {
                  tm.RegisterIndependentView(this, buffer);
              } else {
                  tm.UnregisterIndependentView(this, buffer);
              }
          }
      }
      #endregion

      #region SyncData
      string lastxml;
      [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
      private void SyncData() {
          object service = vsServiceProvider.GetService(typeof(SVsUIShell));
          IVsUIShell shell = (IVsUIShell)service;

          IVsTextLines buffer = this.buffer;                    
          if (buffer != null) {
              try {
                  int lines;
                  if (buffer.GetLineCount(out lines) != VSConstants.S_OK)
                      return;

                  int lineLength;
                  if (buffer.GetLengthOfLine(lines - 1, out lineLength) != VSConstants.S_OK)
                      return;

                  string text;
                  if (buffer.GetLineText(0, 0, lines - 1, lineLength, out text) != VSConstants.S_OK)
                      return;

                  if (lastxml != text) {

                      this.lastxml = text;

                      this.ruleTableCtrl1.updateUI(text);
                  }
              } catch (System.Exception e) {
                  System.Console.WriteLine((e.InnerException ?? e).Message);
              }
          }
      }

      #endregion

      /// <summary>
      /// The path comes from the buffer's user data first and from IPersistFileFormat.GetCurFile
      /// second. COMExceptions from either source are swallowed. Returns null when neither yields a
      /// path.
      /// </summary>
      public System.Uri BaseUri {
          get {
              // Get the full path for the BaseUri
              string fullpath = null;

              try {
                  IVsUserData userData = this.buffer as IVsUserData;
                  if (userData != null) {
                      Guid documentUrl = typeof(IVsUserData).GUID;
                      Object data;
                      userData.GetData(ref documentUrl, out data);
                      if (data != null) fullpath = data.ToString();
                  }
              } catch (COMException) {
              }
              if (string.IsNullOrEmpty(fullpath)) {
                  // Try IPersistFileFormat
                  try {
                      IPersistFileFormat pff = this.buffer as IPersistFileFormat;
                      if (pff != null) {
                          uint formatIndex;
                          pff.GetCurFile(out fullpath, out formatIndex);
                      }
                  } catch (COMException) {
                  }
              }
              if (!string.IsNullOrEmpty(fullpath)) {
                  // new System.Uri(fullpath) needs an absolute path and throws UriFormatException
                  // otherwise. For an absolute path such as C:\rules\a.r2ml, the combined result
                  // is that file's URI, whatever the startup directory.
                  var uri = new System.Uri(System.Windows.Forms.Application.StartupPath + Path.DirectorySeparatorChar);
                  var docUri = new System.Uri(fullpath);
                  return new System.Uri(uri, docUri);
              }
              return null;
          }
      }

      #region IDisposable Members
      /// <summary>
      /// Only explicit disposal detaches from the buffer; the control itself is disposed either way.
      /// </summary>
      protected override void Dispose(bool disposing) {
          if (disposing) {
              AdviseTextLinesEvents(false);
          }
          base.Dispose(disposing);
      }
      #endregion

    private void ruleTableCtrl1_Load(object sender, EventArgs e)
    {

    }

    } // End class
} // End namespace
