/*
 * Models Modbus registers and the layouts built from them. ModbusReg keeps a run of 16-bit words
 * in Data, with the first word at StartAddress, and converts between those words and typed
 * numbers, raw bytes and strings. The register count is the length of Data and is set by the
 * constructor, since every store method only overwrites existing words. Multi-word numbers keep
 * their most significant word in the first register, and DataBytes emits each word high byte
 * first. The other classes only hold settings for linked, file and record-sequence registers,
 * referring to ModbusReg instances for their pointer, index, time and variable registers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 表示Modbus规约配置的基本单位，可能是一个或者一段连续地址的寄存器组成
    /// </summary>
    public class ModbusReg
    {
        /// <summary>
        /// With zero registers every store method leaves Data empty, because each one only writes
        /// positions below Data.Count.
        /// </summary>
        public ModbusReg()
        {
            Data = new List<ushort>();
            Format = DataFormat.Section;
            RegType = ModbusRegType.Normal;
        }

        /// <summary>
        /// Fills Data with length zero words, which sets the register count; for example, (100, 2)
        /// starts at address 100 and holds two zero words.
        /// </summary>
        public ModbusReg(ushort startAddr, int length) : this()
        {
            StartAddress = startAddr;
            Data.AddRange(new ushort[length]);
        }

        /// <summary>
        /// 起始寄存器的地址
        /// </summary>
        public ushort StartAddress { get; set; }
        /// <summary>
        /// 寄存器组的寄存器数量，通过列表长度确定；
        /// </summary>
        public List<ushort> Data { get; private set; }
        
        /// <summary>
        /// Each word becomes two bytes, high byte first, in register order: Data {0x1234, 0xABCD}
        /// gives bytes 12 34 AB CD. A new array is built on every read.
        /// </summary>
        public byte[] DataBytes
        {
            get
            {
                byte[] bytes = new byte[Data.Count * 2];
                for(int i=0;i<Data.Count;i++)
                {
                    bytes[i * 2] = (byte)(Data[i] / 256);
                    bytes[i * 2 + 1] = (byte)(Data[i] % 256);
                }
                return bytes;
            }
        }

        /// <summary>
        /// 解析得到的数据格式类型
        /// </summary>
        public DataFormat Format { get; set; }
        /// <summary>
        /// Holding寄存器或输入寄存器
        /// </summary>
        public ModbusRegType RegType { get; set; }

        /// <summary>
        /// 寄存器是否必须被放到写入数据帧的最前面
        /// </summary>
        public bool MustBeInFront { get; set; }

        /// <summary>
        /// 寄存器是否不能被放到写入数据帧的最后
        /// </summary>
        public bool MustNotBeInEnd { get; set; }

        /// <summary>
        /// 将参数配置解析成对应的寄存器数据
        /// </summary>
        /// <param name="data">要存储的数据</param>
        public void StoreRegData(object data)
        {
            // BitConverter yields host-order bytes and StoreBytes(byte[]) passes the host's
            // endianness on, so the result is the same on either host. A Uint32 value of
            // 0x12345678 stored into two registers gives Data {0x1234, 0x5678}. Formats with no
            // case here, among them Section, UInt32Le and Int32Le, leave Data unchanged. Convert
            // throws OverflowException when data is out of range for the target type.
            switch (Format)
            {
                case DataFormat.Uint16:
                    StoreBytes(BitConverter.GetBytes(Convert.ToUInt16(data)));
                    break;
                case DataFormat.Int16:
                    StoreBytes(BitConverter.GetBytes(Convert.ToInt16(data)));
                    break;
                case DataFormat.Uint32:
                    StoreBytes(BitConverter.GetBytes(Convert.ToUInt32(data)));
                    break;
                case DataFormat.Int32:
                    StoreBytes(BitConverter.GetBytes(Convert.ToInt32(data)));
                    break;
                case DataFormat.Uint64:
                    StoreBytes(BitConverter.GetBytes(Convert.ToUInt64(data)));
                    break;
                case DataFormat.Int64:
                    StoreBytes(BitConverter.GetBytes(Convert.ToInt64(data)));
                    break;
                case DataFormat.Fp32:
                    StoreBytes(BitConverter.GetBytes(Convert.ToSingle(data)));
                    break;
                case DataFormat.Fp64:
                    StoreBytes(BitConverter.GetBytes(Convert.ToDouble(data)));
                    break;
            }
        }

        /// <summary>
        /// 存储MODBUS寄存器字
        /// </summary>
        /// <param name="dataWords">待存储的数据字数组</param>
        public void StoreWords(ushort[] dataWords)
        {
            StoreWords(dataWords, 0, dataWords.Length);
        }

        /// <summary>
        /// 存储寄存器字
        /// </summary>
        /// <param name="dataWords">待存储的数据字数组</param>
        /// <param name="startIndex">源数组起始下标</param>
        /// <param name="count">待存储字数量</param>
        public void StoreWords(ushort[] dataWords, int startIndex, int count)
        {
            // Copies at most Data.Count words, read from dataWords starting at startIndex; extra
            // source words are ignored, and registers past count keep their old values.
            for (int i = 0; i < count; i++)
            {
                if (i >= Data.Count)
                {
                    break;
                }
                Data[i] = dataWords[startIndex + i];
            }
        }

        /// <summary>
        /// 将字节数组转换为整数值存储在Data中
        /// </summary>
        /// <param name="dataBytes">要存储的数据,字节顺序与本机字节序一致</param>
        private void StoreBytes(byte[] dataBytes)
        {
            // The host's byte order is passed on, which matches the bytes that
            // BitConverter.GetBytes produces in StoreRegData.
            StoreBytes(dataBytes, BitConverter.IsLittleEndian);
        }

        /// <summary>
        /// 将字节数组转换为整数值存储在Data中
        /// </summary>
        /// <param name="dataBytes">待存储的数据字节数组</param>
        /// <param name="isLittleEndian">字节是否为小端模式</param>
        public void StoreBytes(byte[] dataBytes, bool isLittleEndian)
        {
            //如果是小端模式，则数据高位在数组较后部分，每两个字节为一个字，且最后面一个字为第一个寄存器
            if (isLittleEndian)
            {
                // Walks byte pairs from the last byte down. Bytes 78 56 34 12 (0x12345678
                // little-endian) into two registers give Data[0] = 0x1234 from bytes 3 and 2, then
                // Data[1] = 0x5678 from bytes 1 and 0. When the value has fewer words than Data,
                // it fills the last registers and the first ones keep their values; when it has
                // more, only the least significant words are kept.
                for (int i = dataBytes.Length - 1; i >= 0; i -= 2)
                {
                    if (i / 2 < Data.Count)
                    {
                        Data[Data.Count - 1 - i / 2] = (ushort)((dataBytes[i] << 8) | (dataBytes[i - 1]));
                    }
                }
            }
            else //如果是大端模式，则数据高位在低位，则从头部开始，每两个字节转成一个寄存器顺序存储
            {
                // Bytes are paired from the front, first byte high: 12 34 56 78 gives Data
                // {0x1234, 0x5678}. Bytes past Data.Count * 2 are dropped, and registers beyond
                // the data keep their values.
                for (int i = 0; i < dataBytes.Length; i += 2)
                {
                    if (i / 2 < Data.Count)
                    {
                        Data[i / 2] = (ushort)((dataBytes[i] << 8) | (dataBytes[i + 1]));
                    }
                }
            }
        }
        
        /// <summary>
        /// 将字节数组转换成整数值存储在寄存器中
        /// </summary>
        /// <param name="dataBytes">待存储的数据字节数组</param>
        /// <param name="startIndex">起始下标</param>
        /// <param name="count">字节数组数量</param>
        /// <param name="isLittleEndian">数组是否为小端模式</param>
        public void StoreBytes(byte[] dataBytes, int startIndex, int count, bool isLittleEndian)
        {
            //如果是小端模式，则数据高位在数组较后部分，每两个字节为一个字，最后一个字节为第一个寄存器
            if (isLittleEndian)
            {
                // Register positions are taken relative to startIndex, i.e. from i - startIndex.
                for (int i = startIndex + count - 1; i >= startIndex; i -= 2)
                {
                    // With startIndex 4, count 4 and two registers, bytes 7 and 6 form Data[0] and
                    // bytes 5 and 4 form Data[1], the same mapping the whole-array overload
                    // applies to bytes 3 to 0.
                    if ((i - startIndex) / 2 < Data.Count)
                    {
                        Data[Data.Count - 1 - (i - startIndex) / 2] = (ushort)((dataBytes[i] << 8) | (dataBytes[i - 1]));
                    }
                }
            }
            else //如果是大端模式，则数据高位在低位，则从头部开始，每两个字节转成一个寄存器顺序存储
            {
                // Offsets run from 0 to count and are added to startIndex when reading, so the
                // first byte of the range becomes the high byte of Data[0].
                for (int i = 0; i < count; i += 2)
                {
                    if (i / 2 < Data.Count)
                    {
                        Data[i / 2] = (ushort)((dataBytes[startIndex + i] << 8) | (dataBytes[startIndex + i + 1]));
                    }
                }
            }
        }
        /// <summary>
        /// 将字符串转换为字节数组，然后存储的寄存器组中，字符串要进行对齐操作，高位在前
        /// </summary>
        /// <param name="value">待存储字符串</param>
        /// <param name="encoding">字符编码方式</param>
        public void StoreString(string value, Encoding encoding)
        {
            // The buffer is sized to the registers and starts zeroed, so a short string leaves
            // trailing zero bytes, which ParseStringInReg trims off. In ASCII, "AB" into two
            // registers gives Data {0x4142, 0x0000}. Encoding.GetBytes throws ArgumentException
            // when the encoded string needs more bytes than the buffer holds.
            byte[] buffer = new byte[Data.Count * 2];

            encoding.GetBytes(value, 0, value.Length, buffer, 0);

            // false selects the front-to-back path, so the first encoded byte becomes the high
            // byte of the first register, matching DataBytes order when read back.
            StoreBytes(buffer, false);
        }

        /// <summary>
        /// 将存储的寄存器组中的字节数据解析成与Format相对应的类型值
        /// </summary>
        /// <returns>解析得到的数据对象</returns>
        public object ParseRegData()
        {
            // Numeric formats are read through ConvertToBytes, which reverses what StoreRegData
            // does, so a stored value parses back unchanged; the Le formats use
            // ConvertLittleEndianBytes instead. Unlisted formats return null. BitConverter throws
            // ArgumentException when Data holds fewer bytes than the type needs, for example
            // Uint32 with one register.
            switch (Format)
            {
                case DataFormat.Uint16:
                    return BitConverter.ToUInt16(ConvertToBytes(), 0);
                case DataFormat.Int16:
                    return BitConverter.ToInt16(ConvertToBytes(), 0);
                case DataFormat.Uint32:
                    return BitConverter.ToUInt32(ConvertToBytes(), 0);
                case DataFormat.Int32:
                    return BitConverter.ToInt32(ConvertToBytes(), 0);
                case DataFormat.Uint64:
                    return BitConverter.ToUInt64(ConvertToBytes(), 0);
                case DataFormat.Int64:
                    return BitConverter.ToInt64(ConvertToBytes(), 0);
                case DataFormat.Fp32:
                    return BitConverter.ToSingle(ConvertToBytes(), 0);
                case DataFormat.Fp64:
                    return BitConverter.ToDouble(ConvertToBytes(), 0);
                case DataFormat.UInt32Le:
                    return BitConverter.ToUInt32(ConvertLittleEndianBytes(), 0);
                case DataFormat.Int32Le:
                    return BitConverter.ToInt32(ConvertLittleEndianBytes(), 0);
            }
            return null;
        }

        /// <summary>
        /// 将存储的寄存器组中的解析成字符串，
        /// </summary>
        /// <param name="encoding">编码规范</param>
        /// <returns>解码后得到的字符串</returns>
        public string ParseStringInReg(Encoding encoding)
        {
            // Decodes all register bytes in DataBytes order and trims NUL characters at both ends,
            // which removes the zero padding that StoreString leaves.
            string result = encoding.GetString(DataBytes);
            return result.Trim('\0');
        }

        /// <summary>
        /// 寄存器字节按小端(第一个字节最低)解释时的4字节数组(本机字节序)
        /// </summary>
        private byte[] ConvertLittleEndianBytes()
        {
            // Takes the first four bytes of DataBytes and treats the first as least significant:
            // Data {0x1234, 0x5678} gives bytes 12 34 56 78 and a UInt32Le value of 0x78563412.
            // With one register the two upper bytes stay zero, and words beyond the second are
            // ignored.
            byte[] bytes = new byte[4];
            Array.Copy(DataBytes, bytes, Math.Min(4, Data.Count * 2));
            // On a big-endian host the array is reversed, so BitConverter still reads the first
            // register byte as the lowest.
            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }
            return bytes;
        }

        /// <summary>
        /// 将寄存器中的数据转换成字节数组
        /// </summary>
        /// <returns>转换结果字节数组</returns>
        private byte[] ConvertToBytes()
        {
            // Builds a host-order image with the first register as the most significant word. On a
            // little-endian host, words are taken last to first and each is written low byte
            // first: Data {0x1234, 0x5678} gives 78 56 34 12, which ToUInt32 reads as 0x12345678.
            byte[] bytes = new byte[Data.Count * 2];
            for (int i = 0; i < Data.Count; i++)
            {                
                if (BitConverter.IsLittleEndian)
                {                    
                    ushort temp = Data[Data.Count - 1 - i];
                    bytes[i * 2] = (byte)(temp & 0xFF);
                    bytes[i * 2 + 1] = (byte)((temp & 0xFF00) >> 8);
                }
                else
                {
                    var temp = Data[i];
                    bytes[i * 2] = (byte)((temp & 0xFF00) >> 8);
                    bytes[i * 2 + 1] = (byte)(temp & 0xFF);
                }
            }
            return bytes;
        }

        public void ResetData()
        {
            // Writes a zero into every register; the register count stays the same.
            StoreWords(new ushort[Data.Count]);
        }
    }
    /// <summary>
    /// Modbus中的链表形式寄存器
    /// </summary>
    public class ModbusLinkedReg : ModbusReg
    {
        /// <summary>
        /// 链表中的下一节点
        /// </summary>
        public ModbusLinkedReg NextReg { get; set; }
    }

    /// <summary>
    /// Modbus中的文件型寄存器，用于支持Modbus文件扩展规约
    /// </summary>
    public class ModbusFileReg : ModbusReg
    {
        /// <summary>
        /// 文件号
        /// </summary>
        public ushort FileNum { get; set; }

        /// <summary>
        /// 每条记录占用的寄存器数量
        /// </summary>
        public int RegCountPerRecord { get; set; }

        /// <summary>
        /// 可更改的条目份数起始地址
        /// </summary>
        public int WritableStartAddress { get; set; }

        /// <summary>
        /// 条目的读取地址区间列表
        /// </summary>
        public IList<int> ReadSegments { get; set; }

        /// <summary>
        /// 条目的配置地址区间列表
        /// </summary>
        public IList<int> WriteSegments { get; set; }

        public ModbusFileReg()
        {
            // Runs after the base constructor has set RegType to Normal, so file registers end up
            // typed File.
            RegType = ModbusRegType.File;
        }
    }

    /// <summary>
    /// 描述记录序列型数据的寄存器组信息（不支持写记录序列）
    /// </summary>
    public class RecordsRegInfo
    {
        /// <summary>
        /// 记录开始的起始寄存器
        /// </summary>
        public ModbusReg StartReg { get; set; }
        /// <summary>
        /// 保存记录数量的指针寄存器
        /// </summary>
        public ModbusReg PointerReg { get; set; }
        /// <summary>
        /// 最大可保存记录数
        /// </summary>
        public int RecordsMaxCount { get; set; }
        /// <summary>
        /// 一条记录包含的寄存器数量
        /// </summary>
        public int RegCountPerRecord { get; set; }
        /// <summary>
        /// 每一帧可包含的记录数据
        /// </summary>
        public int RecordsCountPerFrame { get; set; }
        /// <summary>
        /// 一次可读取的记录数
        /// </summary>
        public int RecordPerTime { get; set; }
    }

    /// <summary>
    /// 描述一段可写记录序列数据的寄存器组信息（支持写记录序列）
    /// </summary>
    public class WriteIndexRecordsRegInfo : RecordsRegInfo
    {
        /// <summary>
        /// 写入记录索引的寄存器，从1开始
        /// </summary>
        public ModbusReg RecordIndex { get; set; }
    }

    /// <summary>
    /// 可配置记录组的解析信息
    /// </summary>
    public class ConfigurableRecordsGroupInfo
    {
        /// <summary>
        /// 所有典型记录是同一个存储频率，用以重组记录序列的唯一时标。
        /// </summary>
        public string FrequencyExp { get; set; }
        /// <summary>
        /// 字节顺序
        /// </summary>
        public int RecordByteOrder { get; set; }
        /// <summary>
        /// 结构对齐
        /// </summary>
        public int RecordStructuralAlignment { get; set; }
        /// <summary>
        /// 记录数量最大值
        /// </summary>
        public string RecordsMaxCountExp { get; set; }
        /// <summary>
        /// 存储的记录总个数寄存器，首地址
        /// </summary>
        public ModbusReg TotalCountPointerReg { get; set; }
        /// <summary>
        /// 以installFrequency为单位的每条记录间的存储间隔，最小1倍存储频率，最多指数个倍率
        /// </summary>
        public string IntervalExp { get; set; }
        /// <summary>
        /// 记录存储间隔的单位：15分钟为“分钟”，一天为“天”
        /// </summary>
        public string IntervalUnit { get; set; }
        /// <summary>
        /// 记录所支持的最大的快照数量
        /// </summary>
        public int VariablesMaxCount { get; set; }
        /// <summary>
        /// RecordVariableCount 读取寄存器，该寄存器中存储一条快照方式描述的记录中快照的个数
        /// </summary>
        public string RecordVariableCountExp { get; set; }
        /// <summary>
        /// 一条记录对应的寄存器个数(包含数据和时标)
        /// 最终的长度等于：RecordVariableCount * 2 + 3（时标占三个寄存器）
        /// </summary>
        public int WordCountPerRecord { get; set; }
        /// <summary>
        /// 时标使用的寄存器，最多占3个（最小长度为2）
        /// </summary>
        public ModbusReg TimeReg { get; set; }
        /// <summary>
        /// 记录序列类项号寄存器表
        /// </summary>
        public List<ModbusReg> VariableIdRegs { get; set; }
        /// <summary>
        /// 记录序列类项值寄存器表
        /// </summary>
        public List<ModbusReg> VariableValueRegs { get; set; }

        /// <summary>
        /// Both register lists start empty rather than null, so callers can add to them straight
        /// away.
        /// </summary>
        public ConfigurableRecordsGroupInfo()
        {
            VariableIdRegs = new List<ModbusReg>();
            VariableValueRegs = new List<ModbusReg>();
        }
    }

    /// <summary>
    /// 描述文件扩展规约中配置记录的信息
    /// </summary>
    public class FileConfigurableRecordsGroupInfo : ConfigurableRecordsGroupInfo
    {
        /// <summary>
        /// 保存配置记录的文件号
        /// </summary>
        public ushort FileNum { get; set; }
    }

    /// <summary>
    /// 可读可写的可配置记录组的解析信息
    /// </summary>
    public class WriteIndexConfigurableRecordsGroupInfo : ConfigurableRecordsGroupInfo
    {
        /// <summary>
        /// 写记录索引寄存器
        /// </summary>
        public ModbusReg RecordIndex { get; set; }
        /// <summary>
        /// 缓冲区内典型记录条数
        /// </summary>
        public int RecordCountInBuffer { get; set; }
        /// <summary>
        /// 缓冲区起始地址
        /// </summary>
        public ushort BufferStartAddr { get; set; }
    }
}
