using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GARDERA.ZENRIREX.Modbus.Server
{
    /// <summary>
    /// The frame of the device link: 68 L L 68 AFN DATA CS 16, with L the little-endian length of
    /// AFN and DATA and CS their byte sum.
    /// </summary>
    internal class QualatiaFrame
    {
        /// <summary>Confirmation; for a file packet, DATA is the packet index.</summary>
        public const byte Confirm = 0x00;

        /// <summary>Link: login and heartbeat of the device, DATA is its id in ASCII.</summary>
        public const byte Link = 0x02;

        /// <summary>File transfer: packet index, packet count (both 16-bit little-endian), bytes.</summary>
        public const byte FileTransfer = 0x0F;

        /// <summary>Data forwarding: DATA is a Modbus RTU frame.</summary>
        public const byte DataForwarding = 0x10;

        public QualatiaFrame(byte afn, byte[] data)
        {
            Afn = afn;
            Data = data;
        }

        public byte Afn { get; private set; }

        public byte[] Data { get; private set; }

        public byte[] ToBytes()
        {
            int length = Data.Length + 1;
            var frame = new List<byte> { 0x68, (byte)length, (byte)(length >> 8), 0x68, Afn };
            frame.AddRange(Data);
            frame.Add((byte)(Afn + Data.Sum(b => b)));
            frame.Add(0x16);
            return frame.ToArray();
        }

        /// <summary>
        /// Reads one frame; a bad start, checksum or end raises IOException.
        /// </summary>
        public static QualatiaFrame Read(Stream stream)
        {
            byte[] head = ReadExactly(stream, 4);
            if (head[0] != 0x68 || head[3] != 0x68)
            {
                throw new IOException("Invalid frame start " + BitConverter.ToString(head) + ".");
            }

            int length = head[1] | (head[2] << 8);
            byte[] body = ReadExactly(stream, length + 2);
            byte checksum = (byte)body.Take(length).Sum(b => b);
            if (body[length] != checksum || body[length + 1] != 0x16)
            {
                throw new IOException("Invalid frame checksum or end.");
            }

            return new QualatiaFrame(body[0], body.Skip(1).Take(length - 1).ToArray());
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n == 0)
                {
                    throw new EndOfStreamException("The device closed the link.");
                }
                read += n;
            }
            return buffer;
        }
    }
}
