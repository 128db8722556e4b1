// Stand-in for a metering device (the real device can't be had): console program that starts a
// ModbusDeviceServer on 127.0.0.1 and prints every frame it receives and answers.
// Usage: ModbusDevice [--slave 1] [--tcp-port 1502] [--rtu-port 1503] [--header 1230S-L]
using System;
using System.Text;

namespace ModbusDevice
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            byte slaveAddress = 1;
            int tcpPort = 1502, rtuPort = 1503;
            string header = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--slave": slaveAddress = byte.Parse(args[i + 1]); break;
                    case "--tcp-port": tcpPort = int.Parse(args[i + 1]); break;
                    case "--rtu-port": rtuPort = int.Parse(args[i + 1]); break;
                    case "--header": header = args[i + 1]; break;
                    default:
                        Console.Error.WriteLine("Usage: ModbusDevice [--slave 1] [--tcp-port 1502] [--rtu-port 1503] [--header TEXT]");
                        return 1;
                }
            }

            var slave = SamplePackageModel.Apply(new ModbusSlave(slaveAddress));
            // The measurements and records the sample support package reads.
            var meter = new SampleMeter(slave);
            meter.StoreEvents(25);
            meter.StoreFrozenRecords(10);
            meter.StoreIntervalRecords(20);
            meter.StoreBills(6);
            meter.StoreFaultRecordings(3);
            using (var server = new ModbusDeviceServer(slave, tcpPort, rtuPort))
            {
                if (header != null)
                {
                    server.FixedHeader = Encoding.ASCII.GetBytes(header);
                }
                server.Start();
                Console.WriteLine("Press Enter to stop.");
                if (Console.ReadLine() == null)
                {
                    // No console input (started in the background): run until killed.
                    System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
                }
            }
            return 0;
        }
    }
}
