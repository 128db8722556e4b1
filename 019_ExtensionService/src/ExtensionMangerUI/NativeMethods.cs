/*
 * Declares the user32 functions and constants that WindowHelper uses to read and write a window's
 * style bits, force a frame redraw and send the window-icon message.
 */
using System;
using System.Runtime.InteropServices;

namespace ExtensionMangerUI
{
    /// <summary>
    /// Win32 API declaration wrapper
    /// </summary>
    internal class NativeMethods
    {
        // Constants
        internal const Int32 GwlStyle = -16;
        /// <summary>
        /// Together with GwlStyle, selects the extended or standard style slot read and written by
        /// GetWindowLong and SetWindowLong.
        /// </summary>
        internal const Int32 GwlExstyle = -20;
        /// <summary>
        /// SetWindowPos flags; WindowHelper combines all four so the window keeps its position,
        /// size and z-order and only its frame is recalculated.
        /// </summary>
        internal const Int32 SwpNosize = 0x0001;
        internal const Int32 SwpNomove = 0x0002;
        internal const Int32 SwpNozorder = 0x0004;
        internal const Int32 SwpFramechanged = 0x0020;
        /// <summary>
        /// The window-icon message, sent by WindowHelper with a zero wParam.
        /// </summary>
        internal const UInt32 WmSeticon = 0x0080;
        /// <summary>
        /// Style bit that WindowHelper sets or clears to show or hide the close button.
        /// </summary>
        internal const Int32 WsSysmenu = 0x80000;
        /// <summary>
        /// Extended style bit that WindowHelper sets to hide the icon and clears to show it, on
        /// Windows major version 6 and later.
        /// </summary>
        internal const Int32 WsExDlgmodalframe = 0x0001;
        internal const Int32 GclpHIcon = -14;

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]       
        internal static extern Int32 SetWindowLong(IntPtr hwnd, Int32 index, Int32 value);

        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        internal static extern Int32 GetWindowLong(IntPtr hwnd, Int32 index);

        [DllImport("user32.dll", EntryPoint = "SetWindowPos")]        
        internal static extern Boolean SetWindowPos(IntPtr hwnd,  IntPtr hwndInsertAfter, Int32 x,  Int32 y, Int32 width,  Int32 height, UInt32 flags);
                    
        /// <summary>
        /// Need a version returning IntPtr for SendMessage.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessage")]        
        internal static extern IntPtr SendMessage(IntPtr hwnd, UInt32 msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// WindowHelper takes this default handling of the icon message and sends its result back
        /// as the icon to restore it.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "DefWindowProc")]        
        internal static extern IntPtr DefWindowProc(IntPtr hwnd, UInt32 msg, IntPtr wParam, IntPtr lParam);       

        [DllImport("user32.dll", EntryPoint = "SetClassLongPtr")]        
        internal static extern UIntPtr SetClassLongPtr(IntPtr hwnd, Int32 index, IntPtr value);
    }
}
