/*
 * Defines the abstract contract for moving data between function groups and a physical device:
 * reading and writing parameter configurations, reading digital outputs, and reading historic
 * records as whole segments, single records or interval-group summaries. Callers get an instance
 * from BuildConfigAccessor, which picks the concrete accessor from the communication service. They
 * then call the read or write overload that matches the data they hold.
 */
using System.Collections.Generic;
using System.Threading;
using System.ComponentModel;
using GARDERA.ZENRIREX.Framework;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// Every member besides BuildConfigAccessor is abstract, so all read and write behavior lives
    /// in the subclasses, and the factory is the only way to get an instance shown here.
    /// </summary>
    public abstract class DeviceDataAccessor
    {
        /// <summary>
        /// Returns the DLT645 variant whenever the service carries a non-null DLT645CommService,
        /// otherwise the plain Modbus accessor; both get the same package id and service. A null
        /// commService makes the property access throw a NullReferenceException.
        /// </summary>
        public static DeviceDataAccessor BuildConfigAccessor(string packageId, CommService commService)
        {
            if (commService.DLT645CommService != null)
            {
                return new DLT645DeviceDataModbusAccessor(packageId, commService);
            }
            else
                return new DeviceDataModbusAccessor(packageId, commService);
        }

        /// <summary>
        /// 读取物理设备配置信息
        /// </summary>
        /// <param name="groupConfigs">待读取的功能组</param>
        /// <param name="token">取消通知器</param>
        public abstract void ReadFromDevice(IList<ParameterConfig> groupConfigs, CancellationToken token);

        /// <summary>
        /// 读取DO
        /// </summary>
        /// <param name="groupDo">待读取的DO</param>
        /// <param name="token">取消通知器</param>
        public abstract void ReadFromDevice(IList<DigitalOutput> groupDo, CancellationToken token);

        /// <summary>
        /// 读取设备中记录的基本信息
        /// </summary>
        /// <param name="recordAccumulativeCount">累计记录数</param>
        /// <param name="recordMaxCount">最大记录数</param>
        public abstract void ObtainRecordsInfo(HistoricDataGroup historicDataGroup, out int recordAccumulativeCount, out int recordMaxCount);

        /// <summary>
        /// 获取历史数据
        /// </summary>
        /// <param name="accumulativeCount">累计记录数</param>
        /// <param name="recordDatas">获得的历史数据</param>
        /// <returns>是否读取成功</returns>
        public abstract bool ReadFromDevice(HistoricDataGroup historicDataGroup, uint accumulativeCount, int segmentIndex, IList<RecordData> recordDatas, CancellationToken token);
        
        /// <summary>
        /// 读取带间隔类型的记录数据中的一条记录
        /// </summary>
        /// <param name="dataIndex">记录的索引，从0开始</param>
        /// <returns>读取到的一条记录</returns>
        public abstract RecordData ReadFromDevice(HistoricDataGroup historicDataGroup, ReadRecordCommandExecutor executor, int dataIndex);

        /// <summary>
        /// 向物理设备处写入数据
        /// </summary>
        /// <param name="groupConfigs">待写入的功能组</param>
        /// <param name="token">取消通知器</param>
        public abstract void WriteToDevice(IList<ParameterConfig> groupConfigs, CancellationToken token);


        #region 读取设备历史数据模块相关接口

        /// <summary>
        /// 读取带间隔类型的历史数据的概要信息
        /// </summary>
        public abstract void ReadRecordBasicInfoFromDevice(HistoricDataGroup historicDataGroup, IList<IntervalRecordGroupInfo> groupInfos, IRegisterAccessor regAccessor, AsyncCompletedEventHandler readGroupCompletedHandler);
        /// <summary>
        /// 读取带间隔类型的历史数据的概要信息
        /// </summary>
        public abstract void ReadRecordBasicInfoFromDevice(HistoricDataGroup historicDataGroup, IList<IntervalRecordGroupInfo> groupInfos, IRegisterAccessor regAccessor, AsyncCompletedEventHandler readGroupCompletedHandler,List<int> index);


        /// <summary>
        /// 根据组的概要信息读取完整信息
        /// </summary>
        /// <param name="groupBasicInfo">组的概要信息</param>
        /// <returns>读取到的记录集合</returns>
        public abstract IList<RecordData> ReadFromDevice(HistoricDataGroup historicDataGroup, IntervalRecordGroupInfo groupBasicInfo, int groupIndex, int dataIndex, int dataLen);

        /// <summary>
        /// Unlike the overload above, which returns the records it reads, this overload fills the
        /// caller-supplied recordDatas for a record index range within one segment of an interval
        /// group and returns a success flag.
        /// </summary>
        public abstract bool ReadFromDevice(HistoricDataGroup historicDataGroup, IntervalRecordGroupInfo groupBasicInfo, int groupIndex, int recordStartIndex, int recordEndIndex, int segmentIndex, IList<RecordData> recordDatas);
        #endregion
    }
}
