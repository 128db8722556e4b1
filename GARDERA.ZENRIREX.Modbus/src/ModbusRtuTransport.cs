/*
 * Frames each request as slave address, PDU and CRC. RTU frames carry no length field, so it reads
 * a response by working out how many bytes remain from the function code and, for some codes, a
 * byte count. All received bytes collect in one log, which then serves as the whole frame for the
 * CRC and address checks and for the RX packet event. The base transport calls these methods from
 * Write and from UnicastMessage.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace GARDERA.ZENRIREX.Modbus
{
    /// <summary>
    /// Transport for Modbus RTU frames: slave address, PDU, CRC-16 low byte first.
    /// </summary>
    public class ModbusRtuTransport : ModbusTransport
    {
        internal ModbusRtuTransport(IStreamResource streamResource)
            : base(streamResource)
        {
        }

        internal override byte[] BuildMessageFrame(byte slaveAddress, byte[] pdu)
        {
            var frame = new List<byte>(pdu.Length + 3);
            frame.Add(slaveAddress);
            frame.AddRange(pdu);
            // The CRC covers the address and the PDU, in the byte order CalculateCrc returns.
            frame.AddRange(ModbusUtility.CalculateCrc(frame.ToArray()));
            return frame.ToArray();
        }

        /// <summary>
        /// Reads a response whose length follows from its function code, checks the CRC and the
        /// slave address, and returns the PDU.
        /// </summary>
        internal override byte[] ReadResponse(byte slaveAddress)
        {
            var log = new List<byte>();
            try
            {
                // Slave address and function code.
                byte[] head = Read(2, log);
                byte functionCode = head[1];
                // The bytes still to come, CRC included.
                int remaining;
                if ((functionCode & 0x80) != 0)
                {
                    // An exception response is one exception code byte plus the CRC.
                    remaining = 1 + 2;
                }
                else
                {
                    switch (functionCode)
                    {
                        case ModbusFunctionCodes.ReadHoldingRegisters:
                        case ModbusFunctionCodes.ReadExtendRegisters:
                        case ModbusFunctionCodes.ReadFileRecord:
                        case ModbusFunctionCodes.WriteFileRecord:
                            // The byte count tells how much follows. Reading 2 registers gives 01
                            // 03 04, then 4 data bytes and 2 CRC bytes, so 6 remain.
                            remaining = Read(1, log)[0] + 2;
                            break;
                        case ModbusFunctionCodes.WriteSingleCoil:
                        case ModbusFunctionCodes.WriteMultipleRegisters:
                        case ModbusFunctionCodes.WriteExtendRegisters:
                            // Write responses have a fixed 4 bytes after the function code, plus
                            // the CRC.
                            remaining = 4 + 2;
                            break;
                        default:
                            // Without a known layout the frame length cannot be found.
                            // UnicastMessage retries this IOException.
                            throw new IOException(string.Format(CultureInfo.InvariantCulture,
                                "Received response with unsupported function code {0}.", functionCode));
                    }
                }

                // The returned array is not needed, since the bytes are already in the log.
                Read(remaining, log);

                byte[] frame = log.ToArray();
                // The CRC covers everything but the last two bytes, which are compared one by one.
                byte[] crc = ModbusUtility.CalculateCrc(frame.Take(frame.Length - 2).ToArray());
                if (crc[0] != frame[frame.Length - 2] || crc[1] != frame[frame.Length - 1])
                {
                    throw new IOException(string.Format(CultureInfo.InvariantCulture,
                        "Checksums failed to match {0:X2}{1:X2} != {2:X2}{3:X2}.",
                        crc[0], crc[1], frame[frame.Length - 2], frame[frame.Length - 1]));
                }

                // The address is tested after the CRC, so a damaged frame is reported as a
                // checksum failure.
                if (frame[0] != slaveAddress)
                {
                    throw new IOException(string.Format(CultureInfo.InvariantCulture,
                        "Response slave address does not match request. Expected {0}, received {1}.", slaveAddress, frame[0]));
                }

                // Drops the address and the two CRC bytes: a 9-byte frame yields a 6-byte PDU.
                return frame.Skip(1).Take(frame.Length - 3).ToArray();
            }
            finally
            {
                // Runs when a read throws too, so partial frames appear in the packet trace.
                if (log.Count > 0)
                {
                    OnTransferredPackets(log.ToArray(), false);
                }
            }
        }
    }
}
