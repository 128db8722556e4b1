using System;
using System.IO;
using System.Reflection;

namespace GARDERA.ZENRIREX.Framework
{
    /// <summary>
    /// Writes the program's log: one line per message to a log file beside the program, named after
    /// the program, and to the debug output.
    /// </summary>
    public static class LoggingService
    {
        private static readonly object SyncRoot = new object();

        private static readonly string LogFileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
            (Assembly.GetEntryAssembly() != null ? Assembly.GetEntryAssembly().GetName().Name : "application") + ".log");

        public static void Debug(object message)
        {
            Write("DEBUG", message);
        }

        public static void Info(object message)
        {
            Write("INFO", message);
        }

        public static void Warn(object message)
        {
            Write("WARN", message);
        }

        public static void Error(object message)
        {
            Write("ERROR", message);
        }

        private static void Write(string level, object message)
        {
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}", DateTime.Now, level, message);
            System.Diagnostics.Debug.WriteLine(line);
            lock (SyncRoot)
            {
                try
                {
                    File.AppendAllText(LogFileName, line + Environment.NewLine);
                }
                catch (IOException)
                {
                    // A log file that cannot be written (locked, read-only folder) must not stop the program.
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }
    }
}
