// Stand-in for Visual Studio's managed package framework (Microsoft.VisualStudio.Shell), whose served
// build cannot run under Mono: a package sited by its host, with the services the host provides.
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell.Interop;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace Microsoft.VisualStudio.Shell
{
    /// <summary>The services of the shell's OLE service provider, by type.</summary>
    public class ServiceProvider : System.IServiceProvider
    {
        private readonly IOleServiceProvider _provider;

        public ServiceProvider(IOleServiceProvider sp)
        {
            _provider = sp;
        }

        public object GetService(Type serviceType)
        {
            if (serviceType == typeof(IOleServiceProvider)) return _provider;
            Guid service = serviceType.GUID;
            Guid unknown = new Guid("00000000-0000-0000-C000-000000000046");
            IntPtr pointer;
            if (!ErrorHandler.Succeeded(_provider.QueryService(ref service, ref unknown, out pointer)) || pointer == IntPtr.Zero)
                return null;
            try
            {
                return Marshal.GetObjectForIUnknown(pointer);
            }
            finally
            {
                Marshal.Release(pointer);
            }
        }
    }

    /// <summary>
    /// A package: the host sites it (IVsPackage.SetSite), which runs Initialize; its services come
    /// from the host's service provider.
    /// </summary>
    public abstract class Package : IVsPackage, System.IServiceProvider, IDisposable
    {
        private static ServiceProvider _globalProvider;
        private ServiceProvider _provider;

        protected virtual void Initialize()
        {
        }

        /// <summary>
        /// Asks only the host's provider; the real Package, which is also a service container,
        /// first looks among the services added to it.
        /// </summary>
        protected object GetService(Type serviceType)
        {
            return _provider == null ? null : _provider.GetService(serviceType);
        }

        object System.IServiceProvider.GetService(Type serviceType)
        {
            return GetService(serviceType);
        }

        public static object GetGlobalService(Type serviceType)
        {
            return _globalProvider == null ? null : _globalProvider.GetService(serviceType);
        }

        /// <summary>Registers the factory with the shell's SVsRegisterEditors service.</summary>
        protected void RegisterEditorFactory(IVsEditorFactory factory)
        {
            IVsRegisterEditors registerEditors = (IVsRegisterEditors)GetService(typeof(SVsRegisterEditors));
            Guid factoryGuid = factory.GetType().GUID;
            uint cookie;
            ErrorHandler.ThrowOnFailure(registerEditors.RegisterEditor(ref factoryGuid, factory, out cookie));
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        int IVsPackage.SetSite(IOleServiceProvider psp)
        {
            _provider = new ServiceProvider(psp);
            _globalProvider = _provider;
            Initialize();
            return VSConstants.S_OK;
        }

        int IVsPackage.QueryClose(out int pfCanClose)
        {
            pfCanClose = 1;
            return VSConstants.S_OK;
        }

        int IVsPackage.Close()
        {
            Dispose(true);
            return VSConstants.S_OK;
        }

        int IVsPackage.GetAutomationObject(string pszPropName, out object ppDisp)
        {
            ppDisp = null;
            return VSConstants.E_NOTIMPL;
        }

        /// <summary>
        /// Always fails in this stub; the real Package creates the tool windows it registers with
        /// ProvideToolWindow.
        /// </summary>
        int IVsPackage.CreateTool(ref Guid rguidPersistenceSlot)
        {
            return VSConstants.E_NOTIMPL;
        }

        int IVsPackage.ResetDefaults(uint grfFlags)
        {
            return VSConstants.S_OK;
        }

        int IVsPackage.GetPropertyPage(ref Guid rguidPage, VSPROPSHEETPAGE[] ppage)
        {
            return VSConstants.E_NOTIMPL;
        }
    }
}
