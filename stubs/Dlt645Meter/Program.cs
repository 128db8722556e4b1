// Stand-in for a DL/T 645-2007 energy meter (the real meter can't be had): console program that starts a
// Dlt645MeterServer on 127.0.0.1 and prints every frame it receives and answers.
// Usage: Dlt645Meter [--address 000000000001] [--port 20003] [--set DI=hex ...]
// Each --set puts a data item in the table, e.g. --set 0400040B=... (hex bytes, lowest byte first).
using System;
using System.Linq;

namespace Dlt645Meter
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            ulong address = 1;
            int port = 20003;
            var items = new System.Collections.Generic.Dictionary<uint, byte[]>();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--address": address = ulong.Parse(args[i + 1]); break;
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--set":
                        var parts = args[i + 1].Split('=');
                        items[Convert.ToUInt32(parts[0], 16)] = Enumerable.Range(0, parts[1].Length / 2)
                            .Select(k => Convert.ToByte(parts[1].Substring(2 * k, 2), 16)).ToArray();
                        break;
                    default:
                        Console.Error.WriteLine("Usage: Dlt645Meter [--address 000000000001] [--port 20003] [--set DI=hex ...]");
                        return 1;
                }
            }
            using (var server = new Dlt645MeterServer(address, port))
            {
                foreach (var item in items)
                {
                    server.DataTable[item.Key] = item.Value;
                }
                server.FrameLogged += Console.WriteLine;
                Console.WriteLine("DL/T 645 meter {0:D12} on 127.0.0.1:{1}; press Enter to stop.", address, server.Port);
                Console.ReadLine();
            }
            return 0;
        }
    }
}
