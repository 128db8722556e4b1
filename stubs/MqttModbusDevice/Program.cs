// Stand-in for a meter or gateway behind an MQTT broker (the real device can't be had): console
// program that starts an MqttDevice and prints every frame it answers.
// Usage: MqttModbusDevice --down TOPIC --up TOPIC [--broker 127.0.0.1] [--port 1883] [--slave 1]
//        [--tcp] [--routing 4]
using System;
using ModbusDevice;

namespace MqttModbusDevice
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string broker = "127.0.0.1", down = null, up = null;
            int port = 1883, routing = 0;
            byte slaveAddress = 1;
            bool tcp = false;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--broker": broker = args[++i]; break;
                    case "--port": port = int.Parse(args[++i]); break;
                    case "--down": down = args[++i]; break;
                    case "--up": up = args[++i]; break;
                    case "--slave": slaveAddress = byte.Parse(args[++i]); break;
                    case "--routing": routing = int.Parse(args[++i]); break;
                    case "--tcp": tcp = true; break;
                }
            }
            if (down == null || up == null)
            {
                Console.Error.WriteLine("Usage: MqttModbusDevice --down TOPIC --up TOPIC [--broker 127.0.0.1] [--port 1883] [--slave 1] [--tcp] [--routing 4]");
                return 1;
            }

            using (var device = new MqttDevice(new ModbusSlave(slaveAddress), broker, port, down, up, tcp, routing))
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
