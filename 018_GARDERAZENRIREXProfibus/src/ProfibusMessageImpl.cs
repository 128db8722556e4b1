using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

namespace GARDERA.ZENRIREX.Profibus
{
    /// <summary>
    /// Implementation of the Profibus message protocol
    /// </summary>
    internal sealed class ProfibusMessageImpl
    {
        public ProfibusMessageImpl()
        {
        }

        /// <summary>
        /// Null until a message type sets it; typed ByteCount getters call Value and throw while it
        /// is unset.
        /// </summary>
        public byte? ByteCount { get; set; }

        /// <summary>
        /// Gets/sets whether this is an exception response or not
        /// </summary>
        public byte? ExceptionCode { get; set; }

        /// <summary>
        /// <see cref="ProfibusMessage.SdCode"/>
        /// </summary>
        public byte SdCode { get; set; }

        /// <summary>
        /// <see cref="ProfibusMessage.DestAddress"/>
        /// </summary>
        public byte DestAddress { get; set; }

        /// <summary>
        /// <see cref="ProfibusMessage.SourceAddress"/>
        /// </summary>
        public byte SourceAddress { get; set; }

        /// <summary>
        /// <see cref="ProfibusMessage.FunctionCode"/>
        /// </summary>
        public byte FunctionCode { get; set; }

        /// <summary>
        /// Slave function area code.
        /// </summary>
        /// <remarks>
        /// Not all messages include the start address; mostly only messages used to handle data items.
        /// </remarks>
        public ushort? RegisterFc { get; set; }

        /// <summary>
        /// <see cref="ProfibusMessage.RegisterId"/>
        /// </summary>
        public ushort? RegisterId { get; set; }

        /// <summary>
        /// <see cref="ProfibusMessage.Data"/>
        /// </summary>
        public IProfibusMessageDataCollection Data { get; set; }

        /// <summary>
        /// Gets the Profibus MessageFrame, which represents the actual bytes that need to be sent to the slave/master
        /// </summary>
        public byte[] MessageFrame
        {
            get
            {
                List<byte> frame = new List<byte>();

                switch (SdCode)
                {
                    case ProfibusConstants.SD2Code:
                        frame.Add(DestAddress);
                        frame.Add(SourceAddress);
                        frame.Add(FunctionCode);

                        // Register words are written big-endian; a null value leaves them out and
                        // shortens the frame and length by two bytes each.
                        if (RegisterFc != null)
                            frame.AddRange(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((Int16)RegisterFc)));

                        if (RegisterId != null)
                            frame.AddRange(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((Int16)RegisterId)));

                        if (Data != null)
                            frame.AddRange(Data.NetworkBytes);

                        // SD2Len counts only destination, source, function code, the optional
                        // register words and data; e.g. 3 + 2 + 2 + 4 data bytes gives 11, written
                        // twice in the header.
                        byte SD2Len = (byte)(frame.Count);
                        // Each Insert at 0 pushes earlier ones right, so the header ends as SD,
                        // length, length in that order.
                        frame.Insert(0, SD2Len); frame.Insert(0, SD2Len); frame.Insert(0, SdCode); //添加PDU索引

                        // Index 3 falls after SD and both length bytes, so the start code is
                        // repeated before the destination address.
                        frame.Insert(3, SdCode); //添加SD2

                        // The checksum starts at index 4, after the four header bytes, and covers
                        // exactly SD2Len bytes, so the header and repeated start code are left
                        // out.
                        frame.Add(ProfibusUtility.CalculateCheckSum(frame.ToArray(), 4, SD2Len)); //添加SUM
                        frame.Add(0x16); //添加结束符
                        break;
                    // An SD5 frame is the single start code byte with no addresses, length or
                    // checksum.
                    case ProfibusConstants.SD5Code:
                        frame.Insert(0, SdCode);
                        break;
                }
                return frame.ToArray();
            }
        }

        /// <summary>
        /// Gets the Profibus DataFrame, which represents the actual bytes that st the slave/master will see
        /// </summary>
        public byte[] DataFrame
        {
            // Holds the same fields as the SD2 body of MessageFrame, with no header, checksum or
            // end byte, so a checksum over it can be compared to the received one; for SD5 it is
            // empty.
            get
            {
                List<byte> frame = new List<byte>();

                switch (SdCode)
                {
                    case ProfibusConstants.SD2Code:
                        frame.Add(DestAddress);
                        frame.Add(SourceAddress);
                        frame.Add(FunctionCode);

                        if (RegisterFc != null)
                            frame.AddRange(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((Int16)RegisterFc)));

                        if (RegisterId != null)
                            frame.AddRange(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((Int16)RegisterId)));

                        if (Data != null)
                            frame.AddRange(Data.NetworkBytes);

                        break;
                }

                return frame.ToArray();
            }
        }
    }
}
