
/*
 * Register and expression settings for one-channel wave data transfer, adding to the write-index
 * layout the same five members that NoFileSystemWaveDataModbusTransferInfo declares.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    public class OneChannelWaveDataModbusTransferInfo: WriteIndexWaveDataModbusTransferInfo
    {
        public ModbusReg SampleChannelNum { get; set; }
        public string BasicInfoRegCountExp { get; set; }
        public string ExtraInfoRegCountExp { get; set; }
        public string SampleChannelStartNumExp { get; set; }
        public string SampleChannelCountExp { get; set; }
    }
}
