using System;
using System.Collections.Generic;

namespace GARDERA.DRALAVIA.RemoteUpgrading
{
    /// <summary>
    /// The body of one RC message on the broker: function code, sequence number and error code
    /// (little-endian 16-bit words), then the data: [func][seq lo][seq hi][err lo][err hi][data...].
    /// </summary>
    public class RcPayload
    {
        private const int HeaderLength = 5;

        public RcPayload(byte funcCode, ushort sequence, ushort errorCode, byte[] data)
        {
            FuncCode = funcCode;
            Sequence = sequence;
            ErrorCode = errorCode;
            Data = data ?? new byte[0];
        }

        public byte FuncCode { get; private set; }

        public ushort Sequence { get; private set; }

        public ushort ErrorCode { get; private set; }

        public byte[] Data { get; private set; }

        public byte[] ToBytes()
        {
            var bytes = new byte[HeaderLength + Data.Length];
            bytes[0] = FuncCode;
            bytes[1] = (byte)Sequence;
            bytes[2] = (byte)(Sequence >> 8);
            bytes[3] = (byte)ErrorCode;
            bytes[4] = (byte)(ErrorCode >> 8);
            Array.Copy(Data, 0, bytes, HeaderLength, Data.Length);
            return bytes;
        }

        /// <summary>
        /// Null when the message is too short to hold the header.
        /// </summary>
        public static RcPayload FromBytes(byte[] bytes)
        {
            if (bytes == null || bytes.Length < HeaderLength)
            {
                return null;
            }
            var data = new byte[bytes.Length - HeaderLength];
            Array.Copy(bytes, HeaderLength, data, 0, data.Length);
            return new RcPayload(bytes[0], (ushort)(bytes[1] | bytes[2] << 8), (ushort)(bytes[3] | bytes[4] << 8), data);
        }
    }

    /// <summary>
    /// A request sent to a device.
    /// </summary>
    public abstract class RcRequestMessage
    {
        protected RcPayload Payload { get; set; }

        public byte[] ToBytes()
        {
            return Payload.ToBytes();
        }
    }

    /// <summary>
    /// Answer to FectchDeviceVersionMessage: data {00 02, count, count x (type u8, version u32)}.
    /// </summary>
    public class ReportDeviceVersionMessage
    {
        public IEnumerable<DeviceVersionInfo> VersionInfos { get; set; }
    }

    /// <summary>
    /// Answer to StartUpgradingMessage: data {00 00, packet size u32, first packet to send u16},
    /// the packet number 1-based, past 1 when the device already holds the start of this firmware.
    /// </summary>
    public class ReportFirmwarePacketInfoMessage
    {
        public uint PacketSize { get; set; }

        public ushort StartPacketNum { get; set; }
    }

    /// <summary>
    /// Answer to DeliverFirmwarePacketMessage: data {01, total u16, packet number u16}.
    /// </summary>
    public class DeviceFirmwarePacketAckMessage
    {
        public ushort TotalPacketCount { get; set; }

        public ushort ReceivedPacketNum { get; set; }
    }

    /// <summary>
    /// Sent by the device on its own: data {00 03, state u8, result code i32, appendix i32}.
    /// </summary>
    public class ReportUpgradingStatusMessage
    {
        public byte State { get; set; }

        public int ResultCode { get; set; }

        public int Appendix { get; set; }
    }

    internal static class RcResponseParser
    {
        private const byte UpgradingFuncCode = 0x87;

        /// <summary>
        /// The reply message the payload holds, or null for anything else.
        /// </summary>
        public static object Parse(RcPayload payload)
        {
            if (payload == null || payload.FuncCode != UpgradingFuncCode || payload.Data.Length < 2)
            {
                return null;
            }
            byte[] data = payload.Data;
            if (data[0] == 1 && data.Length >= 5)
            {
                return new DeviceFirmwarePacketAckMessage
                {
                    TotalPacketCount = (ushort)ReadValue(data, 1, 2),
                    ReceivedPacketNum = (ushort)ReadValue(data, 3, 2)
                };
            }
            if (data[0] != 0)
            {
                return null;
            }
            switch (data[1])
            {
                case 0:
                    if (data.Length < 8)
                    {
                        return null;
                    }
                    return new ReportFirmwarePacketInfoMessage
                    {
                        PacketSize = ReadValue(data, 2, 4),
                        StartPacketNum = (ushort)ReadValue(data, 6, 2)
                    };
                case 2:
                    var infos = new List<DeviceVersionInfo>();
                    int count = data.Length > 2 ? data[2] : 0;
                    for (int i = 0; i < count && 3 + i * 5 + 5 <= data.Length; i++)
                    {
                        infos.Add(new DeviceVersionInfo { Type = data[3 + i * 5], Version = (int)ReadValue(data, 4 + i * 5, 4) });
                    }
                    return new ReportDeviceVersionMessage { VersionInfos = infos };
                case 3:
                    if (data.Length < 11)
                    {
                        return null;
                    }
                    return new ReportUpgradingStatusMessage
                    {
                        State = data[2],
                        ResultCode = (int)ReadValue(data, 3, 4),
                        Appendix = (int)ReadValue(data, 7, 4)
                    };
                default:
                    return null;
            }
        }

        private static uint ReadValue(byte[] data, int startIndex, int length)
        {
            uint value = 0;
            for (int i = length - 1; i >= 0; i--)
            {
                value = value << 8 | data[startIndex + i];
            }
            return value;
        }
    }
}
