
/*
 * Register layouts for transferring wave data over Modbus, as a small hierarchy of plain property
 * holders. The base class has registers for count, file name, length, reading offset, valid byte
 * count and buffer, plus device-model and record metadata. WriteIndex adds an Index register.
 * NoFileSystem adds a sample-channel register and four expression strings.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    public class WaveDataModbusTransferInfo
    {
        public ModbusReg TotalCount { get; set; }
        public ModbusReg FileName { get; set; }
        public ModbusReg FileLength { get; set; }
        public ModbusReg ReadingOffset { get; set; }
        public ModbusReg ValidBytesCountInBuffer { get; set; }
        public ModbusReg Buffer { get; set; }

        // 保存一些与设备型号有关的信息，以便加载第一个三级目录时设置
        public DeviceModelInfo DeviceModel { get; set; }
        public string RecordType { get; set; }
        public string RecordName { get; set; }
    }

    /// <summary>
    /// Extends the base layout with the one Index register.
    /// </summary>
    public class WriteIndexWaveDataModbusTransferInfo : WaveDataModbusTransferInfo
    {
        public ModbusReg Index { get; set; }
    }

    public class NoFileSystemWaveDataModbusTransferInfo : WriteIndexWaveDataModbusTransferInfo
    {
        public ModbusReg SampleChannelNum { get; set; }
        public string BasicInfoRegCountExp { get; set; }
        public string ExtraInfoRegCountExp { get; set; }
        public string SampleChannelStartNumExp { get; set; }
        public string SampleChannelCountExp { get; set; }
    }
}
