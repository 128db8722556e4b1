// Stand-in for the external DL/T 645 tool DLT645Tool.exe that the program starts beside itself (the
// real tool can't be had): it takes the program's arguments, the data file and the parent window
// handle, and records them with the data file's existence in DLT645Tool.log beside itself.
// Usage: DLT645Tool "<data file>" <parent window handle>
using System;
using System.IO;

namespace DLT645Tool
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DLT645Tool.log");
            if (args.Length < 1)
            {
                File.AppendAllText(log, "no data file" + Environment.NewLine);
                return 1;
            }
            string handle = args.Length > 1 ? args[1] : string.Empty;
            File.AppendAllText(log, string.Format("{0}|{1}|{2}{3}", args[0], handle, File.Exists(args[0]) ? "present" : "absent", Environment.NewLine));
            return 0;
        }
    }
}
