/*
 * Frames each request PDU with an MBAP header carrying a running transaction id, and reads a
 * response as a six-byte header followed by the body it announces. The base transport calls
 * BuildMessageFrame from Write and then ReadResponse, both inside UnicastMessage's lock, so
 * _transactionId links each response to the request just sent. Every received byte is also
 * reported as an RX packet.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace GARDERA.ZENRIREX.Modbus
{
    /// <summary>
    /// Transport for Modbus TCP frames: the MBAP header (transaction id, protocol 0, length,
    /// unit id) followed by the PDU.
    /// </summary>
    public class ModbusIpTransport : ModbusTransport
    {
        private ushort _transactionId;

        internal ModbusIpTransport(IStreamResource streamResource)
            : base(streamResource)
        {
        }

        internal override byte[] BuildMessageFrame(byte slaveAddress, byte[] pdu)
        {
            // The id is raised before use, so the first frame carries 1, and it wraps from 65535
            // to 0; ReadResponse expects this same value.
            _transactionId++;
            var frame = new List<byte>(pdu.Length + 7);
            frame.Add((byte)(_transactionId >> 8));
            frame.Add((byte)_transactionId);
            frame.Add(0);
            frame.Add(0);
            // The length counts the unit id plus the PDU: a 5-byte read request gives 6, so the
            // frame starts 00 01 00 00 00 06 01 03.
            frame.Add((byte)((pdu.Length + 1) >> 8));
            frame.Add((byte)(pdu.Length + 1));
            frame.Add(slaveAddress);
            frame.AddRange(pdu);
            return frame.ToArray();
        }

        /// <summary>
        /// A reply to an older transaction (late after a retry) is dropped and the next frame read.
        /// </summary>
        internal override byte[] ReadResponse(byte slaveAddress)
        {
            while (true)
            {
                var log = new List<byte>();
                try
                {
                    // Transaction id, protocol id and length; the unit id is the first byte of the
                    // rest.
                    byte[] header = Read(6, log);
                    ushort transactionId = (ushort)((header[0] << 8) | header[1]);
                    int length = (header[4] << 8) | header[5];
                    // An IOException here is retried by UnicastMessage like any other transport
                    // failure.
                    if (length < 2 || length > 254)
                    {
                        throw new IOException(string.Format(CultureInfo.InvariantCulture, "Invalid MBAP length {0}.", length));
                    }

                    byte[] rest = Read(length, log);
                    if (transactionId == _transactionId)
                    {
                        // Drops the unit id, which is not compared with slaveAddress.
                        return rest.Skip(1).ToArray();
                    }

                    // A wrapped difference of 1 to 0x7FFF marks an older reply, and the loop reads
                    // the next frame. With expected 5, id 3 gives 2 and is dropped, while id 7
                    // gives 65534 and throws. With expected 1, id 65535 gives 2 and is dropped.
                    if ((ushort)(_transactionId - transactionId) > 0x7FFF)
                    {
                        throw new IOException(string.Format(CultureInfo.InvariantCulture,
                            "Response transaction id does not match request. Expected {0}, received {1}.", _transactionId, transactionId));
                    }
                }
                finally
                {
                    // Runs for dropped frames and for partial reads that threw too.
                    if (log.Count > 0)
                    {
                        OnTransferredPackets(log.ToArray(), false);
                    }
                }
            }
        }
    }
}
