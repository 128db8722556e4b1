/*
 * Reads a device's identity registers as two separate blocks, 25 registers from offset 0 and 2
 * from offset 25. It then fills the model, software and serial fields through the base-class
 * parsers.
 */
using System.Threading;

using GARDERA.DRALAVIA.DLT645Config;
using GARDERA.ZENRIREX.Modbus;


namespace GARDERA.DRALAVIA.EasyConfig
{
    class DeviceInfoProfibusQuerior : DeviceInfoRegQuerior
    {
        public DeviceInfoProfibusQuerior(CommService service) : base(service)
        {
            
        }

        /// <summary>
        /// 获取设备信息
        /// </summary>
        /// <param name="model">设备型号信息</param>
        /// <param name="deviceInfo">其他设备信息</param>
        /// <param name="token">取消标记</param>
        public override void ObtainDeviceInfo(DeviceModel model, DeviceInfo deviceInfo, CancellationToken token)
        {
            var readBuffer = ReadDefaultDeviceInfoReg(token, 0, 25);
            var readBuffer2 = ReadDefaultDeviceInfoReg(token, 25, 2);

            ObtainModelInfo(readBuffer, model);
            ObtainDeviceCommSericeAndSoftwareInfo(readBuffer, deviceInfo);
            // Index 0 of the second block is register 25 of the identity area, which is where the
            // base reader finds the serial number.
            deviceInfo.SerialNumber = ParseSerialNumber(readBuffer2, 0);
        }
    }
}
