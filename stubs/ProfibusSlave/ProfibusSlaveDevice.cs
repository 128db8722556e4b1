// Stand-in for the Profibus DP slave device on a serial line (host H3) that GARDERA.ZENRIREX.Profibus's
// ProfibusMaster talks to. It is the device end of the wire, in-process: it implements 018's
// IStreamResource, takes the SD2 frames the master writes, and answers them with the frames 018's
// message classes parse (SD2 replies, or the one-byte SD5 short acknowledgement). It keeps a
// register map in memory. Own code, written from 018's frame layout; no real device is rebuilt.
//
// Frame layout (from 018's ProfibusMessageImpl): SD2 L L SD2 DA SA FC [data] FCS ED, where L counts
// DA..data, FCS is the sum of those L bytes modulo 256 and ED is 0x16.
// - Requests to a service access point (DA has bit 7 set) carry DSAP and SSAP as their first two data
//   bytes: 60 = slave diagnosis, 61 = set parameters, 62 = check configuration.
// - Data exchange requests (DA without bit 7) carry a register function code (0x6301 read,
//   0x6302 write) and a register id, both big-endian, then the register data. Each register id
//   holds a 32-bit value sent as two big-endian words.
using System;
using System.Collections.Generic;
using System.Threading;
using GARDERA.ZENRIREX.Profibus;

namespace ProfibusSlave
{
    /// <summary>
    /// A Profibus DP slave stand-in reached through <see cref="IStreamResource" />.
    /// </summary>
    public class ProfibusSlaveDevice : IStreamResource
    {
        private const byte StartDelimiter2 = 0x68;
        private const byte ShortAcknowledge = 0xE5;
        private const byte EndDelimiter = 0x16;
        private const byte SapExtension = 0x80;
        private const byte ResponseFunctionCode = 0x08;
        private const byte SapSlaveDiagnosis = 60;
        private const byte SapSetParameters = 61;
        private const byte SapCheckConfiguration = 62;
        private const ushort ReadRegisters = 0x6301;
        private const ushort WriteRegisters = 0x6302;

        private readonly object _lock = new object();
        private readonly List<byte> _input = new List<byte>();
        private readonly Queue<byte> _output = new Queue<byte>();
        private readonly Dictionary<ushort, uint> _registers = new Dictionary<ushort, uint>();
        private bool _parameterised;
        private bool _configured;
        private bool _watchdogOn;
        private bool _parameterFault;
        private byte _masterAddress = 0xFF;

        public ProfibusSlaveDevice(byte address, ushort identNumber)
        {
            Address = address;
            IdentNumber = identNumber;
            ReadTimeout = 10;
            ReadHeaderTimeout = 50;
            EnableRtsDts = true;
        }

        /// <summary>Station address of this slave on the bus.</summary>
        public byte Address { get; private set; }

        /// <summary>Ident number the master must send back in its parameter telegram.</summary>
        public ushort IdentNumber { get; private set; }

        /// <summary>True once parameters and configuration were accepted (data exchange).</summary>
        public bool InDataExchange
        {
            get { return _parameterised && _configured; }
        }

        /// <summary>Number of coming SD2 replies that get one bit flipped on the line.</summary>
        public int GarbleReplies { get; set; }

        /// <summary>The 32-bit value held under a register id (0 when never written).</summary>
        public uint this[ushort registerId]
        {
            get
            {
                lock (_lock)
                {
                    uint value;
                    return _registers.TryGetValue(registerId, out value) ? value : 0;
                }
            }
            set
            {
                lock (_lock)
                {
                    _registers[registerId] = value;
                }
            }
        }

        /// <summary>Power cycle: the slave forgets parameters and configuration, keeps its registers.</summary>
        public void Reset()
        {
            lock (_lock)
            {
                _parameterised = false;
                _configured = false;
                _watchdogOn = false;
                _parameterFault = false;
                _masterAddress = 0xFF;
                _input.Clear();
                _output.Clear();
            }
        }

        #region IStreamResource

        public int InfiniteTimeout
        {
            get { return Timeout.Infinite; }
        }

        public int ReadTimeout { get; set; }

        public int WriteTimeout { get; set; }

        public int ReadHeaderTimeout { get; set; }

        public int WriteHeaderTimeout { get; set; }

        public bool EnableRtsDts { get; set; }

        public void DiscardInBuffer()
        {
            lock (_lock)
            {
                _output.Clear();
            }
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            lock (_lock)
            {
                int read = 0;
                while (read < count && _output.Count > 0)
                {
                    buffer[offset + read] = _output.Dequeue();
                    read++;
                }

                if (read > 0)
                {
                    return read;
                }
            }

            // Nothing on the line: a serial port would block for its read timeout.
            if (ReadTimeout > 0)
            {
                Thread.Sleep(ReadTimeout);
            }

            return 0;
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            lock (_lock)
            {
                for (int i = 0; i < count; i++)
                {
                    _input.Add(buffer[offset + i]);
                }

                ProcessInput();
            }
        }

        public void Dispose()
        {
        }

        #endregion

        /// <summary>
        /// Takes whole frames off the input; bytes that start no valid frame and frames with a wrong
        /// checksum or end byte are dropped unanswered, as on a real bus.
        /// </summary>
        private void ProcessInput()
        {
            while (_input.Count > 0)
            {
                if (_input[0] != StartDelimiter2)
                {
                    _input.RemoveAt(0);
                    continue;
                }

                if (_input.Count < 4)
                {
                    return;
                }

                int length = _input[1];
                if (_input[2] != length || _input[3] != StartDelimiter2 || length < 3)
                {
                    _input.RemoveAt(0);
                    continue;
                }

                int frameLength = 4 + length + 2;
                if (_input.Count < frameLength)
                {
                    return;
                }

                byte[] frame = _input.GetRange(0, frameLength).ToArray();
                _input.RemoveRange(0, frameLength);

                if (frame[frameLength - 2] != CheckSum(frame, 4, length) || frame[frameLength - 1] != EndDelimiter)
                {
                    continue;
                }

                HandleFrame(frame, length);
            }
        }

        private void HandleFrame(byte[] frame, int length)
        {
            byte destination = frame[4];
            byte source = frame[5];

            if ((destination & 0x7F) != Address)
            {
                return;
            }

            if ((destination & SapExtension) != 0)
            {
                HandleServiceAccessPoint(frame, length, source);
            }
            else
            {
                HandleDataExchange(frame, length, source);
            }
        }

        private void HandleServiceAccessPoint(byte[] frame, int length, byte source)
        {
            if (length < 5)
            {
                return;
            }

            byte destinationSap = frame[7];
            byte sourceSap = frame[8];
            byte[] unit = new byte[length - 5];
            Array.Copy(frame, 9, unit, 0, unit.Length);

            switch (destinationSap)
            {
                case SapSlaveDiagnosis:
                    SendDiagnosis(source, destinationSap, sourceSap);
                    break;
                case SapSetParameters:
                    SetParameters(unit, source);
                    _output.Enqueue(ShortAcknowledge);
                    break;
                case SapCheckConfiguration:
                    // A configuration is taken only from a slave that holds valid parameters.
                    _configured = _parameterised && unit.Length > 0;
                    _output.Enqueue(ShortAcknowledge);
                    break;
            }
        }

        /// <summary>
        /// Parameter telegram: station status, two watchdog factors, minimum TSDR, ident number
        /// (high, low), group ident.
        /// </summary>
        private void SetParameters(byte[] unit, byte source)
        {
            _configured = false;
            if (unit.Length >= 6 && ((unit[4] << 8) | unit[5]) == IdentNumber)
            {
                _parameterised = true;
                _parameterFault = false;
                _watchdogOn = (unit[0] & 0x08) != 0;
                _masterAddress = (byte)(source & 0x7F);
            }
            else
            {
                _parameterised = false;
                _parameterFault = true;
            }
        }

        /// <summary>
        /// Diagnosis reply: SAPs swapped, station status 1 to 3, master address, ident number.
        /// </summary>
        private void SendDiagnosis(byte source, byte destinationSap, byte sourceSap)
        {
            byte status1 = 0;
            if (!InDataExchange)
            {
                status1 |= 0x02; // station not ready
            }
            if (_parameterFault)
            {
                status1 |= 0x40;
            }

            byte status2 = 0x04; // always set
            if (!_parameterised)
            {
                status2 |= 0x01; // parameters wanted
            }
            if (_watchdogOn)
            {
                status2 |= 0x08;
            }

            byte[] unit =
            {
                sourceSap, destinationSap, status1, status2, 0x00, _masterAddress,
                (byte)(IdentNumber >> 8), (byte)IdentNumber
            };
            SendFrame(source, (byte)(Address | SapExtension), unit);
        }

        private void HandleDataExchange(byte[] frame, int length, byte source)
        {
            // A slave out of data exchange (after a reset) does not answer data requests.
            if (!InDataExchange || length < 7)
            {
                return;
            }

            ushort function = (ushort)((frame[7] << 8) | frame[8]);
            ushort registerId = (ushort)((frame[9] << 8) | frame[10]);
            int dataLength = length - 7;

            if (function == ReadRegisters)
            {
                SendRegisters(source, function, registerId, _registers.ContainsKey(registerId) ? _registers[registerId] : 0);
                return;
            }

            if (function == WriteRegisters && dataLength > 0 && dataLength % 4 == 0)
            {
                for (int i = 0; i < dataLength / 4; i++)
                {
                    int at = 11 + i * 4;
                    _registers[(ushort)(registerId + i)] =
                        (uint)((frame[at] << 24) | (frame[at + 1] << 16) | (frame[at + 2] << 8) | frame[at + 3]);
                }

                SendRegisters(source, function, registerId, _registers[registerId]);
                return;
            }

            // Unknown function or a data length that is no whole number of registers: the
            // all-0xFF reply the master treats as a rejected request.
            SendRegisters(source, 0xFFFF, 0xFFFF, 0xFFFFFFFF);
        }

        private void SendRegisters(byte destination, ushort function, ushort registerId, uint value)
        {
            byte[] unit =
            {
                (byte)(function >> 8), (byte)function, (byte)(registerId >> 8), (byte)registerId,
                (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value
            };
            SendFrame(destination, Address, unit);
        }

        private void SendFrame(byte destination, byte source, byte[] unit)
        {
            var frame = new List<byte> { StartDelimiter2, 0, 0, StartDelimiter2, destination, source, ResponseFunctionCode };
            frame.AddRange(unit);
            byte length = (byte)(frame.Count - 4);
            frame[1] = length;
            frame[2] = length;
            frame.Add(CheckSum(frame.ToArray(), 4, length));
            frame.Add(EndDelimiter);

            if (GarbleReplies > 0)
            {
                // Line noise: one bit of the last data byte flips after the checksum was made.
                GarbleReplies--;
                frame[frame.Count - 3] ^= 0x01;
            }

            foreach (byte b in frame)
            {
                _output.Enqueue(b);
            }
        }

        private static byte CheckSum(byte[] data, int start, int length)
        {
            int sum = 0;
            for (int i = start; i < start + length; i++)
            {
                sum += data[i];
            }

            return (byte)(sum & 0xFF);
        }
    }
}
