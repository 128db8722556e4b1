// Stand-in for a device taking remote firmware upgrades through an MQTT broker (the real device
// can't be had): console program that starts an UpgradeDevice and prints what it receives.
// Usage: MqttUpgradeDevice --sn SERIAL [--prefix garderaMeter/PMC350] [--broker 127.0.0.1]
//        [--port 1883] [--version 10203] [--packet 256]
using System;

namespace MqttUpgradeDevice
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string broker = "127.0.0.1", prefix = "garderaMeter/PMC350", sn = null;
            int port = 1883, version = 10203;
            uint packetSize = 256;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--broker": broker = args[++i]; break;
                    case "--port": port = int.Parse(args[++i]); break;
                    case "--prefix": prefix = args[++i]; break;
                    case "--sn": sn = args[++i]; break;
                    case "--version": version = int.Parse(args[++i]); break;
                    case "--packet": packetSize = uint.Parse(args[++i]); break;
                }
            }
            if (sn == null)
            {
                Console.Error.WriteLine("Usage: MqttUpgradeDevice --sn SERIAL [--prefix garderaMeter/PMC350] [--broker 127.0.0.1] [--port 1883] [--version 10203] [--packet 256]");
                return 1;
            }

            using (var device = new UpgradeDevice(broker, port, prefix, sn, version, packetSize))
            {
                device.Start();
                Console.WriteLine("Press Enter to stop.");
                if (Console.ReadLine() == null)
                {
                    System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
                }
            }
            return 0;
        }
    }
}
