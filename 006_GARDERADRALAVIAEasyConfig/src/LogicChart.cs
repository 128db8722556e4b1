/*
 * Edits and checks logic chart files held as byte arrays, following a layout description. That
 * description gives where the name sits and its encoding, the file length, the word byte order, a
 * fixed header, and where the control count, control records and CRC are. LogicChartInfo renames a
 * chart in place and replaces content from data in either byte order, swapping the bytes of each
 * 16-bit word outside the name. It also clears content while keeping the header, checks each
 * counted control's code against an allowed list, and computes, writes or verifies a CRC over all
 * bytes before the CRC position. Failed checks throw the two exception types declared here, whose
 * messages name the chart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.EasyConfig.Properties;
using GARDERA.ZENRIREX.Modbus;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 表示逻辑图文件写入异常。
    /// </summary>
    public class LogicChartFileCrcException : Exception
    {
        /// <summary>
        /// 指定逻辑图名称，创建LogicChartFileCrcException实例。
        /// </summary>
        /// <param name="chartName"></param>
        public LogicChartFileCrcException(string chartName)
            : base(string.Format(Resources.Exception_LogicChartFileCrcError, chartName))
        {
        }
    }

    /// <summary>
    /// 表示逻辑图文件包含无效控件异常。
    /// </summary>
    public class InvalidControlInLogicChartException : Exception
    {
        /// <summary>
        /// 指定逻辑图名称，创建InvalidControlInLogicChartException实例。
        /// </summary>
        /// <param name="chartName"></param>
        /// <param name="controlCode"></param>
        public InvalidControlInLogicChartException(string chartName, int controlCode)
            : base(string.Format(Resources.Exception_InvalidControlInLogicChart, chartName, controlCode))
        {
        }
    }

    /// <summary>
    /// 逻辑图信息。
    /// </summary>
    public class LogicChartInfo
    {
        /// <summary>
        /// 获取或设置逻辑图名称的信息。
        /// </summary>
        public LogicChartNameInfo NameInfo { get; set; }

        /// <summary>
        /// 获取或设置逻辑图文件的总长度。
        /// </summary>
        public int FileLength { get; set; }

        /// <summary>
        /// 获取或设置数据字节序，
        /// 0：设备字序（每字高字节在前）；1：逻辑图文件字序（每字低字节在前）。
        /// </summary>
        public int ByteOrder { get; set; }

        /// <summary>
        /// 获取或设置逻辑图文件的固定文件头内容。
        /// </summary>
        public byte[] FixedFileHeader { get; set; }

        /// <summary>
        /// 获取或设置逻辑图文件的校验信息
        /// </summary>
        public LogicChartValidationInfo ValidationInfo { get; set; }

        /// <summary>
        /// 修改逻辑图文件中记录的逻辑图名称。
        /// </summary>
        /// <param name="fileBytes">要操作的逻辑图文件内容</param>
        /// <param name="newName">新的逻辑图名称</param>
        public void RenameLogicChartFileName(byte[] fileBytes, string newName)
        {
            // The name is encoded into a zero-padded buffer of exactly NameInfo.Length bytes, and
            // the whole buffer is copied, so a shorter name also clears the rest of the old one.
            byte[] nameBytes = ObtainNameBytes(newName);
            Array.Copy(nameBytes, 0, fileBytes, NameInfo.StartIndex, NameInfo.Length);
        }

        /// <summary>
        /// 通过从dataBytes获取数据更新逻辑图文件内容。
        /// </summary>
        /// <param name="fileBytes">要操作的逻辑图文件内容</param>
        /// <param name="dataBytes">用于更新逻辑图文件的数据</param>
        /// <param name="dataByteOrder">dataBytes的数据格式</param>
        public void UpdateLogicChartFileBytes(byte[] fileBytes, byte[] dataBytes, int dataByteOrder)
        {
            // 清空数据
            Array.Clear(fileBytes, 0, fileBytes.Length);

            // 复制新数据
            int copyLength = dataBytes.Length <= fileBytes.Length ? dataBytes.Length : fileBytes.Length;
            // When the orders match the data is copied as is. Otherwise words are swapped, except
            // within the name field.
            if (dataByteOrder == this.ByteOrder)
            {
                Array.Copy(dataBytes, 0, fileBytes, 0, copyLength);
            }
            else
            {
                ChangeLogicChartFileByteOrder(fileBytes, dataBytes, copyLength, dataByteOrder);
            }

            // 确保逻辑图最后两字节内容为0，如不执行此步，
            // 编辑逻辑图文件后写入某设备时，下位机程序可能启动ReadCrcThread，会导致RS485上无限次写入逻辑图CRC
            Array.Clear(fileBytes, fileBytes.Length - 2, 2);
        }

        /// <summary>
        /// 更改逻辑图文件的字节序。
        /// </summary>
        /// <param name="fileBytes"></param>
        /// <param name="originalBytes"></param>
        /// <param name="updateLength"></param>
        /// <param name="destByteOrder"></param>
        public void ChangeLogicChartFileByteOrder(byte[] fileBytes, byte[] originalBytes, int updateLength, int destByteOrder)
        {
            // Swapping happens only for the pairs 0/1 and 1/0; any other combination leaves
            // fileBytes untouched.
            if (((destByteOrder == 0) && (ByteOrder == 1)) || ((destByteOrder == 1) && (ByteOrder == 0)))
            {
                // 修改字节序
                for (int i = 0; i < updateLength / 2; i++)
                {
                    // 名称部分的字节序不进行修改
                    if ((i >= NameInfo.StartIndex / 2) && (i < (NameInfo.StartIndex + NameInfo.Length) / 2))
                    {
                        // A word counts as part of the name when its index lies in [StartIndex/2,
                        // (StartIndex+Length)/2). With StartIndex 16 and Length 8, words 8 to 11
                        // (bytes 16–23) are copied unswapped, so the encoded text keeps its order.
                        fileBytes[i * 2] = originalBytes[i * 2];
                        fileBytes[i * 2 + 1] = originalBytes[i * 2 + 1];
                    }
                    else
                    {
                        // Outside the name the two bytes of each word trade places, so 0x12 0x34
                        // becomes 0x34 0x12.
                        fileBytes[i * 2] = originalBytes[i * 2 + 1];
                        fileBytes[i * 2 + 1] = originalBytes[i * 2];
                    }
                }
            }
        }

        /// <summary>
        /// 逻辑图文件内容是否已清空。
        /// </summary>
        /// <param name="fileBytes">逻辑图文件内容</param>
        /// <returns>true：已清空；false：包含内容。</returns>
        public bool IsLogicChartFileContentCleared(byte[] fileBytes)
        {
            // Checking starts after the fixed header when there is one. The last two bytes are
            // skipped, as UpdateLogicChartFileBytes zeroes them itself.
            int checkIndex = 0;
            if (FixedFileHeader != null)
            {
                checkIndex = FixedFileHeader.Length;
            }

            bool checkPass = true;
            for (int i = checkIndex; i < fileBytes.Length - 2; i++)
            {
                if (fileBytes[i] != 0)
                {
                    checkPass = false;
                }
            }

            return checkPass;
        }

        /// <summary>
        /// 获取清空的逻辑图文件内容数据。
        /// </summary>
        /// <returns></returns>
        public byte[] ObtainClearedLogicChartFileContent()
        {
            // The result is FileLength zero bytes with the fixed header copied to the start.
            byte[] fileBytes = new byte[FileLength];
            if (FixedFileHeader != null)
            {
                Array.Copy(FixedFileHeader, 0, fileBytes, 0, FixedFileHeader.Length);
            }

            return fileBytes;
        }

        /// <summary>
        /// 清空逻辑图文件内容。
        /// </summary>
        /// <param name="fileBytes"></param>
        public void ClearLogicChartFileContent(byte[] fileBytes)
        {
            if (FixedFileHeader == null)
            {
                Array.Clear(fileBytes, 0, fileBytes.Length);
            }
            else
            {
                // Only the bytes after the header are zeroed, so a cleared file keeps its header.
                Array.Clear(fileBytes, FixedFileHeader.Length, fileBytes.Length - FixedFileHeader.Length);
            }
        }

        /// <summary>
        /// 校验一个逻辑图文件内容中使用的控件是否符合定义。
        /// </summary>
        /// <param name="fileBytes">要操作的逻辑图文件内容</param>
        public void ValidateControlInLogicChart(byte[] fileBytes)
        {
            // The control count is read from the file. Control i's code byte sits at
            // FirstControlDetailStartIndex + i × ControlDetailLength + ControlCodeOffset; with
            // start 100, length 12 and offset 2, control 3 is read at 138.
            int controlCount = GetValidControlCount(fileBytes);
            for (int i = 0; i < controlCount; i++)
            {
                int controlCodeIndex = ValidationInfo.FirstControlDetailStartIndex + i * ValidationInfo.ControlDetailLength + ValidationInfo.ControlCodeOffset;
                byte controlCode = fileBytes[controlCodeIndex];
                if (!ValidationInfo.ValidControlCodes.Contains(controlCode))
                {
                    // The first code not in ValidControlCodes stops the check, and the exception
                    // names the chart.
                    throw new InvalidControlInLogicChartException(ObtainName(fileBytes), controlCode);
                }
            }
        }

        /// <summary>
        /// 更新逻辑图文件内容中包含的校验数据。
        /// </summary>
        /// <param name="fileBytes">要操作的逻辑图文件内容</param>
        public void UpdateLogicChartFileCrc(byte[] fileBytes)
        {
            // The CRC covers bytes 0 to CrcControlStartIndex − 1 and is written starting at
            // CrcControlStartIndex, so bytes after it are not covered.
            byte[] crcBytes = CalculateLogicChartFileCrc(fileBytes);

            Array.Copy(crcBytes, 0, fileBytes, ValidationInfo.CrcControlStartIndex, crcBytes.Length);
        }

        /// <summary>
        /// 校验逻辑图文件内容中包含的校验数据。
        /// </summary>
        /// <param name="fileBytes">要操作的逻辑图文件内容</param>
        public void ValidateLogicChartFileCrc(byte[] fileBytes)
        {
            // The same CRC is recomputed and compared byte by byte with the stored one; the first
            // mismatch throws with the chart name read from the file.
            byte[] calculatedCrc = CalculateLogicChartFileCrc(fileBytes);

            for (int i = 0; i < calculatedCrc.Length; i++)
            {
                int fileCrcIndex = ValidationInfo.CrcControlStartIndex + i;
                if (calculatedCrc[i] != fileBytes[fileCrcIndex])
                {
                    throw new LogicChartFileCrcException(ObtainName(fileBytes));
                }
            }
        }

        /// <summary>
        /// 获取逻辑图名称
        /// </summary>
        /// <param name="chartFileBytes"></param>
        /// <returns></returns>
        public string ObtainName(byte[] chartFileBytes)
        {
            // Decodes the fixed-size name field with the configured encoding and drops the zero
            // padding. GetEncoding throws for an unknown encoding name.
            Encoding encoding = Encoding.GetEncoding(NameInfo.Encoding);
            string name = encoding.GetString(chartFileBytes, NameInfo.StartIndex, NameInfo.Length);
            return name.Replace("\0", string.Empty);
        }

        /// <summary>
        /// 计算指定名称的需要的字节数。
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public int ObtainNameLength(string name)
        {
            // Byte count of the encoded name, which lets a caller check that it fits
            // NameInfo.Length before renaming.
            Encoding encoding = Encoding.GetEncoding(NameInfo.Encoding);
            return encoding.GetByteCount(name);
        }

        #region 私有方法
        /// <summary>
        /// 获取逻辑图名称的字节内容。
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private byte[] ObtainNameBytes(string name)
        {
            byte[] nameBytes = new byte[NameInfo.Length];
            Encoding encoding = Encoding.GetEncoding(NameInfo.Encoding);
            // Encoding.GetBytes throws if the encoded name is longer than NameInfo.Length.
            encoding.GetBytes(name, 0, name.Length, nameBytes, 0);
            return nameBytes;
        }

        /// <summary>
        /// 获取逻辑图文件中有效控件的数量。
        /// </summary>
        /// <param name="fileBytes">逻辑图文件内容数据</param>
        /// <returns>有效控件的数量</returns>
        private int GetValidControlCount(byte[] fileBytes)
        {
            // The count field is read as a big-endian unsigned number, after a reversal when the
            // file uses order 1. Bytes 0x01 0x02 give 1×256 + 2 = 258 in order 0, and 2×256 + 1 =
            // 513 in order 1.
            byte[] tempBytes = new byte[ValidationInfo.ValidControlCountLength];
            Array.Copy(fileBytes, ValidationInfo.ValidControlCountStartIndex, tempBytes, 0, ValidationInfo.ValidControlCountLength);
            if (ByteOrder == 1)
            {
                Array.Reverse(tempBytes);
            }

            int validControlCount = 0;
            for (int i = tempBytes.Length - 1; i >= 0; i--)
            {
                validControlCount += (int)(tempBytes[i] * Math.Pow(256, (tempBytes.Length - 1 - i)));
            }

            return validControlCount;
        }

        /// <summary>
        /// 计算逻辑图文件的CRC校验值。
        /// </summary>
        /// <param name="fileBytes"></param>
        /// <returns></returns>
        private byte[] CalculateLogicChartFileCrc(byte[] fileBytes)
        {
            // 计算CRC值
            byte[] crcBytes = CalculateCrc(fileBytes, 0, ValidationInfo.CrcControlStartIndex);

            // 根据字节序调整字节顺序
            ReverseBytesIfNeed(crcBytes);

            return crcBytes;
        }

        /// <summary>
        /// 根据系统和dataInfo的字节格式调整字节内容的顺序。
        /// </summary>
        /// <param name="dataBytes"></param>
        private void ReverseBytesIfNeed(byte[] dataBytes)
        {
            // The CRC bytes returned by ModbusUtility.CalculateCrc are reversed for order-0 files
            // on a little-endian machine and for order-1 files on a big-endian one.
            if (NeedReverseBytes())
            {
                Array.Reverse(dataBytes);
            }
        }

        /// <summary>
        /// 是否需要顺序调整。
        /// </summary>
        /// <returns></returns>
        private bool NeedReverseBytes()
        {
            return
                (BitConverter.IsLittleEndian && ByteOrder == 0)
                || (!BitConverter.IsLittleEndian && ByteOrder == 1);
        }

        /// <summary>
        /// 计算指定区域中数据的CRC值。
        /// </summary>
        /// <param name="dataBytes"></param>
        /// <param name="startIndex"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        private byte[] CalculateCrc(byte[] dataBytes, int startIndex, int count)
        {
            // The range is copied into its own array because the CRC helper takes a whole array.
            byte[] calcBytes = new byte[count];
            Array.Copy(dataBytes, startIndex, calcBytes, 0, count);

            return ModbusUtility.CalculateCrc(calcBytes);
        }
        #endregion
    }

    /// <summary>
    /// 表示逻辑图名称信息。
    /// </summary>
    public class LogicChartNameInfo
    {
        /// <summary>
        /// 获取或设置名称在逻辑图文件中的起始索引。
        /// </summary>
        public int StartIndex { get; set; }

        /// <summary>
        /// 获取或设置名称在逻辑图文件中占用的长度。
        /// </summary>
        public int Length { get; set; }

        /// <summary>
        /// 获取或设置名称字符串的编码方式。
        /// </summary>
        public string Encoding { get; set; }
    }

    /// <summary>
    /// 逻辑图文件的校验信息。
    /// </summary>
    public class LogicChartValidationInfo
    {
        /// <summary>
        /// 控件的最多数量。
        /// </summary>
        public int ControlMaxCount { get; set; }

        /// <summary>
        /// 有效控件数量的起始索引。
        /// </summary>
        public int ValidControlCountStartIndex { get; set; }

        /// <summary>
        /// 存放有效控件数量的控件占用的长度。
        /// </summary>
        public int ValidControlCountLength { get; set; }

        /// <summary>
        /// 第一个控件详情的起始索引。
        /// </summary>
        public int FirstControlDetailStartIndex { get; set; }

        /// <summary>
        /// 控件详情的长度。
        /// </summary>
        public int ControlDetailLength { get; set; }

        /// <summary>
        /// 控件编码的偏移（相对于控件详情的起始位置）。
        /// </summary>
        public int ControlCodeOffset { get; set; }

        /// <summary>
        /// 有效的控件编码列表。
        /// </summary>
        public IList<int> ValidControlCodes { get; set; }

        /// <summary>
        /// 存放CRC校验值的索引。
        /// </summary>
        public int CrcControlStartIndex { get; set; }
    }
}
