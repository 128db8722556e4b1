/*
 * Starts OnlineUpdate.exe from the folder that holds the running program's main module, passes the
 * caller's argument string through unchanged, and reports whether the launch succeeded.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace AlbeRia
{
    class OnlineUpdate
    {
        /// <summary>
        /// Any exception, such as a missing executable or an unreadable main module, is caught and
        /// returned as false; true means Process.Start started a new process.
        /// </summary>
        public static bool StartOnlineUpdateProcess(string args)
        {
            try
            {
                Process currentProcess = Process.GetCurrentProcess();
                ProcessModule module = currentProcess.MainModule;
                string moduleDir = Path.GetDirectoryName(module.FileName);
                string fileName = moduleDir + @"\OnlineUpdate.exe";

                Process process = new Process();
                ProcessStartInfo processStartInfo = new ProcessStartInfo(fileName, args);
                processStartInfo.UseShellExecute = false;
                process.StartInfo = processStartInfo;
                processStartInfo.WindowStyle = ProcessWindowStyle.Normal;

                return process.Start();
            }
            catch (Exception)
            {
                return false;
            }        
        }
    }
}
