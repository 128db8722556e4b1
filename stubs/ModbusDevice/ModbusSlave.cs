// Stand-in for a metering device's Modbus slave (the real device can't be had): a register map held
// in memory that answers the function codes the GARDERA.ZENRIREX.Modbus master sends
// (0x03, 0x05, 0x10, 0x14, 0x15, 0x46, 0x47), with exception 02 for an address it doesn't hold.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ModbusDevice
{
    /// <summary>
    /// Holds a device's holding registers, extended registers, coils and file records in
    /// dictionaries and answers Modbus PDUs from them. The RTU and TCP entry points unwrap the
    /// frame. Process drops frames addressed to another unit, and after running a unit-0 broadcast
    /// it returns no answer. Execute runs one function under a lock, so requests from concurrent
    /// connections run one at a time and the Reading, Written and CoilWritten handlers are raised
    /// inside that lock. Faults thrown in a handler, and indexing past a short PDU, come back as
    /// exception responses: 02 for an address the maps don't hold, 03 otherwise.
    /// </summary>
    public class ModbusSlave
    {
        private readonly object _syncLock = new object();

        public ModbusSlave(byte slaveAddress)
        {
            SlaveAddress = slaveAddress;
            HoldingRegisters = new Dictionary<ushort, ushort>();
            ExtendRegisters = new Dictionary<ushort, ushort>();
            Coils = new Dictionary<ushort, bool>();
            Files = new Dictionary<ushort, ushort[]>();
            Log = Console.Out;

            // The map a device of this family holds: the parameter area, the device-information
            // blocks at 9800 and 60200, the extended (secret) registers, a few coils and one file.
            for (int address = 0; address < 1000; address++)
            {
                HoldingRegisters[(ushort)address] = 0;
            }
            for (int address = 0; address < 27; address++)
            {
                HoldingRegisters[(ushort)(9800 + address)] = (ushort)address;
                HoldingRegisters[(ushort)(60200 + address)] = (ushort)address;
            }
            for (int address = 65500; address <= 65535; address++)
            {
                ExtendRegisters[(ushort)address] = 0;
            }
            for (int address = 0; address < 100; address++)
            {
                Coils[(ushort)address] = false;
            }
            Files[1] = new ushort[1000];
        }

        public byte SlaveAddress { get; private set; }

        public Dictionary<ushort, ushort> HoldingRegisters { get; private set; }

        public Dictionary<ushort, ushort> ExtendRegisters { get; private set; }

        public Dictionary<ushort, bool> Coils { get; private set; }

        /// <summary>
        /// File number to its records, one word each.
        /// </summary>
        public Dictionary<ushort, ushort[]> Files { get; private set; }

        /// <summary>
        /// Raised with the start address and count before holding registers are read, so device
        /// logic (measurements, record buffers) can bring them up to date.
        /// </summary>
        public event Action<int, int> Reading;

        /// <summary>
        /// Raised with the start address and count after holding registers are written.
        /// </summary>
        public event Action<int, int> Written;

        /// <summary>
        /// Raised with the address and the new state after a coil is written.
        /// </summary>
        public event Action<int, bool> CoilWritten;

        /// <summary>
        /// Where the device prints what it does.
        /// </summary>
        public TextWriter Log { get; set; }

        /// <summary>
        /// Answers an RTU frame (address, PDU, CRC); null when the frame is not for this slave, is a
        /// broadcast, or fails its CRC.
        /// </summary>
        public byte[] ProcessRtuFrame(byte[] frame)
        {
            Print("RX", frame);
            if (frame.Length < 4 || !Crc(frame.Take(frame.Length - 2).ToArray()).SequenceEqual(frame.Skip(frame.Length - 2)))
            {
                Log.WriteLine("  bad frame or CRC, ignored");
                return null;
            }

            byte[] responsePdu = Process(frame[0], frame.Skip(1).Take(frame.Length - 3).ToArray());
            if (responsePdu == null)
            {
                return null;
            }

            var response = new List<byte> { SlaveAddress };
            response.AddRange(responsePdu);
            response.AddRange(Crc(response.ToArray()));
            Print("TX", response.ToArray());
            return response.ToArray();
        }

        /// <summary>
        /// Answers a Modbus TCP frame (MBAP header and PDU); null when the unit is not this slave.
        /// </summary>
        public byte[] ProcessTcpFrame(byte[] frame)
        {
            Print("RX", frame);
            // Over Modbus TCP, unit 0 addresses the device itself: TCP has no broadcast.
            byte[] responsePdu = Process(frame[6] == 0 ? SlaveAddress : frame[6], frame.Skip(7).ToArray());
            if (responsePdu == null)
            {
                return null;
            }

            var response = new List<byte> { frame[0], frame[1], 0, 0, (byte)((responsePdu.Length + 1) >> 8), (byte)(responsePdu.Length + 1), frame[6] };
            response.AddRange(responsePdu);
            Print("TX", response.ToArray());
            return response.ToArray();
        }

        /// <summary>
        /// Reads one RTU request from a stream, its length following from the function code;
        /// read(n) must return exactly n bytes. An unknown function code gives the first two bytes
        /// only, which then fail the CRC.
        /// </summary>
        public static byte[] ReadRtuRequest(Func<int, byte[]> read)
        {
            var frame = new List<byte>(read(2));
            switch (frame[1])
            {
                case 0x03:
                case 0x05:
                case 0x46:
                    frame.AddRange(read(4 + 2));
                    break;
                case 0x10:
                case 0x47:
                    frame.AddRange(read(5));
                    frame.AddRange(read(frame[6] + 2));
                    break;
                case 0x14:
                case 0x15:
                    frame.AddRange(read(1));
                    frame.AddRange(read(frame[2] + 2));
                    break;
            }
            return frame.ToArray();
        }

        public static byte[] Crc(byte[] data)
        {
            ushort crc = 0xFFFF;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                {
                    crc = (ushort)((crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1);
                }
            }
            return new[] { (byte)crc, (byte)(crc >> 8) };
        }

        private byte[] Process(byte unit, byte[] pdu)
        {
            if (unit != SlaveAddress && unit != 0)
            {
                Log.WriteLine("  for slave {0}, not me ({1}): no answer", unit, SlaveAddress);
                return null;
            }

            byte[] response;
            lock (_syncLock)
            {
                response = Execute(pdu);
            }

            if (unit == 0)
            {
                Log.WriteLine("  broadcast handled, no answer");
                return null;
            }
            return response;
        }

        private byte[] Execute(byte[] pdu)
        {
            byte functionCode = pdu[0];
            try
            {
                switch (functionCode)
                {
                    case 0x03:
                        if (Reading != null)
                        {
                            Reading(Word(pdu, 1), Word(pdu, 3));
                        }
                        return ReadRegisters(HoldingRegisters, pdu);
                    case 0x46:
                        return ReadRegisters(ExtendRegisters, pdu);
                    case 0x10:
                        byte[] written = WriteRegisters(HoldingRegisters, pdu);
                        if (Written != null)
                        {
                            Written(Word(pdu, 1), Word(pdu, 3));
                        }
                        return written;
                    case 0x47:
                        return WriteRegisters(ExtendRegisters, pdu);
                    case 0x05:
                        return WriteCoil(pdu);
                    case 0x14:
                        return ReadFile(pdu);
                    case 0x15:
                        return WriteFile(pdu);
                    default:
                        return Exception(functionCode, 1);
                }
            }
            catch (ModbusFault fault)
            {
                return Exception(functionCode, fault.Code);
            }
            catch (IndexOutOfRangeException)
            {
                return Exception(functionCode, 3);
            }
        }

        private byte[] ReadRegisters(Dictionary<ushort, ushort> map, byte[] pdu)
        {
            int start = Word(pdu, 1), count = Word(pdu, 3);
            Log.WriteLine("  read {0} registers from {1}", count, start);
            if (count < 1 || count > 125)
            {
                throw new ModbusFault(3);
            }

            var response = new List<byte> { pdu[0], (byte)(count * 2) };
            for (int address = start; address < start + count; address++)
            {
                response.AddRange(ToBytes(Get(map, address)));
            }
            return response.ToArray();
        }

        private byte[] WriteRegisters(Dictionary<ushort, ushort> map, byte[] pdu)
        {
            int start = Word(pdu, 1), count = Word(pdu, 3);
            Log.WriteLine("  write {0} registers from {1}", count, start);
            if (count < 1 || count > 123 || pdu[5] != count * 2 || pdu.Length != 6 + count * 2)
            {
                throw new ModbusFault(3);
            }
            for (int address = start; address < start + count; address++)
            {
                Get(map, address);
            }
            for (int i = 0; i < count; i++)
            {
                map[(ushort)(start + i)] = (ushort)Word(pdu, 6 + i * 2);
            }
            return pdu.Take(5).ToArray();
        }

        private byte[] WriteCoil(byte[] pdu)
        {
            int address = Word(pdu, 1), value = Word(pdu, 3);
            Log.WriteLine("  write coil {0} = {1:X4}", address, value);
            if (value != 0xFF00 && value != 0)
            {
                throw new ModbusFault(3);
            }
            if (!Coils.ContainsKey((ushort)address))
            {
                throw new ModbusFault(2);
            }
            Coils[(ushort)address] = value == 0xFF00;
            if (CoilWritten != null)
            {
                CoilWritten(address, value == 0xFF00);
            }
            return pdu.Take(5).ToArray();
        }

        private byte[] ReadFile(byte[] pdu)
        {
            var response = new List<byte> { pdu[0], 0 };
            // The Modbus standard answers exception 03 when the byte count of a file-record read
            // lies outside 0x07 to 0xF5. This stub checks no such range and walks sub-requests in
            // steps of 7 up to whatever count the request gives.
            for (int offset = 2; offset < 2 + pdu[1]; offset += 7)
            {
                int file = Word(pdu, offset + 1), record = Word(pdu, offset + 3), length = Word(pdu, offset + 5);
                Log.WriteLine("  read file {0}, {1} records from {2}", file, length, record);
                ushort[] records = FileRecords(pdu[offset], file, record, length);
                response.Add((byte)(length * 2 + 1));
                response.Add(6);
                for (int i = 0; i < length; i++)
                {
                    response.AddRange(ToBytes(records[record + i]));
                }
            }
            response[1] = (byte)(response.Count - 2);
            return response.ToArray();
        }

        private byte[] WriteFile(byte[] pdu)
        {
            int offset = 2;
            while (offset < 2 + pdu[1])
            {
                int file = Word(pdu, offset + 1), record = Word(pdu, offset + 3), length = Word(pdu, offset + 5);
                Log.WriteLine("  write file {0}, {1} records from {2}", file, length, record);
                ushort[] records = FileRecords(pdu[offset], file, record, length);
                for (int i = 0; i < length; i++)
                {
                    records[record + i] = (ushort)Word(pdu, offset + 7 + i * 2);
                }
                offset += 7 + length * 2;
            }
            return pdu;
        }

        private ushort[] FileRecords(byte referenceType, int file, int record, int length)
        {
            ushort[] records;
            if (referenceType != 6)
            {
                throw new ModbusFault(3);
            }
            if (!Files.TryGetValue((ushort)file, out records) || record + length > records.Length)
            {
                throw new ModbusFault(2);
            }
            return records;
        }

        private static ushort Get(Dictionary<ushort, ushort> map, int address)
        {
            ushort value;
            if (address > ushort.MaxValue || !map.TryGetValue((ushort)address, out value))
            {
                throw new ModbusFault(2);
            }
            return value;
        }

        private byte[] Exception(byte functionCode, byte code)
        {
            Log.WriteLine("  exception {0:X2} for function {1:X2}", code, functionCode);
            return new[] { (byte)(functionCode | 0x80), code };
        }

        private void Print(string direction, byte[] frame)
        {
            Log.WriteLine("{0} {1}", direction, BitConverter.ToString(frame).Replace('-', ' '));
        }

        private static int Word(byte[] bytes, int offset)
        {
            return (bytes[offset] << 8) | bytes[offset + 1];
        }

        private static byte[] ToBytes(ushort value)
        {
            return new[] { (byte)(value >> 8), (byte)value };
        }

        private class ModbusFault : System.Exception
        {
            public ModbusFault(byte code)
            {
                Code = code;
            }

            public byte Code { get; private set; }
        }
    }
}
