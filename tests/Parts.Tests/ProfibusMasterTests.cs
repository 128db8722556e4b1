/*
 * Drives a Profibus serial master against an in-memory slave device: connect, register reads and
 * writes, the checksum and byte-order helpers, retry on garbled replies, a slave that stops
 * exchanging data, and a slave reset. The master is created with the slave as its stream resource,
 * so every frame goes to the slave's Write and each reply comes back through its Read. A master
 * runs InitialConnect before any register call, and the reset test shows that a reset slave needs
 * it again. DataExchangeLost sits between master and slave and drops data-exchange frames on
 * demand while it passes diagnosis traffic.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using GARDERA.ZENRIREX.Profibus;
using ProfibusSlave;
using Xunit;

namespace Parts.Tests
{
    /// <summary>
    /// 018's Profibus master over an IStreamResource, against the slave stand-in in stubs/ProfibusSlave.
    /// One class, so the master's shared FC byte is never used by two tests at once.
    /// </summary>
    public class ProfibusMasterTests
    {
        private const byte SlaveAddress = 5;
        private const ushort IdentNumber = 0x0B2A;

        /// <summary>
        /// Returns a master that has already run InitialConnect for the fixed slave address; the
        /// caller owns and disposes it.
        /// </summary>
        private static ProfibusSerialMaster ConnectedMaster(ProfibusSlaveDevice slave)
        {
            var master = ProfibusSerialMaster.CreateRtu(slave);
            master.InitialConnect(SlaveAddress, CancellationToken.None);
            return master;
        }

        [Fact]
        public void Master_connects_then_reads_and_writes_registers()
        {
            var slave = new ProfibusSlaveDevice(SlaveAddress, IdentNumber);
            slave[0x0100] = 0x1234;
            // 100000 is 0x000186A0, so a two-point read returns 0x0001 then 0x86A0.
            slave[0x0200] = 100000;

            using (var master = ProfibusSerialMaster.CreateRtu(slave))
            {
                master.InitialConnect(SlaveAddress, CancellationToken.None);
                // InitialConnect must leave the slave in data exchange before any register call.
                Assert.True(slave.InDataExchange);

                // One point is the low word of the register; two points are both words, high first.
                Assert.Equal(new ushort[] { 0x1234 }, master.ReadHoldingRegisters(SlaveAddress, 0x0100, 1, CancellationToken.None));
                Assert.Equal(new ushort[] { 0x0001, 0x86A0 }, master.ReadHoldingRegisters(SlaveAddress, 0x0200, 2, CancellationToken.None));

                master.WriteMultipleRegisters(SlaveAddress, 0x0300, new ushort[] { 0xBEEF });
                // Two words written at one address form one 32-bit register, high word first:
                // 0x0002 and 0x0003 give 0x00020003.
                master.WriteMultipleRegisters(SlaveAddress, 0x0301, new ushort[] { 0x0002, 0x0003 });

                Assert.Equal(0xBEEFu, slave[0x0300]);
                Assert.Equal(0x00020003u, slave[0x0301]);
                // A one-point read returns the low word, which for a one-word write is the whole
                // value.
                Assert.Equal(new ushort[] { 0xBEEF }, master.ReadHoldingRegisters(SlaveAddress, 0x0300, 1, CancellationToken.None));
            }
        }

        [Fact]
        public void Checksum_is_the_byte_sum_of_the_range_modulo_256_and_register_bytes_are_big_endian()
        {
            // The range starts at index 1 and covers 2 bytes: 0x68 + 0xA0 = 0x108, which modulo
            // 256 is 0x08; the 0xFF bytes outside the range are not counted.
            Assert.Equal(0x08, ProfibusUtility.CalculateCheckSum(new byte[] { 0xFF, 0x68, 0xA0, 0xFF }, 1, 2));
            Assert.Equal(new ushort[] { 0x1234, 0xFFFE }, new byte[] { 0x12, 0x34, 0xFF, 0xFE }.NetworkBytesToHostUInt16());
            // Three bytes cannot form whole 16-bit words, so the conversion throws
            // FormatException.
            Assert.Throws<FormatException>(() => new byte[] { 0x12, 0x34, 0x56 }.NetworkBytesToHostUInt16());
        }

        [Fact]
        public void A_reply_garbled_on_the_line_is_refused_by_its_checksum()
        {
            var slave = new ProfibusSlaveDevice(SlaveAddress, IdentNumber);
            slave[0x0010] = 0x0042;

            using (var master = ConnectedMaster(slave))
            {
                // One garbled reply: the request is sent again and the true value comes back.
                slave.GarbleReplies = 1;
                Assert.Equal(new ushort[] { 0x0042 }, master.ReadHoldingRegisters(SlaveAddress, 0x0010, 1, CancellationToken.None));

                // Every reply garbled: the read gives up with the checksum error.
                slave.GarbleReplies = int.MaxValue;
                // With every reply garbled the retries run out, and the checksum failure surfaces
                // as an IOException.
                var error = Assert.Throws<IOException>(() => master.ReadHoldingRegisters(SlaveAddress, 0x0010, 1, CancellationToken.None));
                Assert.Contains("Checksums failed", error.Message);
            }

            // A frame shorter than a diagnosis reply is refused before it is parsed.
            Assert.Throws<FormatException>(() => ProfibusMessageFactory.CreateProfibusMessage<SD2DiagResponse>(new byte[16]));
        }

        [Fact]
        public void A_slave_that_stops_exchanging_data_while_its_diagnosis_is_clear_is_given_up_on()
        {
            var slave = new ProfibusSlaveDevice(SlaveAddress, IdentNumber);
            var line = new DataExchangeLost(slave);

            using (var master = ProfibusSerialMaster.CreateRtu(line))
            {
                master.InitialConnect(SlaveAddress, CancellationToken.None);
                // Set after the connect, so the connect runs with the transport's defaults and
                // only the failing read goes without retries or retry waits.
                master.Transport.Retries = 0;
                master.Transport.WaitToRetryMilliseconds = 0;
                // From here on the slave still answers diagnosis frames but never receives
                // data-exchange frames.
                line.Lost = true;

                var read = Task.Run(() => master.ReadHoldingRegisters(SlaveAddress, 0x0010, 1, CancellationToken.None));
                // The read runs on a pool thread, so a hang shows up as WaitOne returning false
                // after 30 s instead of blocking the test.
                bool ended = ((IAsyncResult)read).AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(30));
                // Cleared whatever the wait gave, so later frames reach the slave again.
                line.Lost = false;

                Assert.True(ended);
                // Task.Wait wraps the read's exception in an AggregateException; its inner
                // exception must be the IOException naming register 16, which is 0x0010.
                var error = Assert.IsType<IOException>(Assert.Throws<AggregateException>(() => read.Wait()).InnerException);
                Assert.Contains("Read Register 16 Failed", error.Message);
            }
        }

        /// <summary>The line to a slave that answers its diagnosis but no data exchange while Lost is set.</summary>
        private sealed class DataExchangeLost : IStreamResource
        {
            private readonly ProfibusSlaveDevice _slave;

            public DataExchangeLost(ProfibusSlaveDevice slave)
            {
                _slave = slave;
            }

            public bool Lost { get; set; }

            /// <summary>
            /// Every timeout and line setting passes through to the slave, so the master sees the
            /// same values it would see without this wrapper.
            /// </summary>
            public int InfiniteTimeout { get { return _slave.InfiniteTimeout; } }

            public int ReadTimeout { get { return _slave.ReadTimeout; } set { _slave.ReadTimeout = value; } }

            public int WriteTimeout { get { return _slave.WriteTimeout; } set { _slave.WriteTimeout = value; } }

            public int ReadHeaderTimeout { get { return _slave.ReadHeaderTimeout; } set { _slave.ReadHeaderTimeout = value; } }

            public int WriteHeaderTimeout { get { return _slave.WriteHeaderTimeout; } set { _slave.WriteHeaderTimeout = value; } }

            public bool EnableRtsDts { get { return _slave.EnableRtsDts; } set { _slave.EnableRtsDts = value; } }

            public void DiscardInBuffer()
            {
                _slave.DiscardInBuffer();
            }

            public int Read(byte[] buffer, int offset, int count)
            {
                return _slave.Read(buffer, offset, count);
            }

            public void Write(byte[] buffer, int offset, int count)
            {
                // A data exchange is an SD2 frame (0x68) to the default SAP: no 0x80 bit in its destination.
                if (!(Lost && buffer[offset] == 0x68 && (buffer[offset + 4] & 0x80) == 0))
                {
                    // While Lost is set, a frame that starts with 0x68 and whose byte at offset +
                    // 4 lacks the 0x80 bit is dropped without an error, so the slave never
                    // receives it and sends no reply.
                    _slave.Write(buffer, offset, count);
                }
            }

            public void Dispose()
            {
                _slave.Dispose();
            }
        }

        [Fact]
        public void A_slave_that_reset_is_reported_and_works_again_after_a_new_connect()
        {
            var slave = new ProfibusSlaveDevice(SlaveAddress, IdentNumber);
            slave[0x0020] = 0x0007;

            using (var master = ConnectedMaster(slave))
            {
                // The slave resets without the master knowing; the next read must report this as
                // DeviceResetException, not as a plain I/O error.
                slave.Reset();
                Assert.Throws<DeviceResetException>(() => master.ReadHoldingRegisters(SlaveAddress, 0x0020, 1, CancellationToken.None));

                // A second InitialConnect on the same master brings the slave back into data
                // exchange, and the stored value is still there.
                master.InitialConnect(SlaveAddress, CancellationToken.None);
                Assert.Equal(new ushort[] { 0x0007 }, master.ReadHoldingRegisters(SlaveAddress, 0x0020, 1, CancellationToken.None));
            }
        }
    }
}
