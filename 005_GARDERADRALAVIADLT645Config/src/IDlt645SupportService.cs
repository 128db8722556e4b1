/*
 * Declares the operations a DL/T 645 device support package service offers: loading packages from
 * a root path, building support entities and parameter and command configurations, creating batch
 * downloaders, and turning data items into parsed records. Most lookups are keyed by a package id,
 * while unloading goes by package path. Methods that return bool also hand back a message through
 * a ref string.
 */
using GARDERA.DRALAVIA.SupportPackage.Interface;
using GARDERA.DRALAVIA.EasyConfig;
using System.Collections.Generic;
using System;
namespace GARDERA.DRALAVIA.DLT645Config
{
    public interface IDlt645SupportService
    {
        /// <summary>
        /// 初始化支持包
        /// </summary>
        /// <param name="packageRootPath"></param>
        bool Initialization(String packageRootPath,ref String msg);

        /// <summary>
        /// 创建应用层支持包实体
        /// </summary>
        String BuildDevSupportEntity(DeviceSupport deviceSupport, String devType, String version, ref TNode rootNode, ref String msg);

        /// <summary>
        /// 构建参数配置组件所需的参数配置模型。
        /// </summary>
        List<ParameterConfig> BuildParameterConfigs(String packageId, String groupName);

        /// <summary>
        /// Takes the same package id and group name as BuildParameterConfigs, but yields command
        /// descriptions instead of parameter models.
        /// </summary>
        List<DLT645CommandInfo> BuildCommandConfigs(String packageId, String groupName);


        /// <summary>
        /// 清空支持模型核心实体对象
        /// </summary>
        bool ClearDevSupportPackageEntity(String supportId, ref String msg);

        void UnloadDevSupportPackage(String packagePath, DeviceSupportList deviceSupportLst);
        /// <summary>
        /// 构建下载器
        /// </summary>
        IDlt645BatchDownloader BuildBatchDownloader(String packageId, CommunicationSettings settings, IList<UInt64> deviceIds, IList<ParameterConfig> configGroups);

        IList<DataParam> GetDeviceDataItems(String packageId, IList<ParameterConfig> configGroups);

        /// <summary>
        /// Returns nothing, so any parsed result can only appear in the passed lists or in the
        /// implementer's state.
        /// </summary>
        void ParseDeviceConfigData(IList<ParameterConfig> configGroups, IList<DataParam> devDataGroups);
        // 根据packageId获取该支持包所在的具体路径
        String QueryDevSupportPackagePathByPackageId(String packageId);

        IList<DataParam> GetSpecialDataItems(String packageId, String itemType);

        /// <summary>
        /// Each parsed record comes back as a string-keyed dictionary of loosely typed values.
        /// </summary>
        IList<Dictionary<String, Object>> ParseRecordDatas(String packageId, IList<DataParam> dataParams, String recordType);
    }
}
