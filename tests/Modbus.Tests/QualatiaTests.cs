using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using GARDERA.ZENRIREX.Modbus;
using ModbusDevice;
using Xunit;

namespace Modbus.Tests
{
    /// <summary>
    /// QualatiaServer as QualatiaCommService drives it: listen, let the device stand-in connect in,
    /// then tunnel Modbus RTU and firmware.
    /// </summary>
    public class QualatiaTests
    {
        private static ushort FreePort()
        {
            // Binding to port 0 makes the OS pick a free loopback port; the listener is stopped at
            // once so the server under test can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = (ushort)((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Starts the server and connects the device (and first a device with another id, which is
        /// turned away).
        /// </summary>
        private static QualatiaServer StartWithDevice(ushort port, out QualatiaDevice.QualatiaDevice device)
        {
            // Read and write timeouts are both set to 2000.
            var server = new QualatiaServer(new QualatiaCommSettings { Port = port, ReadTimeout = 2000, WriteTimeout = 2000 });
            // This device has the id "OTHER" and dials in first, so Start has to turn it away and
            // keep waiting for "Q-0001".
            var other = new QualatiaDevice.QualatiaDevice(new ModbusSlave(1) { Log = TextWriter.Null }, "127.0.0.1", port, "OTHER");
            var wanted = new QualatiaDevice.QualatiaDevice(new ModbusSlave(1) { Log = TextWriter.Null }, "127.0.0.1", port, "Q-0001");
            // Start blocks until a device is in, so the connects must run on another thread;
            // ConnectWhenListening retries until the server listens.
            Task connecting = Task.Run(() =>
            {
                ConnectWhenListening(other);
                ConnectWhenListening(wanted);
            });

            // The first argument is the wait for the device; with 300 and no device,
            // StartTimesOutWhenNoDeviceConnects shows it throwing TimeoutException.
            server.Start(5000, "Q-0001");
            // Wait rethrows any connect failure wrapped in an AggregateException.
            connecting.Wait();
            // Only the turned-away device is disposed here; the wanted one goes to the caller,
            // which disposes it after server.Stop.
            other.Dispose();
            device = wanted;
            return server;
        }

        private static void ConnectWhenListening(QualatiaDevice.QualatiaDevice device)
        {
            // Attempts 0 to 50 sleep 100 ms after each failure, and attempt 51 rethrows: 52 tries
            // over about 5.1 s, close to Start's 5000 wait.
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    device.Connect();
                    return;
                }
                catch (Exception)
                {
                    if (attempt > 50)
                    {
                        throw;
                    }
                    Thread.Sleep(100);
                }
            }
        }

        [Fact]
        public void ReadsAndWritesRegistersOfTheDeviceThatConnectedIn()
        {
            QualatiaDevice.QualatiaDevice device;
            QualatiaServer server = StartWithDevice(FreePort(), out device);
            try
            {
                Assert.True(server.HasStarted);
                Assert.Equal("Q-0001", server.DeviceId);
                // The RTU master sends its frames through the server; unit 1 matches the
                // ModbusSlave(1) behind the device.
                IModbusMaster master = ModbusSerialMaster.CreateRtu(new QualatiaModbusRtuClient(server));
                master.Transport.Retries = 2;

                // Writes 9 and 8 to registers 300 and 301, then reads the same two back through
                // the tunnel.
                master.WriteMultipleRegisters(1, 300, new ushort[] { 9, 8 });

                Assert.Equal(new ushort[] { 9, 8 }, master.ReadHoldingRegisters(1, 300, 2, CancellationToken.None));
            }
            finally
            {
                server.Stop();
                device.Dispose();
            }
        }

        [Fact]
        public void UpgradesTheDeviceAndReportsProgress()
        {
            QualatiaDevice.QualatiaDevice device;
            QualatiaServer server = StartWithDevice(FreePort(), out device);
            string firmwarePath = Path.GetTempFileName();
            try
            {
                // The cast wraps, so the 1300 bytes run 0..255 over and over; the image is
                // reported in three progress steps (33, 66, 100).
                byte[] firmware = Enumerable.Range(0, 1300).Select(i => (byte)i).ToArray();
                File.WriteAllBytes(firmwarePath, firmware);
                var progress = new List<int>();
                server.UpgradeProgressChanged += (sender, args) => progress.Add(args.ProgressPercentage);

                // The upgrade gets a 120000 ms limit.
                server.UpgradeDevice(firmwarePath, 120 * 1000);

                Assert.Equal(new[] { 33, 66, 100 }, progress);
                // The device's Firmware collects every byte it was sent, so it must equal the file
                // exactly.
                Assert.Equal(firmware, device.Firmware.ToArray());
            }
            finally
            {
                File.Delete(firmwarePath);
                server.Stop();
                device.Dispose();
            }
        }

        [Fact]
        public void ReportsALinkErrorWhenTheDeviceDrops()
        {
            QualatiaDevice.QualatiaDevice device;
            QualatiaServer server = StartWithDevice(FreePort(), out device);
            // The event is raised off the test thread, so a ManualResetEvent carries it back.
            var linkError = new ManualResetEvent(false);
            server.LinkErrorOccurred += (sender, args) => linkError.Set();

            // Disposing the device closes its end of the link, which the server should see as a
            // link error.
            device.Dispose();

            // After the error the server must no longer report itself started.
            Assert.True(linkError.WaitOne(5000));
            Assert.False(server.HasStarted);
            server.Stop();
        }

        [Fact]
        public void StartTimesOutWhenNoDeviceConnects()
        {
            var server = new QualatiaServer(new QualatiaCommSettings { Port = FreePort() });

            // No device connects and the id is null; Start must throw TimeoutException after 300
            // and leave HasStarted false.
            Assert.Throws<TimeoutException>(() => server.Start(300, null));
            Assert.False(server.HasStarted);
        }
    }
}
