using System;

namespace GARDERA.ZENRIREX.Modbus
{
    /// <summary>
    /// Utility class for library methods that are used by multiple types.
    /// </summary>
    public static class ModbusUtility
    {
        /// <summary>
        /// Calculates the Modbus CRC-16 (polynomial 0xA001, initial value 0xFFFF).
        /// </summary>
        /// <param name="data">Data to calculate the CRC of.</param>
        /// <returns>The CRC as two bytes, low byte first, as it goes on the wire.</returns>
        public static byte[] CalculateCrc(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            ushort crc = 0xFFFF;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int bit = 0; bit < 8; bit++)
                {
                    bool lsb = (crc & 0x0001) != 0;
                    crc >>= 1;
                    if (lsb)
                    {
                        crc ^= 0xA001;
                    }
                }
            }

            return BitConverter.GetBytes(crc);
        }

        /// <summary>
        /// Converts big-endian byte pairs to words; for example bytes 12 34 become 0x1234.
        /// </summary>
        public static ushort[] NetworkBytesToHostUInt16(byte[] networkBytes, int offset, int count)
        {
            if (count % 2 != 0)
            {
                throw new FormatException("networkBytes must have an even number of bytes.");
            }

            var data = new ushort[count / 2];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = (ushort)((networkBytes[offset + i * 2] << 8) | networkBytes[offset + i * 2 + 1]);
            }
            return data;
        }

        /// <summary>
        /// Converts words to big-endian byte pairs.
        /// </summary>
        public static byte[] HostUInt16ToNetworkBytes(ushort[] data)
        {
            var bytes = new byte[data.Length * 2];
            for (int i = 0; i < data.Length; i++)
            {
                bytes[i * 2] = (byte)(data[i] >> 8);
                bytes[i * 2 + 1] = (byte)data[i];
            }
            return bytes;
        }
    }
}
