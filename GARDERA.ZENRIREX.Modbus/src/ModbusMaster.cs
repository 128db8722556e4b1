/*
 * Turns each public call into a request PDU of function code and big-endian fields, and sends it
 * through the transport. The transport frames it as RTU or TCP and hands back the response PDU,
 * function code first. Read responses are checked against the byte count the request implies.
 * Write responses must equal the leading bytes of the request. These checks run after
 * UnicastMessage has returned, so a FormatException or IOException they raise is not retried by
 * the transport. Disposing the master disposes its transport.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace GARDERA.ZENRIREX.Modbus
{
    /// <summary>
    /// Builds the request PDUs, sends them through the transport and decodes the responses.
    /// </summary>
    public abstract class ModbusMaster : IModbusMaster
    {
        /// <summary>
        /// Owned by the master: Dispose disposes it and sets it to null, after which Transport
        /// returns null.
        /// </summary>
        private ModbusTransport _transport;

        internal ModbusMaster(ModbusTransport transport)
        {
            _transport = transport;
        }

        public ModbusTransport Transport
        {
            get { return _transport; }
        }

        public ushort[] ReadHoldingRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints, CancellationToken token)
        {
            // Holding and extended reads share one layout and differ only in the function code.
            return ReadRegisters(ModbusFunctionCodes.ReadHoldingRegisters, slaveAddress, startAddress, numberOfPoints, token);
        }

        public ushort[] ReadExtendRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints, CancellationToken token)
        {
            return ReadRegisters(ModbusFunctionCodes.ReadExtendRegisters, slaveAddress, startAddress, numberOfPoints, token);
        }

        /// <summary>
        /// One sub-request of reference type 6; the record length sent is the number of words,
        /// recordQuantity records of byteCountPerRecord bytes each.
        /// </summary>
        public byte[] ReadFileRegisters(byte slaveAddress, ushort fileNumber, ushort startRecordNumber, ushort recordQuantity, ushort byteCountPerRecord)
        {
            // The product is divided by two with the remainder dropped: 2 records of 4 bytes give
            // 4 words, and 3 bytes in all give 1 word.
            int wordCount = recordQuantity * byteCountPerRecord / 2;
            // 7 is the size of one sub-request: reference type 1 byte, file number 2, record
            // number 2 and record length 2.
            var request = new List<byte> { ModbusFunctionCodes.ReadFileRecord, 7, ModbusFunctionCodes.FileRecordReferenceType };
            AddWord(request, fileNumber);
            AddWord(request, startRecordNumber);
            AddWord(request, (ushort)wordCount);

            // This call cannot be cancelled.
            byte[] response = Transport.UnicastMessage(slaveAddress, request.ToArray(), CancellationToken.None);

            // Response: function, data length, sub-response length, reference type, words.
            if (response.Length != 4 + wordCount * 2 || response[1] != response.Length - 2 || response[2] != wordCount * 2 + 1)
            {
                throw new FormatException(string.Format(CultureInfo.InvariantCulture,
                    "File record response holds {0} bytes, expected {1} words.", response.Length, wordCount));
            }

            // Skips the function code and the data length.
            return response.Skip(2).ToArray();
        }

        public void WriteMultipleRegisters(byte slaveAddress, ushort startAddress, ushort[] data)
        {
            WriteRegisters(ModbusFunctionCodes.WriteMultipleRegisters, slaveAddress, startAddress, data);
        }

        public void WriteExtendRegisters(byte slaveAddress, ushort startAddress, ushort[] data)
        {
            WriteRegisters(ModbusFunctionCodes.WriteExtendRegisters, slaveAddress, startAddress, data);
        }

        /// <summary>
        /// ON is sent as FF 00 and OFF as 00 00; the slave echoes the request.
        /// </summary>
        public void WriteSingleCoil(byte slaveAddress, ushort coilAddress, bool value)
        {
            var request = new List<byte> { ModbusFunctionCodes.WriteSingleCoil };
            AddWord(request, coilAddress);
            AddWord(request, (ushort)(value ? 0xFF00 : 0x0000));
            byte[] requestPdu = request.ToArray();

            byte[] response = Transport.UnicastMessage(slaveAddress, requestPdu, CancellationToken.None);
            // 5 bytes are function, coil address and value, so the whole request must come back.
            ValidateEcho(requestPdu, response, 5);
        }

        /// <summary>
        /// One sub-request of reference type 6 holding all words; the slave echoes the request.
        /// </summary>
        public void WriteFileRegisters(byte slaveAddress, ushort fileNumber, ushort startRecordNumber, ushort[] data, ushort byteCountPerRecord)
        {
            // The byte count is the 7 sub-request header bytes plus two per data word; the record
            // length sent is data.Length words.
            var request = new List<byte> { ModbusFunctionCodes.WriteFileRecord, (byte)(7 + data.Length * 2), ModbusFunctionCodes.FileRecordReferenceType };
            AddWord(request, fileNumber);
            AddWord(request, startRecordNumber);
            AddWord(request, (ushort)data.Length);
            request.AddRange(ModbusUtility.HostUInt16ToNetworkBytes(data));
            byte[] requestPdu = request.ToArray();

            byte[] response = Transport.UnicastMessage(slaveAddress, requestPdu, CancellationToken.None);
            // The entire request, data included, must be echoed.
            ValidateEcho(requestPdu, response, requestPdu.Length);
        }

        public void BroadcastWriteMultipleRegisters(ushort startAddress, ushort[] data)
        {
            // No response comes, so nothing is validated, and the call returns once the frame is
            // written.
            Transport.BroadcastMessage(BuildWriteRegistersRequest(ModbusFunctionCodes.WriteMultipleRegisters, startAddress, data));
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The field becomes null, and DisposableUtility returns at once on null, so a
                // second Dispose does nothing.
                DisposableUtility.Dispose(ref _transport);
            }
        }

        private ushort[] ReadRegisters(byte functionCode, byte slaveAddress, ushort startAddress, ushort numberOfPoints, CancellationToken token)
        {
            var request = new List<byte> { functionCode };
            AddWord(request, startAddress);
            AddWord(request, numberOfPoints);

            byte[] response = Transport.UnicastMessage(slaveAddress, request.ToArray(), token);
            // Length is tested first so response[1] exists. For 3 registers the PDU must be 03 06
            // followed by 6 bytes, 8 in all.
            if (response.Length < 2 || response[1] != numberOfPoints * 2 || response.Length != 2 + numberOfPoints * 2)
            {
                throw new FormatException(string.Format(CultureInfo.InvariantCulture,
                    "Register response holds {0} bytes, expected {1} registers.", response.Length, numberOfPoints));
            }

            // Pairs from offset 2 become ushort values, high byte first.
            return ModbusUtility.NetworkBytesToHostUInt16(response, 2, numberOfPoints * 2);
        }

        /// <summary>
        /// The slave answers a register write with the start address and the quantity written.
        /// </summary>
        private void WriteRegisters(byte functionCode, byte slaveAddress, ushort startAddress, ushort[] data)
        {
            byte[] requestPdu = BuildWriteRegistersRequest(functionCode, startAddress, data);
            byte[] response = Transport.UnicastMessage(slaveAddress, requestPdu, CancellationToken.None);
            // Only function, start address and quantity are echoed; the byte count and data are
            // not.
            ValidateEcho(requestPdu, response, 5);
        }

        private static byte[] BuildWriteRegistersRequest(byte functionCode, ushort startAddress, ushort[] data)
        {
            var request = new List<byte> { functionCode };
            AddWord(request, startAddress);
            AddWord(request, (ushort)data.Length);
            request.Add((byte)(data.Length * 2));
            request.AddRange(ModbusUtility.HostUInt16ToNetworkBytes(data));
            return request.ToArray();
        }

        private static void ValidateEcho(byte[] requestPdu, byte[] response, int length)
        {
            // Take(length) lets the request be longer than the echo, but the response must be
            // exactly length bytes.
            if (response.Length != length || !response.SequenceEqual(requestPdu.Take(length)))
            {
                throw new IOException("Write response does not echo the request.");
            }
        }

        private static void AddWord(List<byte> bytes, ushort value)
        {
            // High byte first: 0x1234 is added as 12 34.
            bytes.Add((byte)(value >> 8));
            bytes.Add((byte)value);
        }
    }
}
