using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Globalization;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.Xml.Designers;


namespace Company.Spike3
{
    [Guid("0309A184-6F2F-4306-BC48-49DB4BD091F2")]
    public sealed class Editor2Factory : Microsoft.VisualStudio.Shell.Interop.IVsEditorFactory
    {
        #region Fields
        private EventAbstractionAPI.RuleEditor.RuleEditorPackage MyPackage;
        private Microsoft.VisualStudio.Shell.ServiceProvider vsServiceProvider = null;
        #endregion


        #region IVsEditorFactory
        public Editor2Factory(EventAbstractionAPI.RuleEditor.RuleEditorPackage packageEditor)
        {
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering {0} constructor", this.ToString()));
            this.MyPackage = packageEditor;
        }

        /// <summary>
        /// Set the service provider. This service provider provides access to various services and in 
        /// particular IUnknwon to the services in the environment.
        /// </summary>
        /// <param name="psp">ServiceProvider for the environment</param>
        /// <returns>S_OK is successful</returns>
        public int SetSite(Microsoft.VisualStudio.OLE.Interop.IServiceProvider psp)
        {
            this.vsServiceProvider = new Microsoft.VisualStudio.Shell.ServiceProvider(psp);
            return VSConstants.S_OK;
        }
        /// <summary>
        /// This method gets called to get a component of the editor factory
        /// </summary>
        /// <param name="serviceType">Indicates type of component (service) object to get from the service</param>
        /// <returns>The requested service or component</returns>
        public object GetService(System.Type serviceType)
        {
            return this.vsServiceProvider.GetService(serviceType);
        }
        /// <summary>
        /// Maps a view to a physical view, or determines whether a view supports editing as a file or in-proc object.
        /// </summary>
        /// <param name="rguidLogicalView">The GUID of the view whose physical type you require</param>
        /// <param name="pbstrPhysicalView">The name of the physical view in the registry</param>
        public int MapLogicalView(ref System.Guid rguidLogicalView, out string pbstrPhysicalView)
        {
            pbstrPhysicalView = null;
            if (Microsoft.VisualStudio.VSConstants.LOGVIEWID_Primary == rguidLogicalView ||
                Microsoft.VisualStudio.VSConstants.LOGVIEWID_Designer == rguidLogicalView)
                return VSConstants.S_OK;
            return VSConstants.E_NOTIMPL;
        }
        /// <summary>
        /// This method is called by the environment to close the editor factory
        /// and free any managed and automation object references 
        /// </summary>
        /// <returns>S_OK is successful</returns>
        public int Close()
        {

            return VSConstants.S_OK;
        }
        /// <summary>
        /// This method is called to create a visual editor instance for each document
        /// of the specified type open in the environment.
        /// </summary>
        /// <param name="grfCreateDoc">Flags that control the creation of the view</param>
        /// <param name="pszMkDocument">The name of the docuemnt for which to create a view</param>
        /// <param name="pszPhysicalView">The physical view name that indentifies the type of view to create</param>
        /// <param name="pvHier">Pointer to the hierarchy that owns this document</param>
        /// <param name="itemid">itemid of the document whose view is to be created</param>
        /// <param name="punkDocDataExisting">Pointer to the document data of this document, if it's open</param>
        /// <param name="ppunkDocView">Pointer to the DocView to be returned</param>
        /// <param name="ppunkDocData">Pointer to the DocData to be returned</param>
        /// <param name="pbstrEditorCaption">Caption mentioned by the editor for the doc window</param>
        /// <param name="pguidCmdUI">Get the command UI guid so that any user defined command UI is enabled</param>
        /// <param name="pgrfCDW">Returns flags to denote RDT flags</param>
        /// <returns>S_OK if successful</returns>
        public int CreateEditorInstance(
                        uint grfCreateDoc,
                        string pszMkDocument,
                        string pszPhysicalView,
                        IVsHierarchy pvHier,
                        uint itemid,
                        System.IntPtr punkDocDataExisting,
                        out System.IntPtr ppunkDocView,
                        out System.IntPtr ppunkDocData,
                        out string pbstrEditorCaption,
                        out Guid pguidCmdUI,
                        out int pgrfCDW)
        {
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering {0} CreateEditorInstace()", this.ToString()));
            Microsoft.VisualStudio.TextManager.Interop.IVsTextLines buffer = null;
            // Initialize
            ppunkDocView = IntPtr.Zero;
            ppunkDocData = IntPtr.Zero;
            pguidCmdUI = GuidList.guidEditor2Factory;
            pgrfCDW = 0;
            pbstrEditorCaption = null;

            // Validate inputs
            if ((grfCreateDoc & (VSConstants.CEDITF_CREATENEWDOC | VSConstants.CEDITF_OPENFILE)) == 0)
            {
                // Throws rather than returning an HRESULT when neither the create-new nor the open
                // flag is set.
                throw new ArgumentException("Only Open or Silent is valid");
            }
            // When no document data exists, a new text buffer is created through the local
            // registry and sited so it can reach shell services.
            if (punkDocDataExisting == IntPtr.Zero)
            {//New doc
                
                try
                {
                    Microsoft.VisualStudio.Shell.Interop.ILocalRegistry localRegistry = GetService(typeof(SLocalRegistry)) as ILocalRegistry;
                    if (localRegistry != null)
                    {
                        Guid iid = typeof(IVsTextLines).GUID;
                        Guid clsid = typeof(VsTextBufferClass).GUID;
                        IntPtr unknown;
                        localRegistry.CreateInstance(clsid, null, ref iid, 1, out unknown);
                        try
                        {
                            buffer = Marshal.GetObjectForIUnknown(unknown) as IVsTextLines;
                        }
                        finally
                        {
                            // GetObjectForIUnknown holds its own reference, so the raw reference
                            // from CreateInstance is released here.
                            Marshal.Release(unknown);
                        }
                        Microsoft.VisualStudio.OLE.Interop.IObjectWithSite objWithSite = buffer as Microsoft.VisualStudio.OLE.Interop.IObjectWithSite;
                        if (objWithSite != null)
                        {
                            Microsoft.VisualStudio.OLE.Interop.IServiceProvider serviceProvider = vsServiceProvider.GetService(typeof(Microsoft.VisualStudio.OLE.Interop.IServiceProvider)) as Microsoft.VisualStudio.OLE.Interop.IServiceProvider;
                            objWithSite.SetSite(serviceProvider);
                        }
                    }
                }
                catch (Exception exception)
                {
                    Debug.WriteLine("Can not get IVsCfgProviderEventsHelper" + exception.Message);
                    throw;
                }
            }
            else
            {
                // Open existing
                buffer = Marshal.GetObjectForIUnknown(punkDocDataExisting) as Microsoft.VisualStudio.TextManager.Interop.IVsTextLines;
                // Document data that is not a text buffer is refused with this code, which lets
                // the shell report that the data is incompatible.
                if (buffer == null)
                {
                    // Unknown docdata type then, so we have to force VSComm to use the RDT.
                    return VSConstants.VS_E_INCOMPATIBLEDOCDATA;
                }
            }

            Microsoft.Xml.Designers.RuleVisualization cmlView = new Microsoft.Xml.Designers.RuleVisualization(MyPackage, pszMkDocument, buffer);

            // Return the view and the doc data
            ppunkDocView = Marshal.GetIUnknownForObject(cmlView);
            // The buffer is returned as the document data, so the shell owns its lifetime and
            // persistence, not the view.
            ppunkDocData = Marshal.GetIUnknownForObject(buffer);
            pbstrEditorCaption = " [Rule Visualization]";
            return VSConstants.S_OK;
        }
        #endregion
    }
}
