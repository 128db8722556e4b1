/*
 * Imports user32 functions, plus the constants WindowHelper passes to them to read and write
 * window style bits, refresh the window frame and send icon messages.
 */
using System;
using System.Runtime.InteropServices;

namespace GARDERA.DRALAVIA.ControlLibrary
{
    /// <summary>
    /// Window Native Methods.
    /// </summary>
    internal class NativeMethods
    {
        // ReSharper disable InconsistentNaming

        internal const int GwlStyle = -16;
        /// <summary>
        /// GwlStyle and GwlExstyle are passed as the index argument of GetWindowLong and
        /// SetWindowLong to pick the style or the extended style.
        /// </summary>
        internal const int GwlExstyle = -20;

        /// <summary>
        /// Single-bit flags, combined with | into the flags argument of SetWindowPos.
        /// </summary>
        internal const int SwpNosize = 0x0001;
        internal const int SwpNomove = 0x0002;
        internal const int SwpNozorder = 0x0004;

        internal const int SwpFramechanged = 0x0020;

        internal const uint WmSeticon = 0x0080;

        /// <summary>
        /// Style bits that WindowHelper sets with | and clears with &amp; ~, leaving the other bits
        /// of the style it read unchanged.
        /// </summary>
        internal const int WsSysmenu = 0x00080000;
        internal const int WsExDlgmodalframe = 0x00000001;

        internal const int GclpHIcon = -14;

        // ReSharper restore InconsistentNaming

        [DllImport("user32.dll")]
        internal static extern int SetWindowLong(IntPtr hwnd, int index, int value);

        [DllImport("user32.dll")]
        internal static extern int GetWindowLong(IntPtr hwnd, int index);

        [DllImport("user32.dll")]
        internal static extern bool SetWindowPos(IntPtr hwnd, IntPtr hwndInsertAfter, int x, int y, int width, int height, uint flags);

        [DllImport("user32.dll")]
        internal static extern IntPtr SendMessage(IntPtr hwnd, uint msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        internal static extern IntPtr DefWindowProc(IntPtr hwnd, uint msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        internal static extern UIntPtr SetClassLongPtr(IntPtr hwnd, int index, IntPtr value);
    }
}
