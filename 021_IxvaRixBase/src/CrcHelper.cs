/*
 * Computes a 16-bit CRC bit by bit, using the reflected 0xA001 polynomial and a 0xFFFF start
 * value.
 */
namespace IxvaRix.Base
{
    public static class CrcHelper
    {
        #region Crc校验

        /// <summary>
        /// 带crc校验
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static ushort Crc16(byte[] bytes, int length)
        {
            // Only the first length bytes are read, so length must not exceed bytes.Length. A null
            // array returns 0, and length 0 returns the 0xFFFF seed unchanged.
            ushort i,crc = 0xffff;
            if (bytes==null)
            {
                return 0;
            }
            for (i = 0; i < length; i++)
            {
                crc = (ushort)((crc) ^ bytes[i]);
                for (ushort j=0; j < 8; j++)
                {
                    if ((crc & 1) == 1)
                    {
                        crc = (ushort)((crc >> 1) ^ 0xA001);
                    }
                    else
                    {
                        crc >>= 1;
                    }
                }
            }
            return crc;
        }

        #endregion
    }
}
