/*
 * Register layout for wave file transfer over Modbus, where TotalCount is a plain int and file
 * names use FileNameRule.
 */
using System;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public class WaveFileModbusTransferInfo
    {
        public int TotalCount { get; set; }
        public ModbusReg TotalPointer { get; set; }

        public string FileNameRule { get; set; }
        public ModbusReg FileName { get; set; }
        public ModbusReg FileSize { get; set; }
        public ModbusReg ReadingOffset { get; set; }

        public ModbusReg Valid { get; set; }
        public ModbusReg Buffer { get; set; }

        // 保存一些与设备型号有关的信息，以便加载第一个三级目录时设置
        public DeviceModelInfo DeviceModel { get; set; }
    }
}
