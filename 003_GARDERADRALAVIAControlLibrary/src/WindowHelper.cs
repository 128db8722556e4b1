/*
 * Shows or hides a WPF window's title-bar icon and close button by editing its native window
 * styles through NativeMethods. Both methods take the handle from WindowInteropHelper, so the
 * window's native handle must already exist, as in OnSourceInitialized. Before that point the
 * handle is zero.
 */
using System;
using System.Windows;
using System.Windows.Interop;

namespace GARDERA.DRALAVIA.ControlLibrary
{
    /// <summary>
    /// Window Helper.
    /// </summary>
    public static class WindowHelper
    {
        public static void SetWindowIconVisibility(Window window, bool showIcon)
        {
            var windowInteropHelper = new WindowInteropHelper(window);

            // OS major version 6 and above hide the icon by toggling the extended style bit.
            // Earlier versions send the icon message instead.
            if (Environment.OSVersion.Version.Major >= 6)
            {
                if (showIcon)
                {
                    // Read-modify-write: only the one bit is cleared, and the rest of the extended
                    // style is kept.
                    int wsExDlgmodalframe = NativeMethods.GetWindowLong(windowInteropHelper.Handle, NativeMethods.GwlExstyle);
                    NativeMethods.SetWindowLong(windowInteropHelper.Handle, NativeMethods.GwlExstyle, wsExDlgmodalframe & ~NativeMethods.WsExDlgmodalframe);
                }
                else
                {
                    int wsExDlgmodalframe = NativeMethods.GetWindowLong(windowInteropHelper.Handle, NativeMethods.GwlExstyle);

                    // set the WS_EX_DLGMODALFRAME window style, this will effectively cause the SM_SETICON message to be ignored, wiping out the window icon.
                    NativeMethods.SetWindowLong(windowInteropHelper.Handle, NativeMethods.GwlExstyle, wsExDlgmodalframe | NativeMethods.WsExDlgmodalframe);
                }

                // This is required to force the window to refresh its non-client area.
                NativeMethods.SetWindowPos(windowInteropHelper.Handle, IntPtr.Zero, 0, 0, 0, 0, NativeMethods.SwpFramechanged | NativeMethods.SwpNomove | NativeMethods.SwpNosize | NativeMethods.SwpNozorder);
            }
            else
            {
                if (showIcon)
                {
                    // show icon using the default icon for the process
                    NativeMethods.SendMessage(
                        windowInteropHelper.Handle,
                        NativeMethods.WmSeticon,
                        new IntPtr(0),
                        NativeMethods.DefWindowProc(
                            windowInteropHelper.Handle,
                            NativeMethods.WmSeticon,
                            new IntPtr(0),
                            IntPtr.Zero));
                }
                else
                {
                    // hide icon
                    NativeMethods.SendMessage(
                        windowInteropHelper.Handle,
                        NativeMethods.WmSeticon,
                        new IntPtr(0),
                        IntPtr.Zero);
                }
            }
        }

        /// <summary>
        /// Unlike SetWindowIconVisibility, no SetWindowPos frame refresh follows this style change.
        /// </summary>
        public static void SetWindowCloseButtonVisibility(Window window, bool showCloseButton)
        {
            var windowInteropHelper = new WindowInteropHelper(window);

            // The style is read once, and both branches write it back with only the system-menu
            // bit changed, so other style bits survive.
            int wsSysmenu = NativeMethods.GetWindowLong(windowInteropHelper.Handle, NativeMethods.GwlStyle);

            // hide close button and icon
            if (showCloseButton)
            {
                NativeMethods.SetWindowLong(windowInteropHelper.Handle, NativeMethods.GwlStyle, wsSysmenu | NativeMethods.WsSysmenu);
            }
            else
            {
                NativeMethods.SetWindowLong(windowInteropHelper.Handle, NativeMethods.GwlStyle, wsSysmenu & ~NativeMethods.WsSysmenu);
            }
        }
    }
}
