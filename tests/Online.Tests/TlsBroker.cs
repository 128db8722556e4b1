using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ModbusDevice;
using MqttModbusDevice;

namespace Online.Tests
{
    /// <summary>
    /// A broker for the links that speak TLS (the dialog's MQTT links keep SSL on, the 350 meter link
    /// always): mosquitto on two free ports of 127.0.0.1, plain for the device stand-ins and TLS with
    /// the test certificate in Online.Tests/Tls/ for the program (the batch tests share this file).
    /// Mono trusts that certificate through a user store of the tests' own (XDG_CONFIG_HOME), set
    /// before the first TLS link.
    /// </summary>
    internal sealed class TlsBroker : IDisposable
    {
        private static readonly string Certificates = Path.GetFullPath(Path.Combine(
            AppDomain.CurrentDomain.BaseDirectory, "../../../../Online.Tests/Tls"));

        private readonly string _folder;
        private readonly Process _process;

        static TlsBroker()
        {
            string config = Path.Combine(Path.GetTempPath(), "online-tests-config-" + Guid.NewGuid().ToString("N"));
            // Mono's TLS looks up trusted roots by subject hash (openssl x509 -hash of cert.pem).
            string trust = Path.Combine(config, ".mono", "new-certs", "Trust");
            Directory.CreateDirectory(trust);
            File.Copy(Path.Combine(Certificates, "cert.pem"), Path.Combine(trust, "88d0bdcb.0"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
        }

        public TlsBroker()
        {
            _folder = Path.Combine(Path.GetTempPath(), "tls-broker-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_folder);
            foreach (var name in new[] { "cert.pem", "key.pem" })
            {
                File.Copy(Path.Combine(Certificates, name), Path.Combine(_folder, name));
            }
            PlainPort = FreePort();
            TlsPort = FreePort();
            string conf = Path.Combine(_folder, "mosquitto.conf");
            File.WriteAllText(conf, string.Format(
                "log_dest none\nper_listener_settings false\nallow_anonymous true\nlistener {0} 127.0.0.1\nlistener {1} 127.0.0.1\ncertfile {2}\nkeyfile {3}\n",
                PlainPort, TlsPort, Path.Combine(_folder, "cert.pem"), Path.Combine(_folder, "key.pem")));
            _process = Process.Start(new ProcessStartInfo("mosquitto", "-c \"" + conf + "\"") { UseShellExecute = false });
            for (int attempt = 0; !Listening(PlainPort) || !Listening(TlsPort); attempt++)
            {
                if (attempt > 100 || _process.HasExited)
                {
                    throw new InvalidOperationException("mosquitto did not start");
                }
                Thread.Sleep(50);
            }
        }

        public int PlainPort { get; private set; }

        public int TlsPort { get; private set; }

        /// <summary>A device stand-in on the plain port.</summary>
        public MqttDevice Device(ModbusSlave slave, string down, string up, bool modbusTcp, int routing)
        {
            slave.Log = TextWriter.Null;
            var device = new MqttDevice(slave, "127.0.0.1", PlainPort, down, up, modbusTcp, routing);
            device.Start();
            return device;
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static bool Listening(int port)
        {
            try
            {
                using (new TcpClient("127.0.0.1", port))
                {
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        public void Dispose()
        {
            _process.Kill();
            _process.WaitForExit();
            Directory.Delete(_folder, true);
        }
    }
}
