/*
 * Wraps the Win32 calls used to pass byte arrays between windows with WM_COPYDATA. SendCopyData
 * copies the payload and its descriptor into unmanaged memory, sends the message synchronously and
 * then frees both buffers. ReceiveCopyData is called from the receiving window's message handler
 * with the message's lParam and copies the payload back into a managed array.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Interop;

    public class IPCService
    {
        #region 远程通信
        [DllImport("User32.dll")]
        static extern int SendMessage(IntPtr hWnd, // handle to destination window
            int Msg, // message
            IntPtr wParam, // first message parameter
            IntPtr lParam // second message parameter
            );

        [DllImport("User32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("User32.dll")]
        public static extern bool BringWindowToTop(IntPtr hWnd);

        [DllImport("User32.dll")]
        public static extern bool ShowWindowAsync(System.IntPtr hWnd, int cmdShow);

        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="hWnd">窗体句柄</param>
        /// <param name="dwData">自定义ID</param>
        /// <param name="lpData">待发送数据</param>
        /// <returns></returns>
        public static int SendCopyData(IntPtr hWnd, //要发送消息的窗口句柄
            int dwData, //整型值，用户自己定义的数据
            byte[] lpData) //要发送的数据
        {
            COPYDATASTRUCT cds;
            cds.dwData = (IntPtr)dwData;
            cds.cbData = lpData.Length;
            //处理成消息包,否则发送出去只有消息头
            cds.lpData = Marshal.AllocHGlobal(lpData.Length);
            Marshal.Copy(lpData, 0, cds.lpData, lpData.Length);

            // The descriptor needs unmanaged memory of its own because it is passed to the
            // receiver as a raw lParam pointer.
            IntPtr cdsPtr = Marshal.AllocHGlobal(Marshal.SizeOf(cds));
            Marshal.StructureToPtr(cds, cdsPtr, true);
            int rtn = 0;
            try
            {
                // 确保接收方是前台窗口，否则会接收不到消息
                rtn = IPCService.SendMessage(hWnd, 0x4A /*WM_COPYDATA*/, IPCService.GetForegroundWindow(), cdsPtr);
            }
            finally
            {
                // SendMessage returns only after the receiver has handled the message, so freeing
                // the buffers here cannot pull them from under a handler that is still reading
                // them.
                Marshal.FreeHGlobal(cds.lpData);
                Marshal.DestroyStructure(cdsPtr, typeof(COPYDATASTRUCT));
                Marshal.FreeHGlobal(cdsPtr);
            }
            // The value the receiving window's handler returned for WM_COPYDATA.
            return rtn;
        }

        /// <summary>
        /// 接收数据
        /// </summary>
        /// <param name="lParam">WM_COPYDATA消息的第二个参数</param>
        public static void ReceiveCopyData(IntPtr lParam, out int dwData, out byte[] lpData)
        {
            // lParam must point to a COPYDATASTRUCT and is valid only while the message is being
            // handled, so the payload is copied out at once.
            COPYDATASTRUCT cds = (COPYDATASTRUCT)Marshal.PtrToStructure(
                lParam, typeof(COPYDATASTRUCT));
            dwData = (int)cds.dwData;
            //这里cds.lpData即附加的数据
            lpData = new byte[cds.cbData];
            Marshal.Copy(cds.lpData, lpData, 0, cds.cbData);
        }

        #endregion
    }
}
