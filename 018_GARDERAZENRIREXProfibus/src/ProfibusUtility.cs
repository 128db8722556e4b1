using System;
using System.Net;
using System.Diagnostics.CodeAnalysis;
using GARDERA.ZENRIREX.Profibus.Properties;

namespace GARDERA.ZENRIREX.Profibus
{
    /// <summary>
    /// Utility class for library methods that are used by multiple types.
    /// </summary>
    public static class ProfibusUtility
    {
        /// <summary>
        /// Converts Network Bytes to Host Uint16.
        /// </summary>
        /// <param name="networkBytes">Network Bytes to convert.</param>
        /// <returns>An array of <see cref="ushort" /> values.</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "1", Justification = "CodeContracts will handle this")]
        public static ushort[] NetworkBytesToHostUInt16(this byte[] networkBytes)
        {
            if (networkBytes == null)
            {
                throw new ArgumentNullException("invalid hex networkBytes");
            }
            // Odd lengths are rejected rather than dropping the last byte.
            if (networkBytes.Length % 2 != 0)
            {
                throw new FormatException(Resources.NetworkBytesNotEven);
            }

            ushort[] data = new ushort[networkBytes.Length / 2];

            for (int i = 0; i < data.Length; i++)
            {
                // Each pair is read big-endian. For example, bytes 12 34 become 0x1234.
                data[i] = (ushort)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(networkBytes, i * 2));
            }

            return data;
        }

        /// <summary>
        /// Calculates checksum
        /// </summary>
        /// <param name="data">Data to calculate on.</param>
        /// <param name="start">Offset in the array to begin at.</param>
        /// <param name="len">Length of the data to include in the checksum.</param>
        /// <returns>Calculated checksum.</returns>
        public static byte CalculateCheckSum(byte[] data, int start, int len)
        {
            // The sum is kept in an int, so no overflow occurs for data arrays of normal size.
            int sum = 0;

            for (int i = start; i < start + len; i++)
            {
                sum += data[i];
            }

            data = BitConverter.GetBytes(sum);
            // Only the low byte is kept, so the result is the sum modulo 256. For example, 0x68 +
            // 0xA0 = 0x108 gives 0x08. This relies on BitConverter being little-endian.
            return data[0];
        }
    }
}
