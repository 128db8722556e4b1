/*
 * Runs remote commands and parameter writes on one online device. The path is chosen by the device
 * data accessor built for its support package: a DLT645DeviceDataModbusAccessor handles both
 * operations itself, otherwise commands go through the support package business and parameters are
 * written directly by the accessor.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    using GARDERA.ZENRIREX.Modbus;
    using System.Collections.Generic;

    /// <summary>
    /// 远程控制命令执行器
    /// </summary>
    public class RemoteControlCommandExecutor
    {
        private readonly string _packageId;

        private readonly IRegisterAccessor _registerAccessor;

        private readonly DeviceDataAccessor _deviceDataAccessor;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="onlineDevice">在线设备</param>
        public RemoteControlCommandExecutor(OnlineDevice onlineDevice)
        {
            this._packageId = onlineDevice.ModelInfo.SupportPackageId;
            this._registerAccessor = DevRegAccessor.BuildDevRegAccessor(onlineDevice);
            // Built from the package id and the device's communication service; its runtime type
            // decides which branch both public methods take.
            this._deviceDataAccessor = DeviceDataAccessor.BuildConfigAccessor(this._packageId, onlineDevice.Device.DevCommService);
        }

        /// <summary>
        /// 执行命令
        /// </summary>
        /// <param name="commandId">命令ID</param>
        public void ExecuteComannad(string commandId)
        {
            var dlt645DataAccessor = this._deviceDataAccessor as DLT645DeviceDataModbusAccessor;
            if (dlt645DataAccessor != null)
            {
                dlt645DataAccessor.ExecuteCommand(commandId);
                return;
            }

            // Resolved on every call rather than kept in a field.
            var supportPackageManageBusiness = BusinessInstanceCreator.Instance<IDeviceSupportPackageBusiness>();
            supportPackageManageBusiness.ExecuteCommand(this._packageId, commandId, this._registerAccessor);
        }

        /// <summary>
        /// 写参数
        /// </summary>
        /// <param name="commandId">命令ID</param>
        /// <param name="parameters">要写入的参数列表</param>
        public void WriteParameters(string commandId, IList<ParameterConfig> parameters)
        {
            var dlt645DataAccessor = this._deviceDataAccessor as DLT645DeviceDataModbusAccessor;
            if (dlt645DataAccessor != null)
            {
                dlt645DataAccessor.ExecuteCommand(commandId, parameters, System.Threading.CancellationToken.None);
                return;
            }

            // On this path commandId is not used; only the parameter list is written, and the
            // write cannot be cancelled.
            this._deviceDataAccessor.WriteToDevice(parameters, System.Threading.CancellationToken.None);
        }
    }
}
