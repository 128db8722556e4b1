/*
 * Event data for one download log entry, made of a type label and a message; the one-argument
 * constructor labels the entry INFO.
 */
using System;

namespace GARDERA.DRALAVIA.BatchMultyDownload
{
   public class DownloadLogEventArgs : EventArgs
    {
        public string  LogType { get; private set; }
        public string Message { get; private set; }
        public DownloadLogEventArgs(string type, string msg)
        {
            LogType = type;
            Message = msg;
        }
        public DownloadLogEventArgs(string msg)
        {
            LogType = "INFO";
            Message = msg;
        }
    }
}
