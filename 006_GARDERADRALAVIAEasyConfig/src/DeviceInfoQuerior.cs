using System.Threading;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// Base class for the per-protocol readers of device model, version and serial-number info.
    /// Instances come from BuildQuerior.
    /// </summary>
    public abstract class DeviceInfoQuerior
    {
        /// <summary>
        /// 获取设备DevInfo信息
        /// </summary>
        /// <param name="model">设备的型号和协议信息</param>
        /// <param name="deviceInfo">需要读出的设备信息, 包括：版本号、版本时间、通讯参数、CT变比、PT变比</param>
        /// <param name="token"></param>
        public abstract void ObtainDeviceInfo(DeviceModel model, DeviceInfo deviceInfo, CancellationToken token);

        /// <summary>
        /// 获取设备DevInfo信息
        /// </summary>
        /// <param name="model">设备的型号和协议信息</param>
        /// <param name="deviceInfo">需要读出的设备信息, 包括：版本号、版本时间、通讯参数、CT变比、PT变比</param>
        /// <param name="queryInfo">查询信息</param>
        public abstract void ObtainDeviceInfo(DeviceModel model, DeviceInfo deviceInfo, DeviceQueryInfo queryInfo);

        /// <summary>
        /// 获取设备信息(仅设备型号和协议)
        /// </summary>
        /// <param name="model">需要读取的设备型号和协议</param>
        public abstract void ObtainModelInfo(DeviceModel model);

        /// <summary>
        /// 获取设备信息(包含超出MODBUS寄存器大小的前多个字节信息)
        /// </summary>
        /// <param name="deviceInfo">需要读出的设备信息, 包括：版本号、版本时间、通讯参数、CT变比、PT变比</param>
        /// <param name="queryInfo">查询信息</param>
        public abstract void ObtainDeviceInfo(DeviceInfo deviceInfo, DeviceQueryInfo queryInfo);

        /// <summary>
        /// 获取设备系列号
        /// </summary>
        /// <param name="supportPackageId">设备支持包ID</param>
        /// <param name="regInfo">查询信息</param>
        /// <param name="deviceInfo"></param>
        public abstract void ObtianDeviceSerialNumber(string supportPackageId, SerialNumberRegInfo regInfo, DeviceInfo deviceInfo);

        /// <summary>
        /// Branch order matters. A non-null DLT645CommService wins even when CommunicationType is
        /// Profibus. Every other setup falls back to the register-based querior.
        /// </summary>
        public static DeviceInfoQuerior BuildQuerior(CommService service)
        {
            if (service.DLT645CommService != null)
            {
                return new DeviceInfoDLT645Querior(service);
            }
            else if (service.CommunicationType == CommType.Profibus)
            {
                return new DeviceInfoProfibusQuerior(service);
            }
            else
            {
                return new DeviceInfoRegQuerior(service);
            }
        }
    }
}
