
/*
 * Reads device records through the device support package business layer: the constructor takes
 * the package id and builds a register accessor from one online device, and each ReadRecord call
 * hands both, with the record type and data index, to a freshly resolved business instance.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 读取记录命令执行器
    /// </summary>
    public class ReadRecordCommandExecutor
    {
        private readonly string _packageId;   //设备支持包Id
        private readonly IRegisterAccessor _registerAccessor;  //寄存器访问器

        public ReadRecordCommandExecutor(OnlineDevice onlineDevice)
        {
            _packageId = onlineDevice.ModelInfo.SupportPackageId;
            _registerAccessor = DevRegAccessor.BuildDevRegAccessor(onlineDevice);
        }

        /// <summary>
        /// 读取记录
        /// </summary>
        public void ReadRecord(string recordType, int dataIndex)
        {
            IDeviceSupportPackageBusiness deviceSupportPackageBusiness = BusinessInstanceCreator.Instance<IDeviceSupportPackageBusiness>();
            deviceSupportPackageBusiness.ReadRecords(_packageId, _registerAccessor, recordType, dataIndex);
        }
    }
}
