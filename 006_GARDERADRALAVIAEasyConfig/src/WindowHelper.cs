using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Runtime.ConstrainedExecution;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// Can handle with non or custom icon in visual window's
    /// title bar.
    /// Native implementation.
    /// </summary>
    internal class NativeMethods
    {
        //P/Invoke constants
        internal const int GwlStyle = -16,
                GwlExstyle = -20,
                //SwpFlags
                SwpNosize = 0x0001,
                SwpNomove = 0x0002,
                SwpNozorder = 0x0004,
                SwpFramechanged = 0x0020,

                WsSysmenu = 0x80000,              //include window menu box(close etc)

                //WS_EX constants for manipulating .ExStyle
                WsExDlgmodalframe = 0x0001,       //indicates that the window has a double border;

                GclpHIcon = -14;        //index of window icon to retrieve or replace

        /// <summary>
        /// Both icon sizes use wParam 0 below, so only the small title-bar icon is set.
        /// </summary>
        internal const uint WmSeticon = 0x0080;

        [DllImport("user32.dll")]
        internal static extern int SetWindowLong(IntPtr hwnd, int index, int value);

        //See: http://msdn.microsoft.com/en-us/library/ms633584(VS.85).aspx
        [DllImport("user32.dll")]
        internal static extern int GetWindowLong(IntPtr hwnd, int index);

        //See http://msdn.microsoft.com/en-us/library/ms633545(VS.85).aspx
        [DllImport("user32.dll")]
        internal static extern bool SetWindowPos(IntPtr hwnd, IntPtr hwndInsertAfter, int x, int y, int width, int height, uint flags);

        //See http://msdn.microsoft.com/en-us/library/ms644952(VS.85).aspx
        [DllImport("user32.dll")]
        internal static extern IntPtr SendMessage(IntPtr hwnd, uint msg, IntPtr wParam, IntPtr lParam);

        //See http://msdn.microsoft.com/en-us/library/ms633572(VS.85).aspx
        [DllImport("user32.dll")]
        internal static extern IntPtr DefWindowProc(IntPtr hwnd, uint msg, IntPtr wParam, IntPtr lParam);

        //See: http://msdn.microsoft.com/en-us/library/ms633581(VS.85).aspx
        [DllImport("user32.dll")]
        internal static extern UIntPtr SetClassLongPtr(IntPtr hwnd, int index, IntPtr value);
    }

    public static class WindowHelper
    {
        /// <summary>
        /// Must run after the window has a native handle; before that the Handle is zero and the
        /// calls have no window to act on.
        /// </summary>
        public static void SetWindowIconVisibility(this Window window, bool showIcon)
        {
            WindowInteropHelper wih = new WindowInteropHelper(window);

            // Major version 6 or later hides the icon through the dialog-modal-frame style; older
            // systems clear the icon by message.
            if (Environment.OSVersion.Version.Major >= 6)
            {
                if (showIcon)
                {   //remove WS_EX_DLGMODALFRAME (1) from .ExStyle
                    int exStyle = NativeMethods.GetWindowLong(wih.Handle, NativeMethods.GwlExstyle);
                    NativeMethods.SetWindowLong(wih.Handle, NativeMethods.GwlExstyle, exStyle & ~NativeMethods.WsExDlgmodalframe);
                }
                else
                {   //add WS_EX_DLGMODALFRAME (1) to .ExStyle ---- and hide the icon-thing
                    int exStyle = NativeMethods.GetWindowLong(wih.Handle, NativeMethods.GwlExstyle);
                    NativeMethods.SetWindowLong(wih.Handle, NativeMethods.GwlExstyle, exStyle | NativeMethods.WsExDlgmodalframe);
                }

                // Style changes are only drawn after SWP_FRAMECHANGED; the other flags keep
                // position, size and z-order as they are.
                NativeMethods.SetWindowPos(wih.Handle, IntPtr.Zero, 0, 0, 0, 0,
                                            NativeMethods.SwpNomove | NativeMethods.SwpNosize | NativeMethods.SwpNozorder | NativeMethods.SwpFramechanged);
            }
            else
            {
                if (showIcon)
                {
                    //restores the old default icon (which is not always a good thing...)
                    NativeMethods.SendMessage(wih.Handle, NativeMethods.WmSeticon, (IntPtr)0, NativeMethods.DefWindowProc(wih.Handle, NativeMethods.WmSeticon, (IntPtr)0, IntPtr.Zero));
                }
                else
                {
                    //sets the icon of the window to null.
                    NativeMethods.SendMessage(wih.Handle, NativeMethods.WmSeticon, (IntPtr)0, IntPtr.Zero);
                }
            }
        }

        /// <summary>
        /// Clearing WS_SYSMENU hides the whole window menu box, not only the close button.
        /// </summary>
        public static void SetWindowCloseButtonVisibility(Window window, bool showCloseButton)
        {
            WindowInteropHelper wih = new WindowInteropHelper(window);
            int style = NativeMethods.GetWindowLong(wih.Handle, NativeMethods.GwlStyle);

            if (showCloseButton)
            {
                NativeMethods.SetWindowLong(wih.Handle, NativeMethods.GwlStyle, style | NativeMethods.WsSysmenu);
            }
            else
            {
                NativeMethods.SetWindowLong(wih.Handle, NativeMethods.GwlStyle, style & ~NativeMethods.WsSysmenu);
            }
        }
    }
}
