// Stand-in for Visual Studio's managed package framework (Microsoft.VisualStudio.Shell): the
// constants and HRESULT helpers that the project calls.
using System;
using System.Runtime.InteropServices;

namespace Microsoft.VisualStudio
{
    public static class VSConstants
    {
        public const int S_OK = 0;
        public const int S_FALSE = 1;
        public const int E_NOTIMPL = unchecked((int)0x80004001);
        public const int E_INVALIDARG = unchecked((int)0x80070057);
        public const int VS_E_INCOMPATIBLEDOCDATA = unchecked((int)0x80041FEA);
        public const int OLECMDERR_E_NOTSUPPORTED = unchecked((int)0x80040100);
        public const int OLECMDERR_E_UNKNOWNGROUP = unchecked((int)0x80040104);

        public const uint CEF_OPENFILE = 0x00000002;
        public const uint CEF_SILENT = 0x00000004;
        public const uint CEDITF_CREATENEWDOC = 0x00000001;
        public const uint CEDITF_OPENFILE = CEF_OPENFILE;

        public static readonly Guid LOGVIEWID_Primary = Guid.Empty;
        public static readonly Guid LOGVIEWID_Designer = new Guid("7651a702-06e5-11d1-8ebd-00a0c90f26ea");
        public static readonly Guid LOGVIEWID_Code = new Guid("7651a701-06e5-11d1-8ebd-00a0c90f26ea");
        public static readonly Guid GUID_VSStandardCommandSet97 = new Guid("5efc7975-14bc-11cf-9b2b-00aa00573819");

        /// <summary>
        /// Only two command ids are defined in this stub; the real enum lists the whole standard
        /// command set.
        /// </summary>
        public enum VSStd97CmdID
        {
            Open = 222,
            Code = 333,
        }
    }

    public static class ErrorHandler
    {
        public static bool Succeeded(int hr)
        {
            return hr >= 0;
        }

        public static bool Failed(int hr)
        {
            return hr < 0;
        }

        public static int ThrowOnFailure(int hr)
        {
            if (Failed(hr)) Marshal.ThrowExceptionForHR(hr);
            return hr;
        }
    }
}
