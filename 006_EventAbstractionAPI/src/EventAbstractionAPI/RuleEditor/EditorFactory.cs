namespace EventAbstractionAPI.RuleEditor {
  using System;
  using System.Diagnostics;
  using System.Runtime.InteropServices;
  using System.Xml;
  using System.Xml.Schema;
  using System.Xml.Serialization;
  using System.Resources;
  using System.Globalization;
  using Microsoft.VisualStudio;
  using Microsoft.VisualStudio.OLE.Interop;
  using Microsoft.VisualStudio.Shell;
  using Microsoft.VisualStudio.Shell.Interop;
  using Microsoft.VisualStudio.TextManager.Interop;
  using Microsoft.Xml.Designers;

  /// <summary>
  /// Must equal GuidList.guidEditorFactory. The shell finds the factory by this attribute, and the
  /// pane reports the GuidList value.
  /// </summary>
  [Guid("95880E18-F450-491d-A503-31ED22B0C63E")]
    public sealed class EditorFactory : IVsEditorFactory
    {
        #region Member declarations
        private RuleEditorPackage MyPackage;

        private ServiceProvider vsServiceProvider = null;
        #endregion


        public EditorFactory(RuleEditorPackage packageEditor) {
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering {0} constructor", ToString()));

            // Save the package
            MyPackage = packageEditor;
        }

        /// <remarks>
        /// Get's called first when creating a new instance of this editor type.
        /// Use this to your advantage to feed services.
        /// </remarks>
        public int SetSite(Microsoft.VisualStudio.OLE.Interop.IServiceProvider psp)
        {
            

            //gets called first when creating a new instance of this editor type.
            // Use this to your advantage to feed services

            vsServiceProvider = new ServiceProvider(psp);

            return VSConstants.S_OK;
        }

        /// <summary>
        /// vsServiceProvider is set only in SetSite, so calling this earlier throws a
        /// NullReferenceException.
        /// </summary>
        public object GetService(Type serviceType) {
            return vsServiceProvider.GetService(serviceType);
        }

        public int MapLogicalView(ref Guid rguidLogicalView, out string pbstrPhysicalView) {

            pbstrPhysicalView = null;

            // The primary and designer logical views both map to the default physical view, null.
            // Other views return E_NOTIMPL so the shell looks for another editor.
            if (VSConstants.LOGVIEWID_Primary == rguidLogicalView || VSConstants.LOGVIEWID_Designer == rguidLogicalView) {
                return VSConstants.S_OK;
            }
            return VSConstants.E_NOTIMPL;
        }

        public int Close()
        {
            return VSConstants.S_OK;
        }

        public int CreateEditorInstance(
              uint grfCreateDoc,
              string pszMkDocument,
              string pszPhysicalView,
              IVsHierarchy pvHier,
              uint itemid,
              IntPtr punkDocDataExisting,
              out IntPtr ppunkDocView,
              out IntPtr ppunkDocData,
              out string pbstrEditorCaption,
              out Guid pguidCmdUI,
              out int pgrfCDW)
        {
          Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering {0} CreateEditorInstace()", ToString()));

          IVsTextLines textLines = null;

          // Initalize to null
          ppunkDocView =
          ppunkDocData = IntPtr.Zero;
          pguidCmdUI = GuidList.guidEditorFactory;
          pgrfCDW = 0;

          pbstrEditorCaption = null;

          // Passes if either flag is set, and other flags are ignored. When both are missing, an
          // exception is thrown instead of an HRESULT being returned.
          if ((grfCreateDoc & (VSConstants.CEF_OPENFILE | VSConstants.CEF_SILENT)) == 0)
          {
            throw new ArgumentException("Only Open or Silent is valid");
          }

          // Check if the caller has supplied his own document data
          // object. This is the case, for example if the user wants to edit
          // a resource file. So we check if we have an object, else we
          // will create one.
          if (punkDocDataExisting == IntPtr.Zero)
          {
            try
            {
              ILocalRegistry regService = (ILocalRegistry)this.GetService(typeof(SLocalRegistry));

              if (regService != null)
              {
                // Get the instance of the Text Manager
                Guid riid = typeof(IVsTextLines).GUID;
                Guid iidOwningObject = typeof(VsTextBufferClass).GUID;

                IntPtr buffer;
                regService.CreateInstance(iidOwningObject, null, ref riid, 1 /*CLSCTX_INPROC_SERVER*/ , out buffer);

                try
                {
                  // The runtime callable wrapper holds its own reference, so the raw pointer from
                  // CreateInstance is released in finally. The wrapper is then the only owner.
                  textLines = Marshal.GetObjectForIUnknown(buffer) as IVsTextLines;
                }
                finally
                {
                  // In any case, we release the buffer. to provide one more
                  // explicit release.
                  Marshal.Release(buffer);
                }

                // A newly created buffer is sited with the shell's service provider before it is
                // handed to the editor.
                IObjectWithSite objWithSite = (IObjectWithSite)textLines;
                if (objWithSite != null)
                {
                  var serviceProvider = (Microsoft.VisualStudio.OLE.Interop.IServiceProvider)vsServiceProvider.GetService(typeof(Microsoft.VisualStudio.OLE.Interop.IServiceProvider));
                  objWithSite.SetSite(serviceProvider);
                }
              }
            }
            catch (Exception e)
            {
                // Any failure while creating the buffer is traced and rethrown to the shell.
                System.Diagnostics.Debug.WriteLine("Can not get IVsCfgProviderEventsHelper" + e.Message);
                throw;
            }
          }
          else
          {
            // Existing doc data that is not an IVsTextLines cannot be shown as a rule table, so
            // incompatible doc data is reported instead of opening.
            textLines = Marshal.GetObjectForIUnknown(punkDocDataExisting) as IVsTextLines;
            if (textLines == null)
            {
              return VSConstants.VS_E_INCOMPATIBLEDOCDATA;
            }
          }

          var editor = new Microsoft.Xml.Designers.R2MLEditor(this.MyPackage, pszMkDocument, textLines);

          // Both returned pointers carry a reference owned by the caller. The buffer is the doc
          // data and the R2MLEditor is the view.
          ppunkDocView = Marshal.GetIUnknownForObject(editor);
          ppunkDocData = Marshal.GetIUnknownForObject(textLines);
          // The shell appends this caption to the document name in the window title.
          pbstrEditorCaption = " [Rule Table]";

          return VSConstants.S_OK;
        } // End CreateEditorInstance

  } // End class EditorFactory
} // End namespace
