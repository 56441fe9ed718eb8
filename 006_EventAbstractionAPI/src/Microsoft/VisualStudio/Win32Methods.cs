using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Microsoft.VisualStudio
{
    /// <summary>
    /// Calls into user32 for editor panes that are parented into the shell's windows.
    /// </summary>
    public static class Win32Methods
    {
        [DllImport("user32.dll", EntryPoint = "SetParent")]
        private static extern IntPtr User32SetParent(IntPtr hWnd, IntPtr hWndParent);

        /// <summary>
        /// Makes hWndParent the parent window of hWnd. When both belong to WinForms controls of
        /// this process, the child control's Parent is set, which does the same on every platform.
        /// </summary>
        public static IntPtr SetParent(IntPtr hWnd, IntPtr hWndParent)
        {
            Control child = Control.FromHandle(hWnd);
            Control parent = Control.FromHandle(hWndParent);
            if (child == null || parent == null)
                return User32SetParent(hWnd, hWndParent);
            IntPtr previous = child.Parent == null ? IntPtr.Zero : child.Parent.Handle;
            child.Parent = parent;
            return previous;
        }
    }
}
