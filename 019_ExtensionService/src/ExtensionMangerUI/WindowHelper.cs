using System;
using System.Windows;
using System.Windows.Interop;

namespace ExtensionMangerUI
{
    /// <summary>
    /// Helper that can set a WPF window's icon visiblity(without removing icon from assembly)
    /// and can remove a WPF window close button, and removes its icon
    /// </summary>
    public static class WindowHelper
    {
        #region Public Methods

        /// <summary>
        /// Sets the icon visibility for a given window
        /// </summary>
        /// <param name="window"></param>
        /// <param name="showIcon"></param>
        public static void SetWindowIconVisibility(Window window, Boolean showIcon)
        {
            // The handle is zero until the window has been shown or its source created, so call
            // this after SourceInitialized.
            WindowInteropHelper wih = new WindowInteropHelper(window);

            // Get System Major Version
            if (Environment.OSVersion.Version.Major >= 6)
            {
                // On Vista and later the caption icon is hidden through the dialog-modal-frame
                // extended style, not by clearing the icon.
                if (showIcon)
                {
                    // Show Icon on Form
                    Int32 exStyle = NativeMethods.GetWindowLong(wih.Handle, NativeMethods.GwlExstyle);
                    NativeMethods.SetWindowLong(wih.Handle, NativeMethods.GwlExstyle, exStyle & ~NativeMethods.WsExDlgmodalframe);
                }
                else
                {
                    // Hide Icon on Form
                    Int32 exStyle = NativeMethods.GetWindowLong(wih.Handle, NativeMethods.GwlExstyle);
                    NativeMethods.SetWindowLong(wih.Handle, NativeMethods.GwlExstyle, exStyle | NativeMethods.WsExDlgmodalframe);
                }

                // Update the window's non-client area to reflect the changes
                NativeMethods.SetWindowPos(wih.Handle, IntPtr.Zero, 0, 0, 0, 0, NativeMethods.SwpNomove | NativeMethods.SwpNosize | NativeMethods.SwpNozorder | NativeMethods.SwpFramechanged);
            }
            else
            {
                // Older systems clear the small icon directly. Restoring it passes in what
                // DefWindowProc returns for WM_SETICON, which is used as the icon handle.
                if (showIcon)
                {
                    // Show Icon Window
                    NativeMethods.SendMessage(wih.Handle, NativeMethods.WmSeticon, new IntPtr(0), NativeMethods.DefWindowProc(wih.Handle, NativeMethods.WmSeticon, new IntPtr(0), IntPtr.Zero));
                }
                else
                {
                    // Hide Icon on Window
                    NativeMethods.SendMessage(wih.Handle, NativeMethods.WmSeticon, new IntPtr(0), IntPtr.Zero);
                }                
            }
        }

        /// <summary>
        /// Sets the Close Button visibility for a given window
        /// </summary>
        /// <param name="window"></param>
        public static void SetWindowCloseButtonVisibility(Window window, bool showCloseButton)
        {
            // The handle must exist, as in SetWindowIconVisibility.
            WindowInteropHelper wih = new WindowInteropHelper(window);

            // Get current window style
            Int32 getStyle = NativeMethods.GetWindowLong(wih.Handle, NativeMethods.GwlStyle);

            // Clearing WS_SYSMENU also removes the system menu and the caption icon. The change is
            // not followed by SWP_FRAMECHANGED, so the frame may not repaint until it is redrawn
            // for another reason.
            if (showCloseButton)
            {
                //Turn on Close Button
                NativeMethods.SetWindowLong(wih.Handle, NativeMethods.GwlStyle, getStyle | NativeMethods.WsSysmenu);
            }
            else
            {
                //Turn off Close Button                
                NativeMethods.SetWindowLong(wih.Handle, NativeMethods.GwlStyle, getStyle & ~NativeMethods.WsSysmenu);
            }
        }
        #endregion Public Methods     
    }
}
