/*
 * Reads a statistical data group from an online device and exports it as a report. The constructor
 * builds a config accessor from the device's support package and communication service, and
 * resolves the group by its URI. ReadData reads the group's history first and then the
 * configuration values of its items. ExportData flattens each group item into a RecordData keyed
 * by the group's property names, and writes the list through the report service. Report failures
 * are turned into a ReportSheetException that carries the group URI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.Historical.Properties;
using GARDERA.DRALAVIA.Toolkits.Interface;

namespace GARDERA.DRALAVIA.Historical
{
    public class StatisticalDataReader : HistoricDataReader
    {
        private readonly DeviceDataAccessor _dataAccessor;

        public StatisticalDataGroup DataGroup
        {
            get;
            private set;
        }

        public StatisticalDataReader(GARDERA.DRALAVIA.EasyConfig.Uri groupUri)
            : base(groupUri)
        {
            _dataAccessor = DeviceDataAccessor.BuildConfigAccessor(OnlineDevice.ModelInfo.SupportPackageId, OnlineDevice.Device.DevCommService);
            DataGroup = (StatisticalDataGroup)OnlineDevice.FindFunctionGroupByUri(groupUri);
        }

        /// <summary>
        /// 从原始设备读取数据，并记录在内存
        /// </summary>
        /// <param name="token"></param>
        /// <exception cref="GARDERA.DRALAVIA.Historical.DeviceException">当读取设备出现异常应该抛出该异常</exception>
        public override void ReadData(System.Threading.CancellationToken token)
        {
            //读取历史数据
            DataGroup.ReadFromDevice(_dataAccessor, token);

            //读取配置数据
            _dataAccessor.ReadFromDevice(DataGroup.DataItemCollection, token);
        }

        /// <summary>
        /// 导出记录
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="token"></param>
        /// <param name="condition">不使用</param>
        /// <exception cref="GARDERA.DRALAVIA.EasyConfig.ReportSheetException">可能抛出该异常</exception>
        /// <exception cref="OperationCanceledException">如果导出过程出现取消，抛出异常，调用者可能需要回退重做</exception>
        public override void ExportData(string filePath, System.Threading.CancellationToken token, DataQueryCondition condition = null)
        {
            IReportService service = BusinessInstanceCreator.Instance<IReportService>();

            string strError;
            // The report is initialised before any records are converted. On failure the service's
            // error text goes into the exception, and nothing is written.
            if (!service.InitConfigReport(filePath, out strError))
            {
                throw new ReportSheetException(DataGroup.Uri, strError);
            }

            List<RecordData> listRecords = new List<RecordData>();
            ConvertDataItemToRecord(DataGroup.DataItemCollection, listRecords);
            var reportDataList = EasyConfig.Src.Converter.ConfigReportConverter.RecordHistoricalDataConvertToReportData(DataGroup.GroupName,DataGroup.DataPropertyName,listRecords);
            
            if (!service.WriteDataToConfigReport(reportDataList, out strError, true))
            {
                throw new ReportSheetException(DataGroup.Uri, strError);
            }
        }

        /// <summary>
        /// Each GroupConfig item becomes one record, and items of any other type are skipped.
        /// Property name 0 holds the group name, and sub-item k fills property name k + 1.
        /// </summary>
        private void ConvertDataItemToRecord(IList<ParameterConfig> dataItemCollection, IList<RecordData> recordCollection)
        {
            for (int i = 0; i < dataItemCollection.Count; i++)
            {
                GroupConfig group = dataItemCollection[i] as GroupConfig;
                // Sub-item k writes to DataPropertyName[k + 1], so the name list needs at least
                // one more entry than there are sub-items. Groups that fall short are skipped
                // rather than indexed past the end.
                if(group != null && DataGroup.DataPropertyName.Count > group.SubConfigs.Count)
                {
                    RecordData record = new RecordData();
                    record.Properties[DataGroup.DataPropertyName[0]] = group.Name;
                    for (int k = 0; k < group.SubConfigs.Count; k++)
                    {
                        StructConfig structConfig = group.SubConfigs[k] as StructConfig;
                        // A date sub-item sets the record time instead of a named property, so its
                        // k + 1 slot stays unset.
                        if (structConfig != null && (structConfig.StructType == "DATETIME" || structConfig.StructType == "DATETIMENOMS"))
                        {
                            // An invalid-data marker flags the whole record but still lets the
                            // remaining sub-items fill their properties.
                            if (structConfig.Value == Resources.InvalidData)
                            {
                                record.IsInvalid = true;
                                continue;
                            }

                            // DateTime.Parse uses the current culture and throws FormatException
                            // on text it cannot parse, which aborts the export.
                            record.Time = DateTime.Parse(structConfig.Value);
                            continue;
                        }

                        if (group.SubConfigs[k] is NumericalConfig)
                        {
                            NumericalConfig numConfig = (NumericalConfig)group.SubConfigs[k];
                            // Numerical items store their value together with their unit. All
                            // other items fall through to the plain Value below.
                            record.Properties[DataGroup.DataPropertyName[k + 1]] = numConfig.Value + numConfig.Unit;
                            continue;
                        }

                        record.Properties[DataGroup.DataPropertyName[k + 1]] = group.SubConfigs[k].Value;
                    }

                    recordCollection.Add(record);
                }
            }
        }
    }
}
