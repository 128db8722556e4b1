// Stand-in for the measuring and recording side of a PMC-53A meter (the real device can't be had):
// fills a ModbusSlave with the areas the sample support package
// (006_GARDERADRALAVIAEasyConfig/SupportPackage/PMC-53A_Modbus) reads, and the FaultWave region of a
// device keeping its fault recordings in registers, and the Audit area of a device keeping audit records. Measurements change on every read; records are
// computed from their number, so a test knows what record n holds.
using System;
using System.Collections.Generic;

namespace ModbusDevice
{
    public class SampleMeter
    {
        /// <summary>Realtime region: Ua, Ua_Angle (fp32), DIStatus (uint16), Ia, Freq (fp32).</summary>
        public const int RealtimeStart = 0;

        /// <summary>MaxMin region: UaMax (fp32), UaMaxTime (datetime), IaMax, IaMaxTime.</summary>
        public const int MaxLogStart = 1000;

        /// <summary>Record.SOECount (uint32): events written so far.</summary>
        public const int EventCountAddress = 1900;

        /// <summary>Event ring: <see cref="EventCapacity"/> records of <see cref="EventWords"/> words.</summary>
        public const int EventStart = 2000;
        public const int EventCapacity = 30;
        public const int EventWords = 12;

        /// <summary>Frozen region: Count, Index (uint32; writing Index loads that record), Time (datetime), Energy (fp32).</summary>
        public const int FrozenStart = 2600;

        /// <summary>Recorder region: Count, Index (uint32; writing Index loads that record into the buffer).</summary>
        public const int RecorderStart = 2900;

        /// <summary>Interval record buffer: class, subclass, year..millisecond, Ua, Ia (fp32).</summary>
        public const int RecordBufferStart = 3000;
        public const int RecordBufferWords = 13;

        /// <summary>Bill region: Count, Index (uint32; writing Index loads that bill into the buffer at 3210).</summary>
        public const int BillStart = 3200;
        public const int BillBufferStart = 3210;
        public const int BillBufferWords = 11;

        /// <summary>
        /// Wave region: Count (uint32), FileName (10 registers, ASCII), FileSize, then the reading window
        /// from PointerOffset: offset (4 bytes), valid count (2 bytes) and data, little-endian numbers.
        /// </summary>
        public const int WaveStart = 4000;
        public const int WaveFileNameAddress = WaveStart + 2;
        public const int WaveFileSizeAddress = WaveStart + 12;
        public const int WaveWindowAddress = WaveStart + 14;
        public const int WaveWindowWords = 120;

        /// <summary>
        /// FaultWave region, for a device keeping its fault recordings in registers: Count (uint32),
        /// Index (uint32; writing it loads that recording into the buffer), then the buffer.
        /// </summary>
        public const int RegisterWaveStart = 5000;
        public const int RegisterWaveBufferStart = RegisterWaveStart + 4;
        public const int RegisterWaveWords = 160;

        /// <summary>Audit.Count (uint32), then a ring of <see cref="AuditCapacity"/> audit records of <see cref="AuditWords"/> words.</summary>
        public const int AuditCountAddress = 7000;
        public const int AuditStart = 7010;
        public const int AuditCapacity = 10;
        public const int AuditWords = 10;

        private static readonly DateTime FirstEventTime = new DateTime(2024, 1, 1);

        private readonly Dictionary<string, byte[]> _files = new Dictionary<string, byte[]>();
        private byte[] _selectedFile = new byte[0];
        private int _filePosition;

        private readonly ModbusSlave _slave;

        public SampleMeter(ModbusSlave slave)
        {
            _slave = slave;
            for (int address = MaxLogStart; address < MaxLogStart + 12; address++)
            {
                _slave.HoldingRegisters[(ushort)address] = 0;
            }
            for (int address = EventCountAddress; address < EventStart + EventCapacity * EventWords; address++)
            {
                _slave.HoldingRegisters[(ushort)address] = 0;
            }
            for (int address = FrozenStart; address < FrozenStart + 10; address++)
            {
                _slave.HoldingRegisters[(ushort)address] = 0;
            }
            for (int address = RecorderStart; address < RecorderStart + 4; address++)
            {
                _slave.HoldingRegisters[(ushort)address] = 0;
            }
            for (int address = RecordBufferStart; address < RecordBufferStart + RecordBufferWords; address++)
            {
                _slave.HoldingRegisters[(ushort)address] = 0;
            }
            for (int address = BillStart; address < BillBufferStart + BillBufferWords; address++)
            {
                _slave.HoldingRegisters[(ushort)address] = 0;
            }
            for (int address = WaveStart; address < WaveWindowAddress + WaveWindowWords; address++)
            {
                _slave.HoldingRegisters[(ushort)address] = 0;
            }
            for (int address = RegisterWaveStart; address < RegisterWaveBufferStart + RegisterWaveWords; address++)
            {
                _slave.HoldingRegisters[(ushort)address] = 0;
            }
            for (int address = AuditCountAddress; address < AuditStart + AuditCapacity * AuditWords; address++)
            {
                _slave.HoldingRegisters[(ushort)address] = 0;
            }
            StoreMaxLog(230.5f, new DateTime(2024, 3, 1, 8, 15, 30, 250), 5.125f, new DateTime(2024, 3, 2, 17, 45, 0, 0));
            Measure();
            _slave.Reading += (start, count) =>
            {
                if (start < RealtimeStart + 9)
                {
                    Measure();
                }
                if (start == WaveWindowAddress)
                {
                    FillWaveWindow(count);
                }
            };
            _slave.Written += (start, count) =>
            {
                if (Covers(start, count, FrozenStart + 2))
                {
                    int n = (int)ReadUInt32(FrozenStart + 2);
                    Store(FrozenStart + 4, DateTimeWords(FrozenTime(n)));
                    Store(FrozenStart + 8, Float(FrozenEnergy(n)));
                }
                if (Covers(start, count, RecorderStart + 2))
                {
                    LoadIntervalRecord((int)ReadUInt32(RecorderStart + 2));
                }
                if (Covers(start, count, BillStart + 2))
                {
                    LoadBill((int)ReadUInt32(BillStart + 2));
                }
                if (Covers(start, count, WaveFileNameAddress))
                {
                    SelectFile();
                }
                if (Covers(start, count, RegisterWaveStart + 2))
                {
                    Store(RegisterWaveBufferStart, RegisterFaultRecording((int)ReadUInt32(RegisterWaveStart + 2)));
                }
            };
        }

        /// <summary>How many times the realtime region has been measured (once per read of it).</summary>
        public int Samples { get; private set; }

        /// <summary>Ua = 220 V + 0.5 V per sample, Ia = 5 A + 0.01 A per sample, 50 Hz; DI1 toggles.</summary>
        public static float Voltage(int sample)
        {
            return 220f + 0.5f * sample;
        }

        public static float Current(int sample)
        {
            return 5f + 0.01f * sample;
        }

        /// <summary>
        /// Event n (1-based): odd n an over-voltage alarm (class 2) with value 200 + n, even n a DI1
        /// change (class 1); the state (on/off) is ((n + 1) / 2) mod 2.
        /// </summary>
        public static ushort EventClass(int n)
        {
            return (ushort)(1 + n % 2);
        }

        public static DateTime EventTime(int n)
        {
            return FirstEventTime.AddMinutes(n).AddMilliseconds(n);
        }

        /// <summary>
        /// Writes events 1..count into the ring (event n in slot (n - 1) mod capacity) and sets the count.
        /// </summary>
        public void StoreEvents(int count)
        {
            for (int n = 1; n <= count; n++)
            {
                DateTime time = EventTime(n);
                int slot = (n - 1) % EventCapacity;
                Store(EventStart + slot * EventWords, new[]
                {
                    EventClass(n), (ushort)1, (ushort)((n + 1) / 2 % 2),
                    (ushort)time.Year, (ushort)time.Month, (ushort)time.Day, (ushort)time.Hour, (ushort)time.Minute, (ushort)time.Second, (ushort)time.Millisecond,
                    (ushort)(200 + n), (ushort)0
                });
            }
            Store(EventCountAddress, new[] { (ushort)(count >> 16), (ushort)count });
        }

        /// <summary>Local time of audit record n (1-based), kept as seconds since 1970 (UTC) and milliseconds.</summary>
        public static DateTime AuditTime(int n)
        {
            return FirstEventTime.AddHours(n).AddMilliseconds(10 * n);
        }

        /// <summary>
        /// Writes audit records 1..count into the ring and sets the count. Odd n: record code 1, task 1,
        /// user 1, result 0, parameter codes 0 and 0; even n: record code 2, task 2, user 2n - 1, result 1,
        /// parameter codes 1 and 2. Each record: the four codes, the time (uint32), its milliseconds, the
        /// parameter codes and a reserved word.
        /// </summary>
        public void StoreAuditRecords(int count)
        {
            for (int n = 1; n <= count; n++)
            {
                DateTime time = AuditTime(n);
                uint seconds = (uint)new DateTimeOffset(time).ToUnixTimeSeconds();
                ushort odd = (ushort)(n % 2);
                Store(AuditStart + (n - 1) % AuditCapacity * AuditWords, new[]
                {
                    (ushort)(2 - odd), (ushort)(2 - odd), (ushort)(2 * n - 1), (ushort)(1 - odd),
                    (ushort)(seconds >> 16), (ushort)seconds, (ushort)time.Millisecond,
                    (ushort)(1 - odd), (ushort)(2 - 2 * odd), (ushort)0
                });
            }
            Store(AuditCountAddress, new[] { (ushort)(count >> 16), (ushort)count });
        }

        /// <summary>Daily record n (1-based): the energy at midnight of day n.</summary>
        public static DateTime FrozenTime(int n)
        {
            return FirstEventTime.AddDays(n);
        }

        public static float FrozenEnergy(int n)
        {
            return 100f + 10f * n;
        }

        /// <summary>Interval record n (1-based): taken n seconds after 2024-01-01 00:00, Ua = Voltage(n), Ia = Current(n).</summary>
        public static DateTime IntervalRecordTime(int n)
        {
            return FirstEventTime.AddSeconds(n);
        }

        /// <summary>Bill n (1-based): the energy of month n of 2024, 1000 kWh + 250 kWh per month.</summary>
        public static DateTime BillTime(int n)
        {
            return FirstEventTime.AddMonths(n - 1);
        }

        public static float BillEnergy(int n)
        {
            return 1000f + 250f * n;
        }

        public void StoreBills(int count)
        {
            Store(BillStart, new[] { (ushort)(count >> 16), (ushort)count });
        }

        public void StoreFrozenRecords(int count)
        {
            Store(FrozenStart, new[] { (ushort)(count >> 16), (ushort)count });
        }

        public void StoreIntervalRecords(int count)
        {
            Store(RecorderStart, new[] { (ushort)(count >> 16), (ushort)count });
        }

        /// <summary>
        /// Keeps fault recordings 1..count as COMTRADE files WAVEnnnn.cfg and WAVEnnnn.dat (two analog
        /// channels, 40 samples at 1000 Hz of a 50 Hz wave) and sets the count.
        /// </summary>
        public void StoreFaultRecordings(int count)
        {
            for (int n = 1; n <= count; n++)
            {
                string name = "WAVE" + n.ToString("D4");
                _files[name + ".cfg"] = System.Text.Encoding.ASCII.GetBytes(FaultCfg(n));
                _files[name + ".dat"] = FaultDat(n);
            }
            Store(WaveStart, new[] { (ushort)(count >> 16), (ushort)count });
        }

        /// <summary>The files the device keeps, by name.</summary>
        public IDictionary<string, byte[]> Files
        {
            get { return _files; }
        }

        public static DateTime FaultTime(int n)
        {
            return new DateTime(2024, 5, n, 12, 30, 15, 500);
        }

        /// <summary>Sample k of fault recording n: Ua and Ia (in 0.01 A) of a 50 Hz wave sampled at 1000 Hz.</summary>
        public static short FaultSample(int n, int channel, int k)
        {
            double amplitude = channel == 0 ? 311 + n : 707 + n;
            return (short)Math.Round(amplitude * Math.Sin(2 * Math.PI * 50 * k / 1000.0));
        }

        public const int FaultSampleCount = 40;

        private static string FaultCfg(int n)
        {
            string time = FaultTime(n).ToString("dd/MM/yyyy,HH:mm:ss.ffffff", System.Globalization.CultureInfo.InvariantCulture);
            return "PMC-53A,01,1999\r\n" +
                   "2,2A,0D\r\n" +
                   "1,Ua,A,,V,1,0,0,-32767,32767,1,1,P\r\n" +
                   "2,Ia,A,,A,0.01,0,0,-32767,32767,1,1,P\r\n" +
                   "50\r\n" +
                   "1\r\n" +
                   "1000," + FaultSampleCount + "\r\n" +
                   time + "\r\n" +
                   time + "\r\n" +
                   "BINARY\r\n" +
                   "1\r\n";
        }

        private static byte[] FaultDat(int n)
        {
            var bytes = new List<byte>();
            for (int k = 0; k < FaultSampleCount; k++)
            {
                bytes.AddRange(BitConverter.GetBytes((uint)(k + 1)));
                bytes.AddRange(BitConverter.GetBytes((uint)(k * 1000)));
                bytes.AddRange(BitConverter.GetBytes(FaultSample(n, 0, k)));
                bytes.AddRange(BitConverter.GetBytes(FaultSample(n, 1, k)));
            }
            return bytes.ToArray();
        }

        /// <summary>Sets the count of the fault recordings kept in registers (FaultWave region).</summary>
        public void StoreRegisterFaultRecordings(int count)
        {
            Store(RegisterWaveStart, new[] { (ushort)(count >> 16), (ushort)count });
        }

        /// <summary>Trigger time of register recording n (1-based); the recording starts 20 ms before.</summary>
        public static DateTime RegisterFaultTime(int n)
        {
            return new DateTime(2024, 6, n, 8, 0, 5, 250);
        }

        /// <summary>Sample k of channel Ua, Ia or In (0, 1, 2) of register recording n: a 50 Hz wave sampled at 1000 Hz.</summary>
        public static short RegisterFaultSample(int n, int channel, int k)
        {
            return (short)Math.Round((1000 * (channel + 1) + 100 * n) * Math.Sin(2 * Math.PI * 50 * k / 1000.0));
        }

        /// <summary>
        /// Register recording n, <see cref="RegisterWaveWords"/> registers: valid flag 1, event class 1,
        /// trigger DPI 1 + n mod 2, the trigger time (year in two digits) and the start time (year, month,
        /// day, hour, minute, second, millisecond a register each), record parameter class 3, voltage and
        /// current coefficients 0.1 and 0.01 and frequency 50 (fp32), 2 sample rates (1000 and 500 Hz,
        /// ending at samples 20 and 40), the rated primary (220, 100, 100) and secondary values (100, 5, 5)
        /// of the channels, and from register 40 the 40 samples of Ua, Ia and In in turn.
        /// </summary>
        public static ushort[] RegisterFaultRecording(int n)
        {
            DateTime trigger = RegisterFaultTime(n);
            DateTime start = trigger.AddMilliseconds(-20);
            var words = new List<ushort> { 1, 1, (ushort)(1 + n % 2) };
            words.AddRange(new[] { (ushort)(trigger.Year - 2000), (ushort)trigger.Month, (ushort)trigger.Day, (ushort)trigger.Hour, (ushort)trigger.Minute, (ushort)trigger.Second, (ushort)trigger.Millisecond });
            words.AddRange(new[] { (ushort)start.Year, (ushort)start.Month, (ushort)start.Day, (ushort)start.Hour, (ushort)start.Minute, (ushort)start.Second, (ushort)start.Millisecond });
            words.Add(3);
            words.AddRange(Float(0.1f));
            words.AddRange(Float(0.01f));
            words.AddRange(Float(50f));
            words.AddRange(new ushort[] { 2, 1000, 500, 20, 40, 220, 100, 100, 100, 5, 5 });
            while (words.Count < 40)
            {
                words.Add(0);
            }
            for (int channel = 0; channel < 3; channel++)
            {
                for (int k = 0; k < 40; k++)
                {
                    words.Add((ushort)RegisterFaultSample(n, channel, k));
                }
            }
            return words.ToArray();
        }

        public void StoreMaxLog(float uaMax, DateTime uaTime, float iaMax, DateTime iaTime)
        {
            Store(MaxLogStart, Float(uaMax));
            Store(MaxLogStart + 2, DateTimeWords(uaTime));
            Store(MaxLogStart + 6, Float(iaMax));
            Store(MaxLogStart + 8, DateTimeWords(iaTime));
        }

        private void Measure()
        {
            Samples++;
            Store(RealtimeStart, Float(Voltage(Samples)));
            Store(RealtimeStart + 2, Float(0f));
            Store(RealtimeStart + 4, new[] { (ushort)(Samples % 2) });
            Store(RealtimeStart + 5, Float(Current(Samples)));
            Store(RealtimeStart + 7, Float(50f));
        }

        private void LoadIntervalRecord(int n)
        {
            DateTime time = IntervalRecordTime(n);
            var words = new List<ushort>
            {
                1, 1, (ushort)time.Year, (ushort)time.Month, (ushort)time.Day, (ushort)time.Hour, (ushort)time.Minute, (ushort)time.Second, (ushort)time.Millisecond
            };
            words.AddRange(Float(Voltage(n)));
            words.AddRange(Float(Current(n)));
            Store(RecordBufferStart, words);
        }

        private void LoadBill(int n)
        {
            DateTime time = BillTime(n);
            var words = new List<ushort>
            {
                1, 1, (ushort)time.Year, (ushort)time.Month, (ushort)time.Day, (ushort)time.Hour, (ushort)time.Minute, (ushort)time.Second, (ushort)time.Millisecond
            };
            words.AddRange(Float(BillEnergy(n)));
            Store(BillBufferStart, words);
        }

        /// <summary>The file named in the FileName registers becomes the one read; an unknown name reads as empty.</summary>
        private void SelectFile()
        {
            var name = new System.Text.StringBuilder();
            for (int i = 0; i < 10; i++)
            {
                ushort word = _slave.HoldingRegisters[(ushort)(WaveFileNameAddress + i)];
                name.Append((char)(word >> 8)).Append((char)(word & 0xFF));
            }
            byte[] file;
            _selectedFile = _files.TryGetValue(name.ToString().TrimEnd('\0'), out file) ? file : new byte[0];
            _filePosition = 0;
            StoreBytes(WaveFileSizeAddress, BitConverter.GetBytes((uint)_selectedFile.Length));
        }

        /// <summary>One frame of the selected file: its offset, how many bytes are valid, the bytes; the position moves on.</summary>
        private void FillWaveWindow(int count)
        {
            int valid = Math.Min(_selectedFile.Length - _filePosition, Math.Max(0, count * 2 - 6));
            var frame = new List<byte>();
            frame.AddRange(BitConverter.GetBytes((uint)_filePosition));
            frame.AddRange(BitConverter.GetBytes((ushort)valid));
            for (int i = 0; i < valid; i++)
            {
                frame.Add(_selectedFile[_filePosition + i]);
            }
            _filePosition += valid;
            while (frame.Count < count * 2)
            {
                frame.Add(0);
            }
            StoreBytes(WaveWindowAddress, frame.ToArray());
        }

        private static bool Covers(int start, int count, int address)
        {
            return start <= address && address < start + count;
        }

        private uint ReadUInt32(int address)
        {
            return (uint)((_slave.HoldingRegisters[(ushort)address] << 16) | _slave.HoldingRegisters[(ushort)(address + 1)]);
        }

        /// <summary>Bytes in register order, the first byte the high byte of the first register.</summary>
        private void StoreBytes(int address, byte[] bytes)
        {
            for (int i = 0; i < bytes.Length; i += 2)
            {
                _slave.HoldingRegisters[(ushort)(address + i / 2)] = (ushort)((bytes[i] << 8) | (i + 1 < bytes.Length ? bytes[i + 1] : 0));
            }
        }

        private void Store(int address, IList<ushort> words)
        {
            for (int i = 0; i < words.Count; i++)
            {
                _slave.HoldingRegisters[(ushort)(address + i)] = words[i];
            }
        }

        /// <summary>IEEE 754 single, high word first.</summary>
        public static ushort[] Float(float value)
        {
            uint bits = BitConverter.ToUInt32(BitConverter.GetBytes(value), 0);
            return new[] { (ushort)(bits >> 16), (ushort)bits };
        }

        /// <summary>Year - 2000 and month, day and hour, minute and second (high byte first), then milliseconds.</summary>
        public static ushort[] DateTimeWords(DateTime time)
        {
            return new[]
            {
                (ushort)(((time.Year - 2000) << 8) | time.Month),
                (ushort)((time.Day << 8) | time.Hour),
                (ushort)((time.Minute << 8) | time.Second),
                (ushort)time.Millisecond
            };
        }
    }
}
