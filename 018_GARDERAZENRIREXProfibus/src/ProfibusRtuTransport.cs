/*
 * Reads and writes Profibus frames over a stream resource. Incoming frames are built up from their
 * start byte: an SD2 frame is read as a 3-byte header and then a body whose size comes from the
 * header, and an SD5 frame is just the single start byte. Every byte goes through the counting
 * Read helper, which also copies it into a 512-byte log buffer; ReadResponse passes that buffer to
 * OnTransferredPackets. Parsing and the checksum test then run through CreateResponse in the
 * serial base class, which calls ChecksumsMatch here.
 */
using System;
using System.IO;
using System.Linq;
using System.Globalization;
using GARDERA.ZENRIREX.Profibus.Properties;

namespace GARDERA.ZENRIREX.Profibus
{
    /// <summary>
    /// Transport for a RTU Profibus serial slave/master
    /// </summary>
    public class ProfibusRtuTransport : ProfibusSerialTransport
    {
        internal ProfibusRtuTransport(IStreamResource streamResource)
            : base(streamResource)
        {
        }

        /// <summary>
        /// Read fixed any number of bytes from the stream.
        /// </summary>
        /// <param name="count">the number of bytes to read</param>
        /// <param name="logBytes">日志用的消息字节流</param>
        /// <returns></returns>
        public virtual byte[] Read(int count, byte[] logBytes, ref int logBytesTotalLen)
        {
            var buffer = new byte[count];
            int numBytes = 0, totalNumBytes = 0;
            try
            {
                // Loops until count bytes have arrived. Each empty read adds ReadTimeout to an
                // idle total, and any read that returns bytes resets it. With ReadTimeout 100 and
                // ReadHeaderTimeout 1000, the eleventh empty read in a row (total 1100) throws.
                while (numBytes != count)
                {
                    int n = StreamResource.Read(buffer, numBytes, count - numBytes);
                    numBytes += n;
                    if (n == 0)
                    {
                        totalNumBytes += StreamResource.ReadTimeout;
                        if (totalNumBytes > StreamResource.ReadHeaderTimeout)
                        {
                            throw new TimeoutException("读数据无响应");
                        }
                    }
                    else
                    {
                        totalNumBytes = 0;
                    }
                }
            }
            finally
            {
                // Runs even when the timeout throws, so partly received bytes still reach the log.
                // The caller's buffer must have room past logBytesTotalLen, or Array.Copy throws.
                Array.Copy(buffer, 0, logBytes, logBytesTotalLen, numBytes);
                logBytesTotalLen += numBytes;
            }
            return buffer;
        }

        /// <summary>
        /// <see cref="ProfibusTransport.BuildMessageFrame"/>
        /// </summary>
        internal override byte[] BuildMessageFrame(IProfibusMessage message)
        {
            var messageFrame = message.MessageFrame;
            return messageFrame.ToArray();
        }

        /// <summary>
        /// <see cref="ProfibusSerialTransport.ChecksumsMatch"/>
        /// </summary>
        internal override bool ChecksumsMatch(IProfibusMessage message, byte[] messageFrame)
        {
            // Compares the byte just before the end marker with a checksum recomputed over the
            // parsed message's DataFrame: addresses, function code, register codes and data.
            return messageFrame[messageFrame.Length - 2] == ProfibusUtility.CalculateCheckSum(message.DataFrame, 0, message.DataFrame.Length);
        }

        /// <summary>
        /// Read response of T message from the stream.
        /// </summary>
        internal override IProfibusMessage ReadResponse<T>()
        {
            byte[] verificationBuffer = new byte[512];
            int totalLen = 0;
            byte[] responseMessage = null;

            #region 前置验证
            try
            {
                byte[] sdBytes = Read(1, verificationBuffer, ref totalLen); //帧起始字符
                if (sdBytes[0] == ProfibusConstants.SD2Code)
                {
                    // The header after the start byte is the length, the repeated length and the
                    // repeated start byte. The body is the length plus 2 bytes for the checksum
                    // and end marker, so length 11 gives 13 body bytes and a 17-byte frame.
                    byte[] lenHeadBytes = Read(3, verificationBuffer, ref totalLen); //预备两字节表示长度
                    byte[] dataBytes = Read(lenHeadBytes[0] + 2, verificationBuffer, ref totalLen);

                    var head = sdBytes.Concat(lenHeadBytes).ToArray();
                    responseMessage = head.Concat(dataBytes).ToArray();
                }
                else if (sdBytes[0] == ProfibusConstants.SD5Code)
                {
                    responseMessage = sdBytes;
                }
                else
                {
                    var invalidResponseMessage = string.Format(
                   CultureInfo.InvariantCulture,
                   "Recieve Invalid Response: {0}", string.Join(", ", sdBytes));
                    // Any other start byte ends the read here, and the finally block below still
                    // logs that byte.
                    throw new IOException(invalidResponseMessage);
                }

                return CreateResponse<T>(responseMessage);
            }
            finally
            {
                // Logs exactly the bytes read, whether the frame parsed, timed out or failed its
                // checksum.
                var logBytes = new byte[totalLen];
                if (totalLen > 0)
                {
                    Array.Copy(verificationBuffer, 0, logBytes, 0, totalLen);
                }

                this.OnTransferredPackets(logBytes, false);
            }
            #endregion
        }

        /// <summary>
        /// <see cref="ProfibusTransport.ReadRequest"/>
        /// </summary>
        internal override byte[] ReadRequest()
        {
            byte[] verificationBuffer = new byte[512];
            int totalLen = 0;
            byte[] messageFrame = null;

            // Uses the same SD2 framing as ReadResponse. Any other start byte, SD5 included, makes
            // this return null.
            byte[] sdBytes = Read(1, verificationBuffer, ref totalLen); //帧起始字符

            if (sdBytes[0] == ProfibusConstants.SD2Code)
            {
                byte[] lenHeadBytes = Read(3, verificationBuffer, ref totalLen); //预备两字节表示长度
                byte[] dataBytes = Read(lenHeadBytes[0] + 2, verificationBuffer, ref totalLen);

                var head = sdBytes.Concat(lenHeadBytes).ToArray();
                messageFrame = head.Concat(dataBytes).ToArray();
            }
            return messageFrame;
        }
    }
}
