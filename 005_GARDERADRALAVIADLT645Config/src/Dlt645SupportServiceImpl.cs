/*
 * Loads device support packages from disk and serves their parameters, commands and event records
 * to the UI and to download code. BuildDevSupportEntity must run first. It resolves the package
 * folder for a device type and version, parses Model.xml and CommandInfo.xml into DataParam lists
 * and a tree, and may prepare an SOE record parser from RecordDataInfo.xml. It caches all of this
 * under an id of the form "type-DLT645version", which the other methods use to look data up, to
 * copy values between ParameterConfig objects and the cached DataParam objects, and to decode raw
 * SOE records into display rows. The model-path dictionary is static and shared by all instances,
 * while the parameter and record dictionaries belong to one instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.SupportPackage.Interface;
using GARDERA.DRALAVIA.SupportPackage.Src.Util;
using GARDERA.DRALAVIA.SupportPackage.Src.XmlParser;
using DeviceModel = GARDERA.DRALAVIA.SupportPackage.Src.Util.DeviceModel;

namespace GARDERA.DRALAVIA.DLT645Config
{
    public class Dlt645SupportServiceImpl : IDlt645SupportService
    {
        #region 字段
        /// <summary>
        /// 存放支持包详情的容器
        /// </summary>
        private static Dictionary<string, GARDERA.DRALAVIA.SupportPackage.Src.Util.DeviceModel> DevModelDict = new Dictionary<string, GARDERA.DRALAVIA.SupportPackage.Src.Util.DeviceModel>();
        /// <summary>
        /// 存放所有支持包中解析后的参数、定值、命令
        /// </summary>
        private Dictionary<string, List<DataParam>> _devDataParamsDict;

        /// <summary>
        /// Holds record parsers keyed by package id. It is filled only for packages whose
        /// RecordDataInfo.xml contains an SOE element, and GetSpecialDataItems("SOE") and
        /// ParseRecordDatas both need an entry here.
        /// </summary>
        private Dictionary<string, XmlParser_RecordDataInfo_DLT645> DevRecordInfoDict = new Dictionary<string, XmlParser_RecordDataInfo_DLT645>();

        /// <summary>
        /// 支持包存放路径
        /// </summary>
        private string _packageRootPath;
        #endregion 字段

        #region 构造函数
        public Dlt645SupportServiceImpl()
        {
            _devDataParamsDict = new Dictionary<string, List<DataParam>>();
        }
        #endregion 构造函数

        #region IDLT645SupportService 接口方法

        /// <summary>
        /// 加载支持包初始化方法，包的根路径在加载装置时确定，初始化加载包路径
        /// </summary>
        /// <param name="packageRootPath">支持包加载路径，自有的CET.IAS扩展</param>
        /// <param name="msg">异常信息</param>
        /// <returns>是否成功</returns>
        public bool Initialization(string packageRootPath, ref string msg)
        {
            // Only checks that the folder exists. On failure msg receives a resource text and the
            // stored root path is left unchanged.
            if (!System.IO.Directory.Exists(packageRootPath))
            {
                msg = Properties.Resources.Ext_Path_not_Exist;
                return false;
            }
            _packageRootPath = packageRootPath;
            return true;
        }

        /// <summary>
        /// 设备支持包实体构建的方法，根据IAS-SupportPackage框架提供的Config结构解析该设备相关协议xml配置文件的方法
        /// </summary>
        /// <param name="devType">设备类型</param>
        /// <param name="version">设备版本</param>
        /// <param name="rootNode">根节点</param>
        /// <param name="msg">异常信息</param>
        /// <returns>支持包Id:类型-版本-预留</returns>
        public string BuildDevSupportEntity(GARDERA.DRALAVIA.SupportPackage.Interface.DeviceSupport deviceSupport,
            string devType, string version, ref GARDERA.DRALAVIA.SupportPackage.Interface.TNode rootNode, ref string msg)
        {
            // 支持包Id:类型-版本-预留
            string dev_id = string.Format("{0}-DLT645{1}", devType, version);
            // Cache hit: when parameters for this id already exist and the caller passes a root
            // node, no XML is read and the node is returned untouched. The only work done is
            // adding a model-path entry if one is missing.
            if (_devDataParamsDict.ContainsKey(dev_id) && rootNode != null)
            {
                if (!DevModelDict.ContainsKey(dev_id))
                {
                    DeviceModel DevModel = new DeviceModel(devType, ProtocolType.DLT645, version);
                    var matched = deviceSupport.VersionLst.Where(ver => ver.VerName.Equals(version)).ToList();
                    // Several versions with the same name are told apart by VerType "dlt645", and
                    // First throws if none of them matches. A single match is used directly, and
                    // no match gives an empty path.
                    DevModel.ModelPath = matched.Count > 1 ? matched.First(ver => ver.VerType.ToString().ToLowerInvariant().Equals("dlt645")).PackagePath
                        : matched.Count == 1 ? matched[0].PackagePath : "";
                    DevModelDict.Add(dev_id, DevModel);
                }
                return dev_id;
            }
            string rootPath = "";
            IEnumerable<ProtocolVersion> result;
            result = from ProtocolVersion ver in deviceSupport.VersionLst where ver.VerName.Equals(version) select ver;
            // Uses the same version selection as above. With no match rootPath stays empty, so the
            // files below resolve against the current directory, for example just "Model.xml".
            if (result.Count() == 1)
            {
                rootPath = result.First().PackagePath;
            }
            else if (result.Count() > 1)
            {
                rootPath = result.First(ver => ver.VerType.ToString().ToLowerInvariant().Equals("dlt645")).PackagePath;
            }
            // 获取Model.xml文件
            string devConfigFilePath = Path.Combine(rootPath, "Model.xml");
            // 采用IAS-SupportPackage框架提供的解析方法，解析相关xml文件
            List<DataParam> devDataParams = GARDERA.DRALAVIA.DLT645Config.ConfigurationService.CreateDeviceConfiguration(devConfigFilePath);
            // 获取CommandInfo.xml文件
            string commandConfigFilePath = Path.Combine(rootPath, "CommandInfo.xml");
            // 采用IAS-SupportPackage框架提供的解析方法，解析相关xml文件
            devDataParams.AddRange(GARDERA.DRALAVIA.DLT645Config.ConfigurationService.CreateDeviceCommandInfo(commandConfigFilePath));
            // 设备支持包实体构造成功
            rootNode = new TNode("DLT645根节点", "root", "", 0);
            // 采用IAS-SupportPackage框架提供的解析方法，为节点赋值
            GARDERA.DRALAVIA.DLT645Config.ConfigurationService.GetConfigurationTreeNode(devConfigFilePath, ref rootNode);
            // Both files add their nodes to the same new root, which replaces whatever rootNode
            // the caller passed in.
            GARDERA.DRALAVIA.DLT645Config.ConfigurationService.GetCmdTreeNode(commandConfigFilePath, ref rootNode);

            // beSupportSOE becomes false exactly when the record file contains an SOE element, and
            // the block after the try runs only in that case.
            bool beSupportSOE = true;
            XDocument recordDataInfoDoc = new XDocument();
            // A missing or malformed RecordDataInfo.xml is swallowed and leaves SOE handling off.
            // If the SOE element has no ReadFunc child, First throws after the flag has already
            // been cleared, so Load still runs on the loaded document.
            try
            {
                recordDataInfoDoc = XDocument.Load(Path.Combine(rootPath, "RecordDataInfo.xml"));
                foreach (XElement element in recordDataInfoDoc.Root.Elements())
                {
                    if (element.Name == "SOE")
                    {
                        beSupportSOE = false;
                        XElement elem = element.Elements().First(o => o.Name == "ReadFunc");
                        // These ReadFunc attributes are overwritten in memory before parsing.
                        // TotalPointer names the StatusData.Total_SOE register that the block
                        // below defines, so the record parser can resolve it.
                        XmlHelper.SetElementAttr(elem, "Code", "11H", true);
                        XmlHelper.SetElementAttr(elem, "TotalPointer", "Reg(StatusData.Total_SOE)", true);
                        XmlHelper.SetElementAttr(elem, "RegNumOne", "16", true);
                        XmlHelper.SetElementAttr(elem, "AddrStart", "0", true);
                        break;
                    }
                }
            }
            catch
            { }

            if (!beSupportSOE)
            {
                // 为SOE数据解析定义特殊寄存器结构
                RegisterInfo _registers_soe = new RegisterInfo();
                RegisterRegion soe_region = new RegisterRegion("StatusData", 6000, RegCommFeature.NORMAL);
                soe_region.Add(new Register("StatusData", "Total_SOE",
                                                VarType.INT32, RWType.RW, RegCommFeature.NORMAL, 60001, -1));
                _registers_soe.Add(soe_region);
                XmlParser_RecordDataInfo_DLT645 _recordDataInfo_dlt645 = new XmlParser_RecordDataInfo_DLT645(devType, ProtocolType.DLT645, version,
                    _registers_soe, new Dictionary<string, XmlCommandMap>());
                string errMsg = "";
                // A load failure throws before anything for this id is cached, so the next call
                // repeats the whole build.
                if (!_recordDataInfo_dlt645.Load(recordDataInfoDoc, Path.Combine(rootPath, "RecordDataInfo.xml"), ref errMsg))
                {
                    throw new Exception(errMsg);
                }
                // Existing entries win: if record info for this id is still cached, the older
                // parser is kept and the new one is dropped.
                if (!DevRecordInfoDict.ContainsKey(dev_id))
                {
                    DevRecordInfoDict.Add(dev_id, _recordDataInfo_dlt645);
                }
            }

            // 将设备支持包解析的定值、参数、命令存入定义好的容器中提供给插件调用
            if (!_devDataParamsDict.ContainsKey(dev_id))
            {
                _devDataParamsDict.Add(dev_id, devDataParams);
            }

            if (!DevModelDict.ContainsKey(dev_id))
            {
                DeviceModel DevModel = new DeviceModel(devType, ProtocolType.DLT645, version);
                // The model path is the resolved package folder, which
                // QueryDevSupportPackagePathByPackageId returns later.
                DevModel.ModelPath = rootPath;
                DevModelDict.Add(dev_id, DevModel);
            }
            return dev_id;
        }

        /// <summary>
        /// 根据支持包构建界面参数Configs
        /// </summary>
        /// <param name="packageId">支持包标识:类型-版本-预留</param>
        /// <param name="groupName">节点名称，可为空</param>
        /// <returns></returns>
        public List<ParameterConfig> BuildParameterConfigs(string packageId, string groupName)
        {
            // Uri.Segments keep their trailing slash, for example "/", "Param/", "Volt" for
            // .../Param/Volt. A group in the middle of the path therefore matches only when
            // groupName includes that slash, while the last segment matches without it. An unknown
            // packageId throws KeyNotFoundException.
            var dataParams = _devDataParamsDict[packageId].Where(o => o.Uri.Segments.ToList().Exists(x => x == groupName))
                .ToList();

            List<ParameterConfig> parameterConfigs = new List<ParameterConfig>();
            ParameterConfig parameterConfig;
            foreach (var item in dataParams)
            {
                // 转换成界面参数类型
                parameterConfig = DataConvertService.ConvertDeviceToDisplay(item);
                // Items the converter service does not map come back as null and are left out.
                if (parameterConfig != null)
                {
                    parameterConfigs.Add(parameterConfig);
                }
            }
            return parameterConfigs;
        }

        /// <summary>
        /// 根据支持包构建界面命令Configs
        /// </summary>
        /// <param name="packageId">支持包标识:类型-版本-预留</param>
        /// <param name="groupName">节点名称，可为空</param>
        /// <returns></returns>
        public List<DLT645CommandInfo> BuildCommandConfigs(string packageId, string groupName)
        {
            // Uses the same group filter as BuildParameterConfigs, but only CommandDataParam items
            // are converted; other item types in the group are ignored.
            var dataParams = _devDataParamsDict[packageId].Where(o => o.Uri.Segments.ToList().Exists(x => x == groupName))
                .ToList();

            List<DLT645CommandInfo> commandInfoConfigs = new List<DLT645CommandInfo>();
            DLT645CommandInfo commandConfig;
            foreach (var data in dataParams)
            {
                // 转换成界面参数类型
                if (data is CommandDataParam)
                {
                    commandConfig = CommandConvert.ConvertDeviceToDisplay(data as CommandDataParam);
                    if (commandConfig != null)
                    {
                        commandInfoConfigs.Add(commandConfig);
                    }
                }
            }
            return commandInfoConfigs;
        }

        /// <summary>
        /// 根据支持包标识ID，清除指定的已解析的定值、参数、命令配置项
        /// </summary>
        /// <param name="supportId">类型-版本-预留</param>
        /// <param name="msg">异常信息</param>
        /// <returns>是否成功</returns>
        public bool ClearDevSupportPackageEntity(string supportId, ref string msg)
        {
            // msg is set only on success. The record parser and model path for the id stay cached,
            // so the next BuildDevSupportEntity reparses the parameters but keeps those older
            // entries.
            if (_devDataParamsDict != null && _devDataParamsDict.ContainsKey(supportId))
            {
                msg = string.Format(Properties.Resources.Clear_Ext_Success, supportId);
                // The list is emptied before it is removed, so any caller still holding this list
                // also sees it empty.
                _devDataParamsDict[supportId].Clear();
                _devDataParamsDict.Remove(supportId);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 根据支持包路径移除对应的DeviceSupportList及已解析的定值、参数、命令配置项
        /// </summary>
        /// <param name="packagePath">支持包路径</param>
        /// <param name="deviceSupportLst">DeviceSupportList对象</param>
        public void UnloadDevSupportPackage(string packagePath, DeviceSupportList deviceSupportLst)
        {
            if (deviceSupportLst != null)
            {
                foreach (var device in deviceSupportLst.DevLst)
                {
                    foreach (ProtocolVersion version in device.VersionLst)
                    {
                        if (version.PackagePath.Equals(packagePath))
                        {
                            // Rebuilds the id in the same "type-DLT645version" form that
                            // BuildDevSupportEntity uses and removes it from all three caches.
                            // Every version whose PackagePath equals packagePath exactly,
                            // case-sensitively, is removed.
                            string supportId = device.DevType + "-DLT645" + version.VerName;
                            if (_devDataParamsDict != null && _devDataParamsDict.ContainsKey(supportId))
                            {
                                _devDataParamsDict.Remove(supportId);
                            }
                            if (DevRecordInfoDict.ContainsKey(supportId))
                            {
                                DevRecordInfoDict.Remove(supportId);
                            }
                            if (DevModelDict.ContainsKey(supportId))
                            {
                                DevModelDict.Remove(supportId);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 根据支持包标识ID、通讯配置信息，对设备进行数据下载操作
        /// </summary>
        /// <param name="packageId">支持包Id</param>
        /// <param name="settings">通讯配置对象</param>
        /// <param name="deviceIds">设备id集</param>
        /// <param name="configGroups">配置列表</param>
        /// <returns>设备支持包批量下载器对象</returns>
        public IDlt645BatchDownloader BuildBatchDownloader(string packageId, CommunicationSettings settings, IList<ulong> deviceIds, IList<ParameterConfig> configGroups)
        {
            var deviceDataGroups = _devDataParamsDict[packageId];
            List<DataParam> dataParams = new List<DataParam>();
            DataParam dataParam;
            foreach (var configGroup in configGroups)
            {
                // A device item matches a config when its URI, passed through ReplaceHost with the
                // config URI's host, equals the config URI.
                if (deviceDataGroups.Exists(o => o.Uri.ReplaceHost(configGroup.Uri.Host) == configGroup.Uri))
                {
                    dataParam = deviceDataGroups.Find(o => o.Uri.ReplaceHost(configGroup.Uri.Host) == configGroup.Uri);
                    // 将设备支持包解析出的参数对象的Value设置为用户在界面修改的Value值
                    DataConvertService.ConvertDisplayValueToDevice(configGroup, dataParam);

                    dataParams.Add(dataParam);
                }
            }

            return null;
        }

        /// <summary>
        /// 根据支持包标识ID，下载配置组对应的数据列表，数据包括参数，定值，命令
        /// </summary>
        /// <param name="packageId">支持包Id</param>
        /// <param name="configGroups">配置组</param>
        /// <returns>设备配置集</returns>
        public IList<DataParam> GetDeviceDataItems(string packageId, IList<ParameterConfig> configGroups)
        {
            var deviceDataGroups = _devDataParamsDict[packageId];
            List<DataParam> dataParams = new List<DataParam>();
            DataParam dataParam;
            foreach (var configGroup in configGroups)
            {
                try
                {
                    // A config matches either an item's own URI or, for a command, the URI of its
                    // CommandParameter. On a command match, the parameter object is the one that
                    // receives the value and is returned. Find returns the first match in list
                    // order.
                    if (deviceDataGroups.Exists(o => o.Uri.ReplaceHost(configGroup.Uri.Host) == configGroup.Uri || (o is CommandDataParam && (o as CommandDataParam).CommandParameter != null
                        && (o as CommandDataParam).CommandParameter.Uri.ReplaceHost(configGroup.Uri.Host) == configGroup.Uri)))
                    {
                        dataParam = deviceDataGroups.Find(o => o.Uri.ReplaceHost(configGroup.Uri.Host) == configGroup.Uri || (o is CommandDataParam && (o as CommandDataParam).CommandParameter != null
                            && (o as CommandDataParam).CommandParameter.Uri.ReplaceHost(configGroup.Uri.Host) == configGroup.Uri));

                        if (dataParam is CommandDataParam)
                        {
                            dataParam = (dataParam as CommandDataParam).CommandParameter;
                        }
                        // 将设备支持包解析出的参数对象的Value设置为用户在界面修改的Value值
                        DataConvertService.ConvertDisplayValueToDevice(configGroup, dataParam);

                        // The returned items are the cached DataParam objects taken from
                        // _devDataParamsDict, not copies.
                        dataParams.Add(dataParam);
                    }
                }
                catch (Exception)
                {
                    // Any exception while matching or converting, such as a config that is not the
                    // expected subclass, is replaced by a NullReferenceException saying the
                    // configuration file is incompatible and a new scheme should be created.
                    throw new NullReferenceException("该配置文件不兼容，请创建新的配置方案！");
                }
            }
            return dataParams;
        }
        /// <summary>
        /// 批量将设备中的数据转换到UI层，在下载配置、批量消令操作后进行该操作
        /// </summary>
        /// <param name="configGroups">配置组</param>
        /// <param name="devDataGroups">设备配置数据项</param>
        public void ParseDeviceConfigData(IList<ParameterConfig> configGroups, IList<DataParam> devDataGroups)
        {
            foreach (var configGroup in configGroups)
            {
                // Configs without a matching device item keep their current value. When several
                // items match, the first one in devDataGroups is used.
                if (devDataGroups.Any(o => o.Uri.ReplaceHost(configGroup.Uri.Host) == configGroup.Uri))
                {
                    var dataParam = devDataGroups.First(o => o.Uri.ReplaceHost(configGroup.Uri.Host) == configGroup.Uri);
                    // 将支持包解析的所有定值、参数、命令设置到界面上
                    DataConvertService.ConvertDeviceToDisplay(dataParam, configGroup);
                }
            }
        }

        /// <summary>
        /// 根据支持包标识ID，获取该ID对应的模板文件全路径
        /// </summary>
        /// <param name="packageId">类型-版本-预留</param>
        /// <returns>模板文件全路径</returns>
        public string QueryDevSupportPackagePathByPackageId(string packageId)
        {
            // Returns null for an unknown id. A known id can still return an empty string when
            // BuildDevSupportEntity found no matching version.
            if (DevModelDict.ContainsKey(packageId))
            {
                return DevModelDict[packageId].ModelPath;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 根据项目ID获取设备解析的参数、命令项中特定属性
        /// </summary>
        /// <param name="packageId">支持包标识ID</param>
        /// <param name="itemType">获取预定义参数项的数据</param>
        /// <returns></returns>
        public IList<DataParam> GetSpecialDataItems(string packageId, string itemType)
        {
            var dataParams = _devDataParamsDict[packageId];
            if (itemType.Equals("SOE"))
            {
                // RecordTotal from the parsed RecordDataInfo limits how many items come back: with
                // RecordTotal 10 and 32 items whose URI contains "SOE", the first 10 in list order
                // are returned. The id must be in DevRecordInfoDict, or KeyNotFoundException is
                // thrown. Contains here is ordinal and case-sensitive, so "SoeIndex" alone does
                // not match "SOE".
                int Num_SOE = (DevRecordInfoDict[packageId].RecordXmlInfo["SOE"].RecordExecCmdMap as XmlParseRecordCommandMap).BasicInfo.RecordTotal;
                List<DataParam> list = dataParams.FindAll(o => o.Uri.ToString().Contains("SOE"));
                return list.Take(Num_SOE).ToList();
            }
            else if (itemType.Equals("SoeIndex"))
            {
                List<DataParam> list = dataParams.FindAll(o => o.Uri.ToString().Contains("SoeIndex"));
                return list;
            }
            // Any other itemType throws.
            throw new NotImplementedException();
        }



        /// <summary>
        /// 解析记录项内容信息
        /// </summary>
        /// <param name="packageId">支持包标识:类型-版本-预留</param>
        /// <param name="dataParams">记录项原始数据</param>
        /// <param name="recordType">要解析的记录项种类（例如SOE、波形文件等）</param>
        /// <returns>记录项显示信息</returns>
        /// <exception cref="NotImplementedException">尚有未实现的记录类型</exception>
        public IList<Dictionary<string, Object>> ParseRecordDatas(string packageId, IList<DataParam> dataParams, string recordType)
        {
            // Only "SOE" records are accepted; null, empty or any other type throws
            // NotImplementedException before any lookup.
            string[] _supportedRecordType = { "SOE" };
            if (string.IsNullOrEmpty(recordType) || !_supportedRecordType.Contains(recordType))
            {
                // 暂不支持的记录
                throw new NotImplementedException();
            }
            IList<Dictionary<string, Object>> _records = new List<Dictionary<string, Object>>();
            if (recordType.Equals("SOE"))
            {
                if (!DevRecordInfoDict.ContainsKey(packageId))
                {
                    throw new ArgumentException("未找到指定的支持包");
                }
                switch (packageId)
                {
                    // The switch has only a default branch, so every package id goes through the
                    // same SOE parser.
                    default:
                        foreach (var dataparam in dataParams)
                        {
                            // Every item must be a PlainDataParam carrying raw bytes in Value. One
                            // wrong item aborts the whole call, and no partial list is returned.
                            if (!(dataparam is PlainDataParam))
                            {
                                throw new ArgumentException("PlainDataParam is required!");
                            }
                            byte[] SOE_Record = (dataparam as PlainDataParam).Value;
                            Dictionary<string, Object> _SOE_Record = ParseSOERecord(packageId, SOE_Record);
                            _records.Add(_SOE_Record);
                        }
                        break;
                }
            }
            else
            {
                throw new NotImplementedException();
            }
            return _records;
        }



        /// <summary>
        /// Decodes one SOE record, read in this order: a 2-byte event type, an 8-byte timestamp, a
        /// 2-byte DPI and a 4-byte record value. It returns one row keyed by the four column names:
        /// time, event type, description and record value.
        /// </summary>
        private Dictionary<string, Object> ParseSOERecord(String packageId, byte[] data)
        {
            string[] _columnname = new string[] { "时间", "事件类型", "描述", "记录值" };

            Stream SOE_Stream = new MemoryStream(data);
            byte[] tmpBytes_2 = new byte[2];
            byte[] tmpBytes_4 = new byte[4];
            byte[] tmpBytes_8 = new byte[8];

            // 事件类型
            SOE_Stream.Read(tmpBytes_2, 0, tmpBytes_2.Length);
            // Byte 1 is the class and byte 0 the subclass, each parsed as one BCD byte. Together
            // they select the parse table entry below.
            long SOEClass = ConvertHelper.ParseIntVal(new byte[] { tmpBytes_2[1] }, true);
            long SOESubclass = ConvertHelper.ParseIntVal(new byte[] { tmpBytes_2[0] }, true);

            // 时标
            SOE_Stream.Read(tmpBytes_8, 0, tmpBytes_8.Length);
            // After the reversal, bytes 0 to 5 hold year, month, day, hour, minute and second, and
            // milliseconds come from the last two bytes, passed as [7] then [6]. Every field is
            // parsed with BCD on, and the year counts from 2000.
            Array.Reverse(tmpBytes_8);
            int year = (int)ConvertHelper.ParseIntVal(new byte[] { tmpBytes_8[0] }, true);
            int month = (int)ConvertHelper.ParseIntVal(new byte[] { tmpBytes_8[1] }, true);
            int day = (int)ConvertHelper.ParseIntVal(new byte[] { tmpBytes_8[2] }, true);
            int hour = (int)ConvertHelper.ParseIntVal(new byte[] { tmpBytes_8[3] }, true);
            int minute = (int)ConvertHelper.ParseIntVal(new byte[] { tmpBytes_8[4] }, true);
            int second = (int)ConvertHelper.ParseIntVal(new byte[] { tmpBytes_8[5] }, true);
            int millisecond = (int)ConvertHelper.ParseIntVal(new byte[] { tmpBytes_8[7], tmpBytes_8[6] }, true);
            DateTime time;
            try
            {
                time = new DateTime(2000 + year, month, day, hour, minute, second, millisecond);
            }
            catch (System.Exception)
            {
                // Out-of-range fields, such as month 0 or milliseconds above 999, make the
                // constructor throw. The row then shows DateTime.MaxValue instead of the call
                // failing.
                time = System.DateTime.MaxValue;
            }

            // DPI
            SOE_Stream.Read(tmpBytes_2, 0, tmpBytes_2.Length);
            // The DPI is parsed as BCD, and its decimal text is then looked up in the table's DPI
            // list.
            long _DPI = ConvertHelper.ParseIntVal(tmpBytes_2, true);

            // 记录数据物理量
            SOE_Stream.Read(tmpBytes_4, 0, tmpBytes_4.Length);

            string SOEType = "";
            string SOEDesc = "";
            string _RecordVal = "";
            // 匹配SOE类型
            var recordInfo = DevRecordInfoDict[packageId];
            var XmlRecordInfoInterface = recordInfo.RecordXmlInfo["SOE"].RecordExecCmdMap as XmlParseRecordCommandMap;
            var _soeParseTableLst = XmlRecordInfoInterface.RecordVarLst;
            // Tables are matched on both class and subclass. A pair with no table gives "unknown
            // event type" text with the numbers and an empty record value.
            var _soeParseTable = _soeParseTableLst.FirstOrDefault(o => (o as SOEParseTable_DLT645).SOEClass == SOEClass && (o as SOEParseTable_DLT645).SOESubclass == SOESubclass);
            if (_soeParseTable == null)
            {
                SOEType = string.Format("未知事件类型:{0}", SOEClass);
                SOEDesc = string.Format("未知事件类型:{0}", SOESubclass);
            }
            else
            {
                int _desc_index = 0;
                SOEParseTable_DLT645 tabel = _soeParseTable as SOEParseTable_DLT645;
                SOEType = tabel.SOEType;
                // A DPI not found in DPILst falls back to index 0. For example, DPILst ["1","2"]
                // with DPI 2 selects DescLst[1].
                if (tabel.DPILst.Contains(_DPI.ToString()))
                {
                    _desc_index = tabel.DPILst.IndexOf(_DPI.ToString());
                }
                SOEDesc = tabel.DescLst[_desc_index];
                // The value is parsed as BCD by default, and the first RecordValLst entry can
                // override that. IsBcd "0" switches to binary. HighBitDirection "1" treats the top
                // bit of the last byte as a sign: it is cleared in tmpBytes_4 and the magnitude is
                // negated, as in NumericalConvert.SetDeviceRawData.
                long _record_value = ConvertHelper.ParseIntVal(tmpBytes_4, true);
                // 最高位为符号位时按带符号数重新解析
                if (tabel.RecordValLst.Count > 0)
                {
                    var recordRaw = tabel.RecordValLst[0];
                    bool notBcd = !string.IsNullOrEmpty(recordRaw.IsBcd) && recordRaw.IsBcd.Equals("0");
                    _record_value = ConvertHelper.ParseIntVal(tmpBytes_4, !notBcd);
                    if (!string.IsNullOrEmpty(recordRaw.HighBitDirection) && recordRaw.HighBitDirection.Equals("1"))
                    {
                        int sign = (tmpBytes_4[tmpBytes_4.Length - 1] >> 7) & 0x01;
                        tmpBytes_4[tmpBytes_4.Length - 1] ^= ((byte)(tmpBytes_4[tmpBytes_4.Length - 1] & 0x80));
                        _record_value = ConvertHelper.ParseIntVal(tmpBytes_4, !notBcd);
                        if (sign == 1)
                        {
                            _record_value = -_record_value;
                        }
                    }
                }
                // 获取参数的解析信息
                if (tabel.RecordValLst.Count > 0)
                {
                    var recordInfo1 = tabel.RecordValLst[0];
                    
                    // 计算记录参数值
                    double des = Convert.ToDouble(Convert.ToDecimal(_record_value) * Convert.ToDecimal(recordInfo1.Mag));
                    string str = NumericalConfig.FormatNumber(des, des.GetType(), recordInfo1.Format);
                    _RecordVal = string.Format("{0}: {1}{2}", recordInfo1.DescLst[0], str, recordInfo1.Unit);
                }
            }
            // Keys follow the _columnname order. The time is stored as a DateTime object and the
            // other values as strings.
            return new Dictionary<string, Object>() { { _columnname[0], time }, { _columnname[1], SOEType }, { _columnname[2], SOEDesc }, { _columnname[3], _RecordVal } };
        }
        #endregion IDLT645SupportService 接口方法
    }
}
