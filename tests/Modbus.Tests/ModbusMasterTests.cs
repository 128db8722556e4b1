/*
 * Runs Modbus masters over loopback TCP sockets against a ModbusDeviceServer, and inspects its
 * slave's registers and coils directly. Masters use Modbus TCP framing on TcpPort and RTU framing
 * with CRC on RtuPort. Each master gets two retries and 300 ms timeouts, so failure cases end
 * quickly. The tests cover registers, extended registers, coils and file records, exception and
 * timeout retry counts, broadcast writes, the CRC helper, and the fixed-header master.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using GARDERA.ZENRIREX.Modbus;
using ModbusDevice;
using Xunit;
using FixedHeader = GARDERA.ZENRIREX.FixedHeaderModbus;

namespace Modbus.Tests
{
    /// <summary>
    /// The Modbus master against the device stand-in on 127.0.0.1, as ModbusService and
    /// FixedHeaderModbusService drive it.
    /// </summary>
    public class ModbusMasterTests : IDisposable
    {
        private readonly ModbusDeviceServer _device;

        /// <summary>
        /// Each test gets a fresh device whose slave answers at address 1; the tests reach it only
        /// through the ports it reports.
        /// </summary>
        public ModbusMasterTests()
        {
            _device = new ModbusDeviceServer(new ModbusSlave(1) { Log = TextWriter.Null }, 0, 0);
            _device.Start();
        }

        public void Dispose()
        {
            _device.Dispose();
        }

        private IModbusMaster CreateTcpMaster()
        {
            IModbusMaster master = ModbusTcpMaster.CreateTcp(new TcpClient("127.0.0.1", _device.TcpPort));
            Configure(master.Transport);
            return master;
        }

        private IModbusMaster CreateRtuMaster()
        {
            // The RTU master is handed a TCP socket, so RTU frames travel over the connection to
            // RtuPort.
            IModbusMaster master = ModbusSerialMaster.CreateRtu(new TcpClient("127.0.0.1", _device.RtuPort));
            Configure(master.Transport);
            return master;
        }

        private static void Configure(ModbusTransport transport)
        {
            // With two retries, a request that never gets an answer is sent three times in all,
            // which the timeout test counts.
            transport.Retries = 2;
            transport.ReadTimeout = 300;
            transport.WriteTimeout = 300;
        }

        [Fact]
        public void WritesAndReadsRegistersOverModbusTcp()
        {
            using (IModbusMaster master = CreateTcpMaster())
            {
                master.WriteMultipleRegisters(1, 100, new ushort[] { 0x1234, 0xABCD, 7 });

                Assert.Equal(new ushort[] { 0x1234, 0xABCD, 7 }, master.ReadHoldingRegisters(1, 100, 3, CancellationToken.None));
                Assert.Equal(new ushort[] { 0x1234, 0xABCD, 7 }, new[] { _device.Slave.HoldingRegisters[100], _device.Slave.HoldingRegisters[101], _device.Slave.HoldingRegisters[102] });
            }
        }

        [Fact]
        public void WritesAndReadsRegistersOverRtuAndLogsTheFrames()
        {
            var packets = new List<string>();
            var directions = new List<int>();
            using (IModbusMaster master = CreateRtuMaster())
            {
                master.Transport.PacketsTransferred += (sender, arg) =>
                {
                    packets.Add(arg.PacketMessage);
                    directions.Add(arg.TransDirection);
                };

                master.WriteMultipleRegisters(1, 0, new ushort[] { 1 });
                Assert.Equal(new ushort[] { 1 }, master.ReadHoldingRegisters(1, 0, 1, CancellationToken.None));
            }

            // Each request is logged with direction 0 and its reply with 1. The write pair comes
            // first and the read pair second, so the read request is packets[2].
            Assert.Equal(new[] { 0, 1, 0, 1 }, directions);
            // Slave 1, function 3, start 0, count 1, then the CRC 84 0A low byte first, the same
            // bytes the CRC test checks.
            Assert.Equal("TX: 01 03 00 00 00 01 84 0A", packets[2]);
            // Slave 1, function 3, two data bytes holding the 1 written above, then the CRC.
            Assert.Equal("RX: 01 03 02 00 01 79 84", packets[3]);
        }

        [Fact]
        public void WritesExtendRegistersAndCoil()
        {
            using (IModbusMaster master = CreateRtuMaster())
            {
                // 65510 plus two words stays below the 16-bit address limit.
                master.WriteExtendRegisters(1, 65510, new ushort[] { 0x3132, 0x3334 });
                master.WriteSingleCoil(1, 5, true);

                Assert.Equal(new ushort[] { 0x3132, 0x3334 }, master.ReadExtendRegisters(1, 65510, 2, CancellationToken.None));
                Assert.True(_device.Slave.Coils[5]);
            }
        }

        /// <summary>
        /// ModbusService skips the sub-response length and reference type, then reads big-endian
        /// words; records of two words each.
        /// </summary>
        [Fact]
        public void WritesAndReadsFileRecords()
        {
            using (IModbusMaster master = CreateTcpMaster())
            {
                master.WriteFileRegisters(1, 1, 10, new ushort[] { 0x0102, 0x0304, 0x0506, 0x0708 }, 4);

                byte[] data = master.ReadFileRegisters(1, 1, 10, 2, 4);

                // 9 counts the reference-type byte plus the eight data bytes, and 6 is the
                // reference type; the four written words follow as high-low byte pairs.
                Assert.Equal(new byte[] { 9, 6, 1, 2, 3, 4, 5, 6, 7, 8 }, data);
            }
        }

        [Fact]
        public void ExceptionResponseRaisesSlaveExceptionWithoutRetry()
        {
            int sent = 0;
            using (IModbusMaster master = CreateRtuMaster())
            {
                // Counts only outgoing frames, so any retry would show in the total.
                master.Transport.PacketsTransferred += (sender, arg) => sent += arg.TransDirection == 0 ? 1 : 0;

                var error = Assert.Throws<SlaveException>(() => master.ReadHoldingRegisters(1, 5000, 2, CancellationToken.None));

                Assert.Equal(1, error.SlaveAddress);
                // 0x83 is function 3 with the high bit set, the Modbus exception form; code 2 is
                // an illegal data address.
                Assert.Equal(0x83, error.FunctionCode);
                Assert.Equal(2, error.SlaveExceptionCode);
                Assert.Throws<SlaveException>(() => master.ReadFileRegisters(1, 9, 0, 1, 2));
            }
            // One send for each of the two failing calls, because an exception reply counts as an
            // answer and is not retried.
            Assert.Equal(2, sent);
        }

        [Fact]
        public void TimesOutAfterRetriesWhenNothingAnswers()
        {
            int sent = 0;
            using (IModbusMaster master = CreateTcpMaster())
            {
                master.Transport.PacketsTransferred += (sender, arg) => sent += arg.TransDirection == 0 ? 1 : 0;

                // The device's slave answers at address 1, so a request to 7 gets no reply.
                Assert.Throws<TimeoutException>(() => master.ReadHoldingRegisters(7, 0, 1, CancellationToken.None));
            }
            // The first send plus the two configured retries.
            Assert.Equal(3, sent);
        }

        [Fact]
        public void BroadcastWritesWithoutWaitingForAnAnswer()
        {
            using (IModbusMaster master = CreateRtuMaster())
            {
                // A broadcast gets no reply, so the read on slave 1 that follows is what confirms
                // the write.
                master.BroadcastWriteMultipleRegisters(200, new ushort[] { 2026, 12 });

                Assert.Equal(new ushort[] { 2026, 12 }, master.ReadHoldingRegisters(1, 200, 2, CancellationToken.None));
            }
        }

        [Fact]
        public void CalculatesModbusCrcLowByteFirst()
        {
            Assert.Equal(new byte[] { 0x84, 0x0A }, ModbusUtility.CalculateCrc(new byte[] { 0x01, 0x03, 0x00, 0x00, 0x00, 0x01 }));
        }

        /// <summary>
        /// FixedHeaderModbusService: header from the model name, slave 255, slave faults as the
        /// fixed-header library's SlaveException.
        /// </summary>
        [Fact]
        public void FixedHeaderMasterSendsTheHeaderOnEveryFrame()
        {
            using (var device = new ModbusDeviceServer(new ModbusSlave(255) { Log = TextWriter.Null }, 0, 0))
            {
                device.FixedHeader = Encoding.ASCII.GetBytes("1230S-L");
                device.Start();
                var packets = new List<string>();
                using (FixedHeader.IFixedHeaderModbusMaster master = FixedHeader.FixedHeaderModbusTcpMaster.CreateTcp(new TcpClient("127.0.0.1", device.TcpPort)))
                {
                    master.Transport.Retries = 2;
                    master.Transport.ReadTimeout = 300;
                    master.Transport.PacketsTransferred += (sender, arg) => packets.Add(arg.PacketMessage);
                    master.InitalFixedHeaser(Encoding.ASCII.GetBytes("1230S-L"));

                    master.WriteMultipleRegisters(255, 10, new ushort[] { 42 });
                    Assert.Equal(new ushort[] { 42 }, master.ReadHoldingRegisters(255, 10, 1, CancellationToken.None));
                    var error = Assert.Throws<FixedHeader.SlaveException>(() => master.ReadHoldingRegisters(255, 5000, 1, CancellationToken.None));
                    Assert.Equal(2, error.SlaveExceptionCode);
                }
                // The first frame sent, the write, begins with the header bytes ahead of the
                // Modbus data.
                Assert.StartsWith("TX: 31 32 33 30 53 2D 4C 00 01", packets[0]);
            }
        }
    }
}
