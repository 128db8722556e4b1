/*
 * These tests exercise the Modbus time broadcast and timing services and the DL/T 645 time, freeze
 * and address services. The Modbus ones run against a local ModbusDeviceServer reached over
 * RTU-over-TCP, and the DL/T 645 ones against a Dlt645MeterServer. WaitCompleted subscribes a
 * handler through the given lambda, starts the service and waits for its completion arguments,
 * which the tests then check for an error. Broadcasts get no reply, so WaitFor polls the server's
 * state until the frame has been taken. The constructor calls Sample.Prepare, which xUnit runs
 * again for each test since it creates a new instance per test.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using Dlt645Meter;
using GARDERA.DRALAVIA.EasyConfig;
using ModbusDevice;
using Xunit;

namespace Batch.Tests
{
    /// <summary>
    /// The services behind the time broadcast (Modbus and DL/T 645), freeze broadcast and
    /// communication address windows.
    /// </summary>
    public class BroadcastTests
    {
        public BroadcastTests()
        {
            Sample.Prepare();
        }

        /// <summary>
        /// The lambda must subscribe the handler before it starts the service, or a fast completion
        /// could be missed. The result is written on the event's thread and read only after done
        /// has been set. A missing completion fails the test after 30 seconds.
        /// </summary>
        private static AsyncCompletedEventArgs WaitCompleted(Action<EventHandler<AsyncCompletedEventArgs>> begin)
        {
            AsyncCompletedEventArgs result = null;
            var done = new ManualResetEventSlim();
            begin((s, a) => { result = a; done.Set(); });
            Assert.True(done.Wait(TimeSpan.FromSeconds(30)), "no completion");
            return result;
        }

        private static ModbusDeviceServer StartModbusDevice(byte slaveAddress)
        {
            var server = new ModbusDeviceServer(new ModbusSlave(slaveAddress) { Log = TextWriter.Null }, 0, 0);
            server.Start();
            return server;
        }

        /// <summary>
        /// The window's serial settings, with the line carried as RTU over TCP to the stand-in.
        /// </summary>
        private static CommunicationSettings ToStandIn(CommunicationSettings serial, int rtuPort)
        {
            // Mutates and returns the same object, keeping the serial settings the service built
            // and swapping only the transport for the local server's RTU port.
            serial.CommunicationType = CommType.TcpRtu;
            serial.EthernetConfig = new EthernetSettings { IpAddr = "127.0.0.1", Port = rtuPort };
            return serial;
        }

        [Fact]
        public void ModbusTimeIsBroadcastToTheLineAndSetOnOneDevice()
        {
            var service = new TimeBroadcastingService();
            using (ModbusDeviceServer device = StartModbusDevice(5))
            {
                var time = new DateTime(2024, 2, 29, 23, 58, 7, 123);
                var broadcast = new TimeBroadcastingParam
                {
                    CommSettings = ToStandIn(service.BuildCommunicationSettings("COM1", 9600, "8N1"), device.RtuPort),
                    TimeRegStartAddr = 100,
                    Time = time
                };
                var result = WaitCompleted(h => { service.BroadcastCompleted += h; service.BeginBroadcast(broadcast); });
                Assert.Null(result.Error);
                // A broadcast gets no reply: wait until the device has taken it.
                WaitFor(() => device.Slave.HoldingRegisters[100] != 0 ? "taken" : null);
                // Year-2000 and month, day and hour, minute and second, milliseconds.
                Assert.Equal(new ushort[] { 24 * 256 + 2, 29 * 256 + 23, 58 * 256 + 7, 123 }, Registers(device, 100));

                var timing = new TimeBroadcastingParam
                {
                    CommSettings = ToStandIn(service.BuildCommunicationSettings("COM1", 9600, "8N1", "5"), device.RtuPort),
                    TimeRegStartAddr = 200,
                    Time = time.AddDays(1)
                };
                result = WaitCompleted(h => { service.TimingCompleted += h; service.BeginTiming(timing); });
                Assert.Null(result.Error);
                // AddDays(1) from 29 February 2024 gives 1 March with the same time of day, so the
                // words become 3, 1, 23 and the rest are unchanged. Here the registers are read
                // right after completion, without polling.
                Assert.Equal(new ushort[] { 24 * 256 + 3, 1 * 256 + 23, 58 * 256 + 7, 123 }, Registers(device, 200));
            }
        }

        [Fact]
        public void ModbusTimingOfAnAbsentDeviceEndsWithAnError()
        {
            var service = new TimeBroadcastingService();
            using (ModbusDeviceServer device = StartModbusDevice(5))
            {
                var timing = new TimeBroadcastingParam
                {
                    CommSettings = ToStandIn(service.BuildCommunicationSettings("COM1", 9600, "8N1", "6"), device.RtuPort),
                    TimeRegStartAddr = 200,
                    Time = DateTime.Now
                };

                var result = WaitCompleted(h => { service.TimingCompleted += h; service.BeginTiming(timing); });

                Assert.NotNull(result.Error);
                // The expectation is that nothing was written to the device.
                Assert.Equal(0, device.Slave.HoldingRegisters[200]);
            }
        }

        /// <summary>
        /// Reads four consecutive holding registers. The ushort cast wraps past 65535.
        /// </summary>
        private static ushort[] Registers(ModbusDeviceServer device, ushort start)
        {
            var values = new ushort[4];
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = device.Slave.HoldingRegisters[(ushort)(start + i)];
            }
            return values;
        }

        [Fact]
        public void Dlt645TimeAndFreezeAreBroadcastOverTcp()
        {
            using (var meter = new Dlt645MeterServer(123456789012ul))
            {
                var timeService = new TimeBroadcasting645Service();
                var time = new DateTime(2024, 2, 29, 23, 58, 7);
                var timeParam = new TimeBroadcastingParam { CommSettings = timeService.BuildCommunicationSettings("127.0.0.1", meter.Port), Time = time };
                var result = WaitCompleted(h => { timeService.BroadcastCompleted += h; timeService.BeginBroadcast(timeParam); });
                Assert.Null(result.Error);
                // The cast to object satisfies WaitFor's class constraint. WaitFor keeps polling
                // only while the boxed value is null.
                Assert.Equal(time, WaitFor(() => (object)meter.LastBroadcastTime));

                var freezeService = new FreezeBroadcasting645Service();
                var freezeParam = new FreezeBroadcastingParam
                {
                    CommSettings = freezeService.BuildCommunicationSettings("127.0.0.1", meter.Port),
                    TimeMonth = 12, TimeDay = 31, TimeHour = 23, TimeMinute = 59
                };
                result = WaitCompleted(h => { freezeService.BroadcastCompleted += h; freezeService.BeginBroadcast(freezeParam); });
                Assert.Null(result.Error);
                // Each field's decimal digits become the hex digits of one byte, with minute
                // first. Minute 59 becomes 0x59, followed by 23, 31 and 12.
                Assert.Equal(new byte[] { 0x59, 0x23, 0x31, 0x12 }, WaitFor(() => meter.LastFreeze));
            }
        }

        [Fact]
        public void Dlt645AddressIsWrittenAndReadBack()
        {
            using (var meter = new Dlt645MeterServer(123456789012ul))
            {
                var writeService = new WriteCommAddress645Service();
                var writeParam = new DLT645CommAddressParam { CommSettings = writeService.BuildCommunicationSettings("127.0.0.1", meter.Port), CommAddress = 42ul };
                var result = WaitCompleted(h => { writeService.BroadcastCompleted += h; writeService.BeginBroadcast(writeParam); });
                Assert.Null(result.Error);
                Assert.Equal(42ul, meter.Address);

                var readService = new ReadCommAddress645Service();
                ulong? read = null;
                // The test expects CommAddressCompleted to have fired by the time
                // BroadcastCompleted is signalled, since read is checked right after.
                readService.CommAddressCompleted += (s, a) => read = a.CommAddress;
                var readParam = new DLT645CommAddressParam { CommSettings = readService.BuildCommunicationSettings("127.0.0.1", meter.Port) };
                result = WaitCompleted(h => { readService.BroadcastCompleted += h; readService.BeginBroadcast(readParam); });
                Assert.Null(result.Error);
                Assert.Equal(42ul, read);
            }
        }

        [Fact]
        public void Dlt645BroadcastToAnAbsentMeterEndsWithAnError()
        {
            var service = new TimeBroadcasting645Service();
            // No meter listens on this port, so the broadcast must complete with an error rather
            // than silently.
            var param = new TimeBroadcastingParam { CommSettings = service.BuildCommunicationSettings("127.0.0.1", Sample.AbsentPort()), Time = DateTime.Now };

            var result = WaitCompleted(h => { service.BroadcastCompleted += h; service.BeginBroadcast(param); });

            Assert.NotNull(result.Error);
        }

        /// <summary>Broadcast frames get no reply; waits until the meter has taken one.</summary>
        private static T WaitFor<T>(Func<T> value) where T : class
        {
            for (int i = 0; i < 100 && value() == null; i++)
            {
                Thread.Sleep(20);
            }
            return value();
        }
    }
}
