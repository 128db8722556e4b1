// Stand-in for OnlineUpdate.exe, the online updater of another maker that the program starts beside
// itself (UpgradeCommand: AlbeRia.OnlineUpdate.StartOnlineUpdateProcess("USER_UPDATE")); the real updater
// can't be had. It records the arguments it was started with in OnlineUpdate.log beside itself.
// Usage: OnlineUpdate USER_UPDATE
using System;
using System.IO;

namespace OnlineUpdate
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OnlineUpdate.log");
            File.AppendAllText(log, string.Join(" ", args) + Environment.NewLine);
            return 0;
        }
    }
}
