// Stand-in for a device that connects in to QualatiaServer (the real device can't be had): console
// program that connects a QualatiaDevice and prints what it answers.
// Usage: QualatiaDevice --id DEVICEID [--host 127.0.0.1] [--port 6000] [--slave 1]
using System;
using ModbusDevice;

namespace QualatiaDevice
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string host = "127.0.0.1", id = null;
            int port = 6000;
            byte slaveAddress = 1;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--host": host = args[i + 1]; break;
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--id": id = args[i + 1]; break;
                    case "--slave": slaveAddress = byte.Parse(args[i + 1]); break;
                }
            }
            if (id == null)
            {
                Console.Error.WriteLine("Usage: QualatiaDevice --id DEVICEID [--host 127.0.0.1] [--port 6000] [--slave 1]");
                return 1;
            }

            using (var device = new QualatiaDevice(new ModbusSlave(slaveAddress), host, port, id))
            {
                device.Connect();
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
