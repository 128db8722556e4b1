/*
 * Builds the request payloads sent to central controllers during a remote upgrade. Each concrete
 * message fills a byte array and wraps it in an RcPayload with the shared function code and two
 * zero arguments. The base class writes uint and ushort values into those arrays at given offsets,
 * always little-endian.
 */
using System;

namespace GARDERA.DRALAVIA.RemoteUpgrading
{
    /// <summary>
    /// 表示集中控制器远程升级中代表可以下发给集中控制器的请求数据的消息体的抽象类实现。
    /// </summary>
    public abstract class UpgradingRequestMessage : RcRequestMessage
    {
        protected const byte FuncCode = 0x87;

        /// <summary>
        /// Overwrites four bytes of the array starting at startIndex. The caller must leave room,
        /// or Array.Copy throws.
        /// </summary>
        protected void WriteValue(uint value, byte[] bytes, int startIndex)
        {
            byte[] buffer = GetBytes(value);
            Array.Copy(buffer, 0, bytes, startIndex, buffer.Length);
        }

        protected void WriteValue(ushort value, byte[] bytes, int startIndex)
        {
            byte[] buffer = GetBytes(value);
            Array.Copy(buffer, 0, bytes, startIndex, buffer.Length);
        }

        /// <summary>
        /// BitConverter follows the machine's byte order, so the bytes are reversed only on a
        /// big-endian machine. For example, 0x12345678 is always written as 78 56 34 12.
        /// </summary>
        private byte[] GetBytes(uint value, bool isLittleEndian = true)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian != isLittleEndian)
            {
                Array.Reverse(bytes);
            }
            return bytes;
        }

        private byte[] GetBytes(ushort value, bool isLittleEndian = true)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian != isLittleEndian)
            {
                Array.Reverse(bytes);
            }
            return bytes;
        }
    }

    public class StartUpgradingMessage : UpgradingRequestMessage
    {
        public StartUpgradingMessage(uint firmwareSize, uint firmwareCrc)
        {
            // Ten bytes: the first two stay zero, the size fills bytes 2 to 5 and the CRC fills
            // bytes 6 to 9.
            byte[] data = new byte[10];
            WriteValue(firmwareSize, data, 2);
            WriteValue(firmwareCrc, data, 6);
            Payload = new RcPayload(FuncCode, 0, 0, data);
        }
    }

    public class FectchDeviceVersionMessage : UpgradingRequestMessage
    {
        public FectchDeviceVersionMessage()
        {
            byte[] data = new byte[2];
            data[0] = 0;
            data[1] = 2;
            Payload = new RcPayload(FuncCode, 0, 0, data);
        }
    }

    public class DeliverFirmwarePacketMessage : UpgradingRequestMessage
    {
        public DeliverFirmwarePacketMessage(FirmwarePacketData data)
        {
            // A nine-byte header followed by the packet bytes. The offsets 1, 3, 5 and 9 leave two
            // bytes each for the count and the number and four bytes for the size.
            byte[] b = new byte[9 + data.PacketSize];
            b[0] = 1;
            WriteValue(data.PacketTotalCount, b, 1);
            WriteValue(data.PacketNum, b, 3);
            WriteValue(data.PacketSize, b, 5);
            // Copies PacketSize bytes from the start of PacketsData, so that array must hold at
            // least that many bytes.
            Array.Copy(data.PacketsData, 0, b, 9, data.PacketSize);
            Payload = new RcPayload(FuncCode, 0, 0, b);
        }
    }
}
