/*
 * Launches companion executables from the application's base directory and passes each an edit
 * string. Instance<T> looks up one of three registered tool services. A service's
 * StartExternalTool calls StartTools, which sends the string as null-terminated UTF-16 bytes with
 * a per-tool message id to a running copy's main window, or otherwise starts the tool with the
 * quoted string and this process's main window handle as arguments. EditFinished turns bytes it is
 * given into an OperateSucceed or OperateFailed event. ClearEventsHandler detaches every
 * subscriber from both events.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Diagnostics;
using System.Windows.Interop;
using System.IO;
using System.ComponentModel;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public static class ExternalProcessService
    {
        /// <summary>
        /// Throws KeyNotFoundException for any T other than the three registered service types.
        /// </summary>
        public static T Instance<T>() where T : class
        {
            return InstanceBuilders[typeof(T)]() as T;
        }

        private static readonly Dictionary<Type, Func<object>> InstanceBuilders = new Dictionary<Type, Func<object>>
        {
             {typeof(LogicExternalProcessService), Singleton<LogicExternalProcessService>.Instance},
            {typeof(CharacterExternalProcessService), Singleton<CharacterExternalProcessService>.Instance},
            {typeof(DLT645ExternalProcessService), Singleton<DLT645ExternalProcessService>.Instance}
        };
    }

    public class ExternalProcessServiceBase
    {
        /// <summary>
        /// Both events are raised with a null sender, and the text or data is carried in UserState.
        /// </summary>
        public event EventHandler<AsyncCompletedEventArgs> OperateSucceed;

        public event EventHandler<AsyncCompletedEventArgs> OperateFailed;

        public virtual void StartExternalTool(string opts)
        {

        }

        public virtual void EditFinished(byte[] lpData)
        {

        }

        public virtual bool IsRunning()
        {
            return false;
        }


        /// <summary>
        /// Field-like events can be passed by ref as their delegate field inside the declaring
        /// class. This is what lets ClearHandler empty them.
        /// </summary>
        public void ClearEventsHandler()
        {
            ClearHandler(ref OperateSucceed);
            ClearHandler(ref OperateFailed);
        }

        protected void OnSuccess(AsyncCompletedEventArgs e)
        {
            if (OperateSucceed != null)
            {
                OperateSucceed(null, e);
            }
        }

        protected void OnFailed(AsyncCompletedEventArgs e)
        {
            if (OperateFailed != null)
            {
                OperateFailed(null, e);
            }
        }



        /// <summary>
        /// When a matching process is found but has no main window handle, nothing is sent and no
        /// new copy is started. msgId is passed unchanged to SendCopyData.
        /// </summary>
        protected void StartTools(string processPath, string opts, int msgId)
        {
            Process targetPro = FindProcessByFilePath(processPath);
            if (targetPro != null)
            {
                IntPtr target = targetPro.MainWindowHandle;
                if (target != IntPtr.Zero)
                {
                    byte[] buffer = SerializeStringParamters(opts);
                    if (buffer.Length > 0)
                        IPCService.SendCopyData(target,
                            msgId,
                            buffer);
                }
            }
            else
            {
                // Example: opts abc with a handle of 1234 builds the argument line "abc" 1234.
                string theWindow = Process.GetCurrentProcess().MainWindowHandle.ToString();
                StringBuilder builder = new StringBuilder();
                builder.AppendFormat("\"{0}\" {1}",
                    opts,//arg0: editable data
                    theWindow);//arg1: the parent window handle
                StartProcess(processPath, builder.ToString(), ProcessWindowStyle.Normal);
            }
        }

        /// <summary>
        /// Candidates are narrowed by file name without extension, then the full MainModule path
        /// must match exactly, so a copy of the same exe elsewhere is ignored. Processes whose
        /// module cannot be read throw Win32Exception or InvalidOperationException and are skipped.
        /// </summary>
        protected Process FindProcessByFilePath(string filePath)
        {
            Process[] processes = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(filePath));
            foreach (var p in processes)
            {
                try
                {
                    if (p.MainModule.FileName == filePath)
                    {
                        return p;
                    }
                }
                catch (Win32Exception)
                {
                }
                catch (InvalidOperationException)
                {
                }
            }
            return null;
        }

        /// <summary>
        /// With UseShellExecute false, filePath is run directly as an executable. A false return
        /// from Start or any exception becomes OperateFailed carrying a message, and nothing is
        /// raised on success.
        /// </summary>
        protected void StartProcess(string filePath, string args, ProcessWindowStyle style)
        {
            try
            {
                ProcessStartInfo newProcess = new ProcessStartInfo(filePath, args);

                newProcess.UseShellExecute = false;
                newProcess.WindowStyle = style;
                Process toolsProcess = new Process();
                toolsProcess.StartInfo = newProcess;

                if (!toolsProcess.Start())
                {
                    if (OperateFailed != null)
                    {
                        OperateFailed(null, new AsyncCompletedEventArgs(null, false, "Start Process Failed!"));
                    }
                }
            }
            catch (Exception argEx)
            {
                if (OperateFailed != null)
                {
                    OperateFailed(null, new AsyncCompletedEventArgs(null, false, argEx.Message));
                }
            }
        }

        /// <summary>
        /// Appends one '\0' and encodes as UTF-16 little-endian, two bytes per character. For
        /// example, "ab" becomes six bytes: 61 00 62 00 00 00.
        /// </summary>
        protected byte[] SerializeStringParamters(string str)
        {
            char[] cstr = str.ToCharArray();
            int size = cstr.Length;
            char[] outputChars = new char[size + 1];
            for (int i = 0; i < size; i++)
            {
                outputChars[i] = cstr[i];
            }
            outputChars[size] = '\0';

            return Encoding.Unicode.GetBytes(outputChars);
        }

        /// <summary>
        /// Decodes UTF-16 and splits on '|'. Any trailing '\0' in the bytes stays in the last
        /// piece. Empty input returns null rather than an empty array.
        /// </summary>
        protected string[] DeSerialStartParamters(byte[] inputBytes)
        {
            if (inputBytes.Length > 0)
            {
                string str = Encoding.Unicode.GetString(inputBytes);
                return str.Split(new char[] { '|' });
            }
            return null;
        }

        /// <summary>
        /// Removes each delegate in the invocation list in turn, leaving param null.
        /// </summary>
        protected void ClearHandler(ref EventHandler<AsyncCompletedEventArgs> param)
        {
            if (param != null)
            {
                var eventArray = param.GetInvocationList();
                foreach (Delegate d in eventArray)
                {
                    param = (EventHandler<AsyncCompletedEventArgs>)Delegate.Remove(param, (EventHandler<AsyncCompletedEventArgs>)d);
                }
            }
        }
    }

    public class LogicExternalProcessService : ExternalProcessServiceBase
    {
        public override void StartExternalTool(string opts)
        {
            // Only a UI culture whose Name is exactly "en" shows the not-available prompt and
            // returns; "en-US" has a different Name and goes on to launch.
            if (System.Threading.Thread.CurrentThread.CurrentUICulture.Name.Equals("en"))
            {
                PromptService.ShowMessageBox(Properties.Resources.Prompt_Info,
                                            Properties.Resources.Prompt_Logic_Not_Available,
                                            MessageBoxButton.OK,
                                            MessageImage.Information);
                return;
            }

            // BaseDirectory is joined by plain concatenation. 4000 is the message id this tool's
            // data is sent with.
            string processPath = AppDomain.CurrentDomain.BaseDirectory + "PMCLogic.exe";
            StartTools(processPath, opts, 4000);
        }

        public override void EditFinished(byte[] lpData)
        {
            string[] parameters = DeSerialStartParamters(lpData);
            // At least two '|'-separated fields count as success, and the whole array becomes
            // UserState. Fewer fields, or null from empty input, raise OperateFailed.
            if (parameters != null && parameters.Length >= 2)
            {
                OnSuccess(new AsyncCompletedEventArgs(null, false, parameters));
            }
            else
            {
                OnFailed(new AsyncCompletedEventArgs(null, false, "Start Process Failed!"));
            }
        }

        public override bool IsRunning()
        {
            string processPath = AppDomain.CurrentDomain.BaseDirectory + "PMCLogic.exe";

            return FindProcessByFilePath(processPath) != null;
        }
    }

    public class CharacterExternalProcessService : ExternalProcessServiceBase
    {
        public override void StartExternalTool(string opts)
        {
            if (System.Threading.Thread.CurrentThread.CurrentUICulture.Name.Equals("en"))
            {
                PromptService.ShowMessageBox(Properties.Resources.Prompt_Info,
                                            Properties.Resources.Prompt_Character_NotAvaliable,
                                            MessageBoxButton.OK,
                                            MessageImage.Information);
                return;
            }

            string processPath = AppDomain.CurrentDomain.BaseDirectory + "PMCFont.exe";

            StartTools(processPath, opts, 1000);
        }

        public override void EditFinished(byte[] lpData)
        {
            // The whole payload is decoded as one string, with no splitting or length check.
            string charstr = Encoding.Unicode.GetString(lpData);
            OnSuccess(new AsyncCompletedEventArgs(null, false, charstr));
        }


        public override bool IsRunning()
        {
            string processPath = AppDomain.CurrentDomain.BaseDirectory + "PMCFont.exe";

            return FindProcessByFilePath(processPath) != null;
        }
    }

    /// <summary>
    /// No culture check and no EditFinished override, so returned data reaches the base no-op.
    /// </summary>
    public class DLT645ExternalProcessService : ExternalProcessServiceBase
    {
        public override void StartExternalTool(string opts)
        {
            string processPath = AppDomain.CurrentDomain.BaseDirectory + "DLT645Tool.exe";

            StartTools(processPath, opts, 5000);
        }

        public override bool IsRunning()
        {
            string processPath = AppDomain.CurrentDomain.BaseDirectory + "DLT645Tool.exe";

            return FindProcessByFilePath(processPath) != null;
        }
    }
}
