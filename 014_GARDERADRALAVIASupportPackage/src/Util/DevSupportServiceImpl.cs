/*
 * Keeps an in-memory registry of device support packages found under a root directory, and answers
 * lookups, data parsing, reads and command runs against them. Initialization scans each
 * subdirectory for the five required XML files. It reads each version.xml and groups the packages
 * by device type into a shared DeviceSupportList, taking each type's options from its newest
 * package. BuildDevSupportEntity then parses a package's register, command, model and record XML
 * into a DeviceModel, cached in a static dictionary under a support id; most other public methods
 * look that id up and return null or false when it is missing. Import and unload edit the version
 * list at runtime and drop cached models whose path matches. All state is static, and
 * Initialization is expected to run first, since devLstInfo and CachedVar are null until then.
 */
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.SupportPackage.Interface;
using GARDERA.DRALAVIA.SupportPackage.Src.Common;
using GARDERA.DRALAVIA.SupportPackage.Src.XmlParser;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GARDERA.DRALAVIA.SupportPackage.Src.Util
{
    /// <summary>
    /// Holds no instance state: every member reads or writes the static fields below, so all
    /// instances see the same packages and cached models.
    /// </summary>
    public class DevSupportServiceImpl : Interface.IDevSupportService
    {
        #region 类私有字段
        /// <summary>
        /// Static and shared. It is null until Initialization, replaced again by
        /// BuildDevSupportStructuredList, and edited in place by import and unload.
        /// </summary>
        private static DeviceSupportList devLstInfo = null;//包含支持情况及最新的预操作选项和UI元素名称
        /// <summary>
        /// Keys are support ids built as devType + "-" + protocol name + version, with no separator
        /// between protocol and version; device type M1, a protocol named P and version 2 give
        /// "M1-P2". Entries are added only after a full successful parse.
        /// </summary>
        private static Dictionary<string, DeviceModel> DevModelDict = new Dictionary<string, DeviceModel>(); //因为底层多协议同时读取数据的情况，字典的键需要将支持包的协议带上
        /// <summary>
        /// Recreated on every Initialization, which discards earlier values. ReadRecordData writes
        /// frozen-data record numbers into it before a read command runs.
        /// </summary>
        public static CachedVarManager CachedVar;

        /// <summary>
        /// The five file names a directory must contain to count as a package. They are compared in
        /// lowercase and accessed by fixed index: 0 version, 1 reg, 2 model, 3 commandinfo, 4
        /// recorddatainfo. Reordering them changes which file each parser opens.
        /// </summary>
        static string[] packageFiles = new string[]
            {
              "version.xml", 
              "reg.xml", 
              "model.xml", 
              "commandinfo.xml", 
              "recorddatainfo.xml"
            };
        #endregion
        
        #region 接口实现
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="packageRootPath">支持包的存放目录</param>
        /// <param name="msg">经过其它业务封装过的消息信息</param>
        /// <returns></returns>
        public bool Initialization(String packageRootPath, ref string msg)
        {
            // Starts with the success text; each failure path below overwrites it. Models already
            // in DevModelDict are left untouched by re-initialization.
            msg = Properties.Resources.INIS;
            // 初始化
            devLstInfo = new DeviceSupportList();
            Expression.Initialization();
            // A new cache each time, so frozen-data numbers stored before a re-initialization are
            // gone.
            CachedVar = new CachedVarManager();
            // 扫描所有支持
            if (Directory.Exists(packageRootPath))
            {
                // Scanning also fails when the directory exists but holds no valid package,
                // because an empty package list counts as failure.
                if (!ScanDevSupportPackagePath(packageRootPath))
                {
                    msg = Properties.Resources.INIF;
                    return false;
                }
            }
            else
            {
                msg = Properties.Resources.INIF;
                return false;
            }

            return true;
        }

        /// <summary>
        /// 根据设备类型查询支持包模型
        /// </summary>
        /// <param name="devType">设备类型</param>
        /// <param name="protocolType">协议类型</param>
        /// <param name="version">协议版本</param>
        /// <param name="msg">经过其它业务封装过的消息信息</param>
        /// <returns>支持包ID。</returns>
        public string BuildDevSupportEntity(String devType,ProtocolType protocolType, string version, ref TNode rootNode, ref string msg)
        {
            // Cached models are searched first with DeviceModel's three-argument Equals, so each
            // device, protocol and version combination is parsed only once. After
            // BuildDevSupportCompleteHandle has run for that id, a hit here hands back a null root
            // node.
            var exist = false;
            var supportId = "";

            foreach (var item in DevModelDict)
            {
                if (item.Value.Equals(devType, protocolType, version))
                {
                    exist = true;
                    rootNode = item.Value.Model.RootNode;
                    supportId = item.Key;
                    break;
                }
            }

            if (!exist)
            {
                // 创建数据支持包实体
                DeviceModel model = new DeviceModel(devType,protocolType,version);
                // The path comes from the version list built at scan or import time, not from the
                // cached models.
                string path = QueryDevSupportPackagePath(devType, protocolType, version);

                // An empty path means the device type, or the protocol and version pair, was not
                // found exactly once. This is the only failure that returns null.
                if (String.IsNullOrWhiteSpace(path))
                {
                    msg = string.Format(Properties.Resources.NoDriver, devType, protocolType, version);
                    return null;
                }
                // 创建数据支持包实体
                if (ParseDevModel(path, model, ref msg))
                {
                    // Example: devType "M1", a protocol named P and version "2.0" give the id
                    // "M1-P2.0". QueryDevSupportPackageDefaultOption later splits ids like this on
                    // '-'.
                    supportId = devType + "-" + protocolType.ToString() + version;
                    rootNode = model.Model.RootNode;
                    DevModelDict.Add(supportId, model);
                }
            }

            return supportId;
        }

        /// <summary>
        /// Releases the model tree after a caller has finished with it. The DeviceModel stays
        /// cached, so registers, commands and records keep working. Later GetModelRootNode calls,
        /// and BuildDevSupportEntity hits for this id, return a null root.
        /// </summary>
        public void BuildDevSupportCompleteHandle(string supportId)
        {
            // 清除树形结构内存
            if (!DevModelDict.ContainsKey(supportId))
            {
                return;
            }
            if (DevModelDict[supportId].Model == null)
            {
                return;
            }
            if (DevModelDict[supportId].Model.RootNode == null)
            {
                return;
            }
            //递归删除树形结构所有节点下子节点列表
            DevModelDict[supportId].Model.RootNode.ChildrenNodes.Clear();
            DevModelDict[supportId].Model.RootNode = null;
            // Forces a full collection and waits for finalizers so the released tree is reclaimed
            // at once. This blocks the calling thread for the whole collection.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// 删除数据支持包实体
        /// </summary>
        /// <param name="supportId">支持包ID</param>
        /// <param name="msg">经过其它业务封装过的消息信息</param>
        /// <returns>true-成功|false-失败</returns>
        public bool ClearDevSupportPackageEntity(String supportId, ref String msg)
        {
            // A null or unknown id returns false without changing msg. DeviceModel.Clear runs
            // before the entry is removed, so the model's own data is released as well as its key.
            if (DevModelDict != null && supportId != null && DevModelDict.ContainsKey(supportId))
            {
                msg = string.Format(Properties.Resources.ClearSupportSuccessed,supportId);
                DevModelDict[supportId].Clear();
                DevModelDict.Remove(supportId);

                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取设备支持列表
        /// </summary>
        /// <returns>设备支持列表</returns>
        public DeviceSupportList GetDevSupportLst()
        {
            // Returns the shared instance itself, so changes a caller makes to it change the
            // registry. Before Initialization it is null.
            return devLstInfo;
        }

        /// <summary>
        /// 获取某个数据项的基本信息
        /// </summary>
        /// <param name="supportId">支持包ID</param>
        /// <param name="recordName">数据项名称</param>
        /// <returns>基本信息对象</returns>
        public RecordBasicInfo GetRecordBasicInfo(String supportId, String recordName)
        {
            // Both the id and the record name must be known; otherwise the result is null rather
            // than an exception.
            if (DevModelDict.ContainsKey(supportId) && DevModelDict[supportId].RecordDataInfo.RecordXmlInfo.ContainsKey(recordName))
            {
                return DevModelDict[supportId].RecordDataInfo.RecordXmlInfo[recordName].GetRecordBasicInfo();
            }
            return null;
        }

        public List<String> GetFiledNames(string supportId, string field)
        {
            // Only the field name "RecordXmlInfo" is recognised; any other name yields null. There
            // is no ContainsKey check here, so an unknown supportId throws KeyNotFoundException.
            if (field.Equals("RecordXmlInfo"))
            {
                return DevModelDict[supportId].RecordDataInfo.RecordXmlInfo.Keys.ToList();
            }
            return null;
        }

        public List<string> GetPluginTypesOfTreeNode(string supportId)
        {
            if (DevModelDict.ContainsKey(supportId))
            {
                // Returns the model's own list, not a copy.
                return DevModelDict[supportId].Model.ConfigTypeLst;
            }
            return null;
        }

        public Dictionary<string,string> GetPluginTypesOfMenuBar(string supportId)
        {
            var results = new Dictionary<string, string>();
            if (DevModelDict.ContainsKey(supportId))
            {
                // Only records whose runtime type is exactly DataRecorderXmlInfo contribute,
                // because the check uses GetType() == rather than is; subclasses are skipped.
                foreach(var item in DevModelDict[supportId].RecordDataInfo.RecordXmlInfo)
                {
                    var type = String.Empty;
                    if (item.Value.GetType() == typeof(DataRecorderXmlInfo))
                    {
                        var dataRecorderInfo = item.Value as DataRecorderXmlInfo;
                        type = dataRecorderInfo.BasicInfo.Type;
                    }

                    if (!String.IsNullOrWhiteSpace(type))
                    {
                        // Keyed by the record's BasicInfo.Type. Two records with the same type
                        // would make Dictionary.Add throw. Types outside the DataRecorder and
                        // EnergyBill families map to an empty display name.
                        results.Add(type, GetRecordNameBasedType(type));
                    }
                }
            }
            return results;
        }

        public TNode GetModelRootNode(string supportId)
        {
            if (DevModelDict.ContainsKey(supportId))
            {
                // Becomes null once BuildDevSupportCompleteHandle has released the tree for this
                // id.
                return DevModelDict[supportId].Model.RootNode;
            }
            return null;
        }

        public List<String> GetTriggeredRegLst(string supportId)
        {
            if (DevModelDict.ContainsKey(supportId))
            {
                return DevModelDict[supportId].CommandInfo.GetTriggeredRegLst();
            }
            return null;
        }

        /// <summary>
        /// 查询寄存器实体
        /// </summary>
        /// <param name="regName">寄存器名称</param>
        /// <returns>寄存器实体对象</returns>
        public RegisterBase QueryRegEntity(String supportId, String regName)
        {
            // Forwards to the static variant so other classes can resolve registers without an
            // instance.
            return QueryRegEntity_Internal(supportId, regName);
        }

        public DataRecorderVar QueryRecorderVarConfig(string supportId, string recordName, int varId)
        {
            if (DevModelDict.ContainsKey(supportId))
            {
                // Accepts names containing "DataRecorder" and the exact name "EnergyBill";
                // "EnergyBillEx1" and similar return null here. The record must really be a
                // DataRecorderXmlInfo, because the as cast below yields null for any other type.
                if (recordName.Contains("DataRecorder") || recordName.Equals("EnergyBill"))
                {
                    if (DevModelDict[supportId].RecordDataInfo.RecordXmlInfo.ContainsKey(recordName))
                    {
                        var recorderXmlInfo = DevModelDict[supportId].RecordDataInfo.RecordXmlInfo[recordName] as DataRecorderXmlInfo;
                        return recorderXmlInfo.QueryRecorderVarConfig(varId);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 查找设备包的存储路径
        /// </summary>
        /// <param name="supportId">设备支持包ID</param>
        /// <returns>支持包的存储路径</returns>
        public string QueryDevSupportPackagePathByPackageId(String supportId)
        {
            // ModelPath is the package directory as ParseDevModel stored it, with no trailing
            // separator.
            if (DevModelDict.ContainsKey(supportId))
            {
                return DevModelDict[supportId].ModelPath;
            }
            return null;
        }

        public string QueryDevSupportPackageIDByPackagePath(string packagePath)
        {
            // Returns null when no cached model has this exact path, or when more than one does.
            return QuerySupportPakageId(packagePath);
        }

        public string QueryDevSupportPackageDefaultOption(string supportId)
        {
            string defOpt = string.Empty;
            // Recovers the device type from the support id. Example: "AB-P1.0" splits into two
            // parts, giving devType "AB"; "AB-CD-P1.0" splits into three, giving "AB-CD". A device
            // type with two hyphens would be cut to its first two segments.
            var splitArr = supportId.Split('-');
            var devType = splitArr[0];
            if (splitArr.Length > 2)
            {
                devType = splitArr[0] + "-" + splitArr[1];
            }
            // Needs exactly one matching device type; otherwise the result is the empty string.
            var matchDevLst = devLstInfo.DevLst.Where(dev => dev.DevType == devType);
            if (matchDevLst.Count() == 1)
            {
                List<OptionSeg> matchOptLst = matchDevLst.First().OptionLst;
                for (int i = 0; i < matchOptLst.Count; i++)
                {
                    // Only mandatory options that have at least one command contribute, each as
                    // Name:Key using the first command's key. Example: option A with first key k1
                    // and mandatory B with first key k2 give "A:k1,B:k2,".
                    if (matchOptLst[i].OptCmdLst.Count != 0 && !matchOptLst[i].IsOptional)
                    {
                        defOpt = defOpt + matchOptLst[i].Name + ":" + matchOptLst[i].OptCmdLst[0].Key + ",";
                    }
                }
            }
            if (defOpt.Length > 0)
            {
                // Drops the trailing comma left by the loop, so "A:k1,B:k2," becomes "A:k1,B:k2".
                defOpt = defOpt.Substring(0, defOpt.Length - 1);
            }
            return defOpt;
        }
        #endregion

        #region 内部方法调用
        /// <summary>
        /// 内部查询寄存器实体
        /// </summary>
        /// <param name="regName">寄存器名称</param>
        /// <returns>寄存去实体对象</returns>
        public static RegisterBase QueryRegEntity_Internal(String supportId, String regName)
        {
            // Whatever GetRegister returns for an unknown register name is passed through
            // unchanged; an unknown supportId gives null.
            if (DevModelDict.ContainsKey(supportId))
            {
                return DevModelDict[supportId].RegisterInfo.RegInfo.GetRegister(regName);
            }
            return null;
        }
        #endregion

        #region 支持包操作
        /// <summary>
        /// Registers packagePath itself as the package location and edits only the in-memory
        /// version list. It does not touch cached models, except that a replaced version's model is
        /// dropped.
        /// </summary>
        public bool ImportDevSupportPackage(string packagePath, ref string supportId, ref string msg)
        {
            // 规定支持包的目录一定是三级
            // 路径下至少要有5个文件
            string[] subFiles = Directory.GetFiles(packagePath);
            // 判断路径下是否包含规定的五个文件
            if (subFiles.Count() >= 5)
            {
                // Each path is split on backslashes only. Its last segment is trimmed and
                // lowercased, then compared with the five required names. Extra files are allowed;
                // exactly five matches are needed.
                int fileCount = subFiles.Select(file => file.Split('\\')).Count(fileName =>
                    fileName[fileName.Length - 1].Trim().ToLowerInvariant() == packageFiles[0] ||
                    fileName[fileName.Length - 1].Trim().ToLowerInvariant() == packageFiles[1] ||
                    fileName[fileName.Length - 1].Trim().ToLowerInvariant() == packageFiles[2] ||
                    fileName[fileName.Length - 1].Trim().ToLowerInvariant() == packageFiles[3] ||
                    fileName[fileName.Length - 1].Trim().ToLowerInvariant() == packageFiles[4]);

                if (fileCount == 5)
                {
                    // A missing or unreadable version.xml returns false, with msg set by
                    // ParseDevVersion.
                    DevPackageVersion package = ParseDevVersion(packagePath + "\\" + packageFiles[0], ref msg);
                    if (package == null)
                    {
                        return false;
                    }
                    // 添加支持包路径
                    package.ProtoVersion.PackagePath = packagePath;
                    // 第一级判断设备类型是否支持
                    if (devLstInfo.DeviceTypeExist(package.DevType))
                    {
                        // Three outcomes: a known type with a known protocol version is replaced,
                        // a known type with a new version is appended, and an unknown type is
                        // added as a new device.
                        if (devLstInfo.ProtocolVersionExist(package.DevType, package.ProtoVersion))
                        {
                            // Re-importing an existing protocol version overwrites its entry in
                            // place. The cached model for the replaced entry's path is then dropped
                            // so the next build reparses the new files.
                            var oldPackagePath = QueryDevSupportPackagePath(package.DevType, package.ProtoVersion.VerType, package.ProtoVersion.VerName);
                            if (ReplaceOldProtocolVersionSupportPackage(packagePath, package, ref msg))
                            {
                                // If the old package was never built, the lookup gives null. The
                                // clear call then returns false, yet the import still reports true
                                // and supportId comes back null. A failed replace falls through to
                                // return false, with the message the replace method set.
                                supportId = QueryDevSupportPackageIDByPackagePath(oldPackagePath);
                                ClearDevSupportPackageEntity(supportId, ref msg);
                                return true;
                            }
                        }
                        else
                        {
                            // The added version also becomes the source of the device's options,
                            // whatever its version number.
                            return AddNewProtocolVersionSupportPackage(packagePath, package, ref msg);
                        }
                    }
                    else
                    {
                        // A device type not seen before is added with this package as its only
                        // version.
                        return AddNewDevTypeSupportPackage(packagePath, package, ref msg);
                    }
                }
                else
                {
                    // Five or more files were present, but not all five required names.
                    msg = Properties.Resources.FNC;
                }
            }
            else
            {
                // Fewer than five files, so the required set cannot be present.
                msg = Properties.Resources.FNC;
            }

            return false;
        }
        
        /// <summary>
        /// Finds the first version whose PackagePath equals packagePath exactly as a string. It
        /// removes that version, removes the device when it has no versions left, and drops the
        /// cached model with the same path. Returns false when nothing matches or Initialization
        /// has not run.
        /// </summary>
        public bool UnloadDevSupportPackage(String packagePath, ref String msg)
        {
            
            if (devLstInfo != null)
            {
                foreach (var curDevInfo in devLstInfo.DevLst)
                {
                    foreach (var curDevVer in curDevInfo.VersionLst)
                    {
                        if (curDevVer.PackagePath.Equals(packagePath))
                        {
                            // The method returns right after these removals. Continuing either
                            // foreach after changing its list would make the enumerator throw.
                            curDevInfo.VersionLst.Remove(curDevVer);
                            if (curDevInfo.VersionLst.Count == 0)
                            {
                                devLstInfo.DevLst.Remove(curDevInfo);
                            }
                            // Unlike ClearDevSupportPackageEntity, this removes the cached model
                            // without calling its Clear.
                            RemoveDevModelByPackagePath(packagePath);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        #region 工具方法

        /// <summary>
        /// 解析设备数据
        /// </summary>
        /// <param name="supportId">支持包ID</param>
        /// <param name="recordName">数据项的名称</param>
        /// <param name="startAddr">数据的起始地址</param>
        /// <param name="inData">待解析的数据</param>
        /// <param name="outResult">解析后的数据</param>
        /// <returns>true-成功|false-失败</returns>
        public bool ParseRecordData(String supportId, String recordName, UInt16 startAddr, Byte[] inData, out List<IParsedRawData> outResult)
        {
            // outResult stays null when the id or record is unknown. When both are found the
            // result is true, whatever the parse command returns.
            outResult = null;
            if (DevModelDict.ContainsKey(supportId) && DevModelDict[supportId].RecordDataInfo.RecordXmlInfo.ContainsKey(recordName))
            {
                outResult = DevModelDict[supportId].RecordDataInfo.RecordXmlInfo[recordName].ExecuteParseCommand(startAddr, inData);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 解析设备数据
        /// </summary>
        /// <param name="supportId">支持包ID</param>
        /// <param name="recordName">数据项的名称</param>
        /// <param name="startAddr">数据的起始地址</param>
        /// <param name="inData">待解析的数据</param>
        /// <param name="validLength">随机读取的有效数据长度</param>
        /// <param name="outResult">解析后的数据</param>
        /// <returns>true-成功|false-失败</returns>
        public bool ParseRecordData(string supportId, String recordName, UInt16 startAddr, Byte[] inData, int validLength, out List<IParsedRawData> outResult)
        {
            outResult = null;
            if (DevModelDict.ContainsKey(supportId) && DevModelDict[supportId].RecordDataInfo.RecordXmlInfo.ContainsKey(recordName))
            {
                // Only the first validLength bytes are parsed, so validLength must not exceed
                // inData.Length, or Array.Copy throws. Example: a 256-byte buffer with validLength
                // 40 parses just those 40 bytes from startAddr.
                byte[] data = new byte[validLength];
                Array.Copy(inData, 0, data, 0, validLength);
                outResult = DevModelDict[supportId].RecordDataInfo.RecordXmlInfo[recordName].ExecuteParseCommand(startAddr, data);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 读取设备数据
        /// </summary>
        /// <param name="supportId">支持包ID</param>
        /// <param name="recordName">数据项的名称</param>
        /// <param name="regAccess">数据项注册的操作代理对象</param>
        /// <param name="recordDataNumber">冻结数据的序号</param>
        /// <returns>true-成功|false-失败</returns>
        public bool ReadRecordData(string supportId, String recordName, IRegisterAccessor regAccess, int recordDataNumber = -1)
        {
            if (DevModelDict.ContainsKey(supportId) && DevModelDict[supportId].RecordDataInfo.RecordXmlInfo.ContainsKey(recordName))
            {
                // Only the daily and monthly frozen-data record names, each with its Ex1 to Ex3
                // variants, can be read. Any other record returns false before a command runs.
                if (!CheckReadableRecordType(recordName))
                {
                    return false;
                }

                Dictionary<string, object> outData = new Dictionary<string, object>();
                // The default -1 means no record number. Zero or more is stored under the daily or
                // monthly key, chosen by the record name, before the read command runs.
                if (recordDataNumber > -1)
                {
                    if (CheckReadableRecordType(recordName, typeof(DailyFrozenDataXmlInfo)))
                    {
                        CachedVar.SetPropertyVal("DailyFrozenData_Number", recordDataNumber);
                    }
                    else if (CheckReadableRecordType(recordName, typeof(MonthlyFrozenDataXmlInfo)))
                    {
                        CachedVar.SetPropertyVal("MonthlyFrozenData_Number", recordDataNumber);
                    }
                }
                
                // This replaces the empty dictionary created above.
                outData = DevModelDict[supportId].RecordDataInfo.RecordXmlInfo[recordName].ExecuteReadCommand(regAccess);
                if (outData != null && outData.Count > 0)
                {
                    foreach (var item in outData)
                    {
                        // Each returned key names a register, and its value is written to that
                        // register's "Value" property. A null or empty result makes the call
                        // return false.
                        regAccess.SetRegProperty(item.Key, "Value", item.Value);
                    }

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 执行触发器
        /// </summary>
        /// <param name="supportId">设备支持包ID</param>
        /// <param name="srcRegId">产生触发器的寄存器ID</param>
        /// <param name="regAccess">数据项注册的操作代理对象</param>
        /// <returns>true-成功|false-失败</returns>
        public bool ExecuteTrigger(string supportId, string srcRegId, IRegisterAccessor regAccess)
        {
            if (DevModelDict.ContainsKey(supportId))
            {
                // Commands are scanned in dictionary order. Only the first command whose trigger
                // list contains srcRegId runs, even if later ones list it too.
                foreach (var item in DevModelDict[supportId].CommandInfo.CmdDict)
                {
                    var trgList = item.Value.TriggerVarList;
                    var tmpLst = trgList.Where(trg => trg == srcRegId);
                    if (tmpLst.Count() > 0)
                    {
                        // RunCommandFunc always reports true, so false comes only from an unknown
                        // id or no matching trigger.
                        return RunCommandFunc(item.Value, regAccess);
                    }
                }
            }
            return false;
        }
  
        public bool ExecuteCommand(String supportId, String cmdName, IRegisterAccessor regAccess)
        {
            if (DevModelDict.ContainsKey(supportId))
            {
                if (DevModelDict[supportId].CommandInfo.CmdDict.ContainsKey(cmdName))
                {
                    var cmdMap = DevModelDict[supportId].CommandInfo.CmdDict[cmdName];

                    // Returns false only for an unknown id or command name; running the command
                    // itself always reports true.
                    return RunCommandFunc(cmdMap, regAccess);
                }
            }
            return false;
        }

        public bool ExecuteCommand(String supportId, String cmdName, IRegisterAccessor regAccess, ref IDictionary<string, string> optionDictionary)
        {
            if (DevModelDict.ContainsKey(supportId))
            {
                if (DevModelDict[supportId].CommandInfo.CmdDict.ContainsKey(cmdName))
                {
                    var cmdMap = DevModelDict[supportId].CommandInfo.CmdDict[cmdName];

                    // The same options dictionary is passed by ref to every function node in turn.
                    return RunCommandFunc(cmdMap, regAccess, ref optionDictionary);
                }
            }
            return false;
        }

        public bool CalcExpressionValue(String expression, IRegisterAccessor regAccess, ref Double result, bool isReadFromDev = false)
        {
            // Needs no support package: a new DataExpression is built from the text on every call,
            // and isReadFromDev is handed to its constructor.
            DataExpression dataExpression = new DataExpression(expression, isReadFromDev);
            
            return dataExpression.GetDataVal(ref result, regAccess, DataValType.Val, null);
        }

        public FontBasicInfo GetFontConfigInfo(string supportId)
        {
            // The font, logic and role files are optional, so a package without them yields null
            // here.
            if (DevModelDict.ContainsKey(supportId) && DevModelDict[supportId].FontDataInfo != null)
            {
                return DevModelDict[supportId].FontDataInfo.FontXmlInfo.GetFontConfigInfo();
            }
            return null;
        }

        public LogicConfigInfo GetLogicConfigInfo(string supportId)
        {
            if (DevModelDict.ContainsKey(supportId) && DevModelDict[supportId].LogicDataInfo != null)
            {
                return DevModelDict[supportId].LogicDataInfo.LogicInfo;
            }
            return null;
        }

        public RoleStruct GetRoleInfoData(string supportId)
        {
            if (DevModelDict.ContainsKey(supportId) && DevModelDict[supportId].RoleDataInfo != null)
            {
                return DevModelDict[supportId].RoleDataInfo.RoleXmlInfo;
            }
            return null;
        }

        public bool ExecScript(string supportId, string scriptName, string[] parameters, ref string result)
        {
            if (DevModelDict.ContainsKey(supportId))
            {
                // The script name is appended to ModelPath with no separator, so it must begin
                // with one. "pkg\A" plus "\calc.txt" gives "pkg\A\calc.txt", but plus "calc.txt"
                // gives "pkg\Acalc.txt".
                var scriptPath = DevModelDict[supportId].ModelPath + scriptName;
                if (File.Exists(scriptPath))
                {
                    var context = File.ReadAllText(scriptPath);
                    
                    // A missing file returns false; otherwise the result and return value come
                    // from Expression.GetExecString.
                    return Expression.GetExecString(context, parameters, ref result);
                }
            }
            return false;
        }

        #endregion

        #region 私有方法
        /// <summary>
        /// 扫描所有支持包
        /// </summary>
        /// <param name="rootPath"></param>
        /// <returns></returns>
        private Boolean ScanDevSupportPackagePath(String rootPath)
        {
            // Only the direct subdirectories of rootPath are examined, each as one candidate
            // package, and GetFiles does not recurse. Directories without the five files, or whose
            // version.xml fails to load, are skipped silently and their message is discarded.
            var devTypeDirs = Directory.GetDirectories(rootPath);
            var packageList = new List<DevPackageVersion>();
            foreach (var item in devTypeDirs)
            {
                string[] subFiles = Directory.GetFiles(item);
                string msg = "";
                // 规定支持包的目录一定是三级
                // 路径下至少要有5个文件
                if (subFiles.Count() >= 5)
                {
                    # region 统计路径下规定文件的个数
                    // Counts files whose trimmed, lowercased name equals one of the five required
                    // names; exactly five matches mark a package.
                    int fileCount = subFiles.Select(file => file.Split('\\')).Count(fileName =>
                        fileName[fileName.Length - 1].Trim().ToLowerInvariant() == packageFiles[0] ||
                        fileName[fileName.Length - 1].Trim().ToLowerInvariant() == packageFiles[1] ||
                        fileName[fileName.Length - 1].Trim().ToLowerInvariant() == packageFiles[2] ||
                        fileName[fileName.Length - 1].Trim().ToLowerInvariant() == packageFiles[3] ||
                        fileName[fileName.Length - 1].Trim().ToLowerInvariant() == packageFiles[4]);
                    #endregion

                    if (fileCount == 5)
                    {
                        // 这种情况是合法的支持包
                        DevPackageVersion package = ParseDevVersion(item + "\\" + packageFiles[0], ref msg);
                        // The directory becomes the package path, which later drives
                        // QueryDevSupportPackagePath and ParseDevModel.
                        if (package != null)
                        {
                            package.ProtoVersion.PackagePath = item;
                            packageList.Add(package);
                        }
                    }
                }
            }
            // Succeeds only when at least one valid package was collected.
            return BuildDevSupportStructuredList(packageList);
        }

        /// <summary>
        /// 构造结构化显示列表
        /// </summary>
        /// <param name="packageLst"></param>
        /// <returns></returns>
        private Boolean BuildDevSupportStructuredList(List<DevPackageVersion> packageLst)
        {
            // On an empty list, devLstInfo keeps the empty instance made by Initialization.
            if (packageLst == null || packageLst.Count == 0)
            {
                return false;
            }
            var devSortPackageListDict = new Dictionary<String, List<DevPackageVersion>>();
            // 初始化驱动支持列表
            devLstInfo = new DeviceSupportList();
            // 把device类型相同的放在一起
            foreach (DevPackageVersion package in packageLst)
            {
                // Groups packages by device type in the order the directories were listed.
                if (!devSortPackageListDict.ContainsKey(package.DevType))
                {
                    devSortPackageListDict.Add(package.DevType, new List<DevPackageVersion>());
                }
                devSortPackageListDict[package.DevType].Add(package);
            }

            foreach (KeyValuePair<string, List<DevPackageVersion>> keyPair in devSortPackageListDict)
            {
                DeviceSupport devPackInfo = new DeviceSupport();
                devPackInfo.DevType = keyPair.Key;
                DevPackageVersion curMaxVerPack = null;
                // 取出最新协议包对应的操作选项
                for (int i = 0; i < keyPair.Value.Count; i++)
                {
                    // The first package starts as the newest. A later one replaces it when it is
                    // either a higher version or built later. Example: A at version 2 built
                    // earlier, then B at version 1 built later; B wins on build date, so list
                    // order affects the result.
                    if (i == 0 || (i > 0 && (keyPair.Value[i].VersionSuperTo(curMaxVerPack) || keyPair.Value[i].BuildDate > curMaxVerPack.BuildDate)))
                    {
                        curMaxVerPack = keyPair.Value[i];
                    }
                    // Every package's protocol version and realtime info are kept in parallel
                    // lists, in the same order, whichever package wins.
                    devPackInfo.VersionLst.Add(keyPair.Value[i].ProtoVersion);
                    devPackInfo.RealtimeInfoLst.Add(keyPair.Value[i].RealtimeInfo);
                }
                // Every group holds at least one package, so the first iteration always sets
                // curMaxVerPack.
                if(curMaxVerPack != null)
                {
                    // The device's online match command and option list come only from the chosen
                    // package.
                    devPackInfo.OnlineOptionMatchCmd = curMaxVerPack.OnlineOptionMatchCmd;
                    devPackInfo.OptionLst = curMaxVerPack.OptSegLst;
                }
                else
                {
                    return false;
                }
                devLstInfo.Add(devPackInfo);
            }
            return true;
        }

        /// <summary>
        /// 根据devType,protocolType,version查询驱动支持列表结构中的驱动支持包
        /// </summary>
        /// <param name="devType"></param>
        /// <param name="protocolType"></param>
        /// <param name="version"></param>
        /// <returns></returns>
        private String QueryDevSupportPackagePath(String devType, ProtocolType protocolType, String version)
        {
            // Returns the empty string, never null, when the device type or the protocol and
            // version pair does not occur exactly once. Versions are compared case-sensitively.
            string path = "";
            var devLst = devLstInfo.DevLst.Where<DeviceSupport>(dev => dev.DevType == devType);
            if (devLst.Count() == 1)
            {
                DeviceSupport dev = devLst.First<DeviceSupport>();
                List<ProtocolVersion> verLst = dev.VersionLst;
                var curVerLst = verLst.Where(ver => ver.VerType == protocolType && ver.VerName.Equals(version));
                if (curVerLst.Count() == 1)
                {
                    path = curVerLst.First().PackagePath;
                }
            }
            return path;
        }

        /// <summary>
        /// 执行命令
        /// </summary>
        /// <param name="cmdMap"></param>
        /// <param name="regAccess"></param>
        /// <returns></returns>
        private bool RunCommandFunc(XmlCommandMap cmdMap, IRegisterAccessor regAccess)
        {
            // All conditions are evaluated before any function node runs, so a node's effect on
            // registers cannot change the condition results of later nodes. Return values of
            // XMLNodeRun are ignored, and the method always reports true.
            var funcResult = GetFuncConditionExecResult(cmdMap, regAccess);

            foreach (var item in cmdMap.FunNode)
            {
                var runMsg = "";
                var runResult = false;
                // Nodes whose condition has a precomputed result get it, and their
                // IsGetConditionResultOuter flag is set; otherwise runResult stays false.
                if (funcResult.ContainsKey(item.condition))
                {
                    runResult = funcResult[item.condition];
                    item.IsGetConditionResultOuter = true;
                }

                var allOk = item.XMLNodeRun(regAccess, ref runMsg, runResult);
            }
            return true;
        }

        /// <summary>
        /// 执行包含options参数的命令
        /// </summary>
        /// <param name="cmdMap"></param>
        /// <param name="regAccess"></param>
        /// <param name="optionDictionary"></param>
        /// <returns></returns>
        private bool RunCommandFunc(XmlCommandMap cmdMap, IRegisterAccessor regAccess, ref IDictionary<string, string> optionDictionary)
        {
            var funcResult = GetFuncConditionExecResult(cmdMap, regAccess);
            foreach (var item in cmdMap.FunNode)
            {
                var runMsg = "";
                var runResult = false;
                if (funcResult.ContainsKey(item.condition))
                {
                    runResult = funcResult[item.condition];
                    item.IsGetConditionResultOuter = true;
                }
                // Same sequence as the overload above, except that the shared options dictionary
                // travels by ref through each node.
                var allOk = item.XMLNodeRun(regAccess, ref runMsg, ref optionDictionary, runResult);
            }
            return true;
        }
        
        private Dictionary<string, bool> GetFuncConditionExecResult(XmlCommandMap cmdMap, IRegisterAccessor regAccess)
        {
            Dictionary<string, XMLFunctionBase> conditionFunc = new Dictionary<string, XMLFunctionBase>();
            Dictionary<string, bool> funcResult = new Dictionary<string, bool>();

            // Removes duplicate conditions by their text, keeping the first node for each. Nodes
            // that share a condition string therefore share one evaluation.
            foreach (var item in cmdMap.FunNode)
            {
                if (!conditionFunc.ContainsKey(item.condition))
                {
                    conditionFunc.Add(item.condition, item);
                }
            }

            if (conditionFunc.Count > 0)
            {
                Dictionary<string, string> tmpConditionMatchTable = new Dictionary<string, string>();
                // One match table is shared by all conditions evaluated in this call and emptied
                // afterwards, so nothing carries over between commands.
                foreach (var item in conditionFunc)
                {
                    funcResult.Add(item.Key, item.Value.GetCondition(item.Key, regAccess, tmpConditionMatchTable));
                }
                tmpConditionMatchTable.Clear();
            }

            return funcResult;
        }

        private bool ParseDevSupportList(ref string msg)
        {
            return false;
        }

        private Boolean RemoveDevModelByPackagePath(string path)
        {
            // Removes the cached model without calling its Clear. Returns false when no single
            // model matches the path.
            String supportId = QuerySupportPakageId(path);
            if (supportId != null)
            {
                DevModelDict.Remove(supportId);
                return true;
            }
            return false;
        }

        private String QuerySupportPakageId(string path)
        {
            // Path matching is exact string equality on ModelPath. An empty dictionary, no match,
            // or more than one match all yield null.
            if (DevModelDict != null && DevModelDict.Count > 0)
            {
                var curModel = DevModelDict.Where(model => model.Value.ModelPath.Equals(path));
                if (curModel.Count() == 1)
                {
                    return curModel.First<KeyValuePair<String, DeviceModel>>().Key;
                }
            }
            return null;
        }

        private DevPackageVersion ParseDevVersion(String versionPath, ref String msg)
        {
            // A missing file sets Error_EVI. A load failure replaces the parser's message with
            // EDF, so callers see only the generic text.
            if (File.Exists(versionPath))
            {
                XmlParser_Version versionParser = new XmlParser_Version();
                if (!versionParser.Load(versionPath, ref msg))
                {
                    msg = Properties.Resources.EDF;
                    return null;
                }
                return versionParser.PakageVer;
            }
            msg = Properties.Resources.Error_EVI;
            return null;
        }

        /// <summary>
        /// 解析数据，构造数据支持包内存对象，主要加载reg、commandinof、model
        /// </summary>
        /// <param name="packagePath"></param>
        /// <param name="model"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private Boolean ParseDevModel(String packagePath, DeviceModel model, ref String msg)
        {
            // The order matters: registers load first because the command parser needs RegInfo,
            // and the model and record parsers need both RegInfo and CmdDict. The first failure
            // returns false and leaves model partly filled; the caller only caches it on success.
            model.ModelPath = packagePath;
            // 解析reg.xml
            model.RegisterInfo = new XmlParser_Register(model.DevType, model.Protocol, model.Version);
            // Status for each step is also written to the console, in addition to msg on failure.
            if (model.RegisterInfo.Load(packagePath + "\\" + packageFiles[1], ref msg))
            {
                Console.WriteLine(Properties.Resources.RS);
            }
            else
            {
                Console.WriteLine(Properties.Resources.RF);
                msg = Properties.Resources.RF;
                return false;
            }

            // 解析commandinfo
            model.CommandInfo = new XmlParser_Command(model.DevType, model.Protocol, model.Version, model.RegisterInfo.RegInfo);
            if (model.CommandInfo.Load(packagePath + "\\" + packageFiles[3], ref msg))
            {
                Console.WriteLine(Properties.Resources.CS);
            }
            else
            {
                Console.WriteLine(Properties.Resources.CF);
                msg = Properties.Resources.CF;
                return false;
            }

            // 解析model
            model.Model = new XmlParser_Model(model.DevType, model.Protocol, model.Version, model.RegisterInfo.RegInfo, model.CommandInfo.CmdDict);
            if (model.Model.Load(packagePath + "\\" + packageFiles[2], ref msg))
            {
                Console.WriteLine(Properties.Resources.MS);
            }
            else
            {
                Console.WriteLine(Properties.Resources.MF);
                msg = Properties.Resources.MF;
                return false;
            }

            // 解析RecordDataInfo
            model.RecordDataInfo = new XmlParser_RecordDataInfo(model.DevType, model.Protocol, model.Version, model.RegisterInfo.RegInfo, model.CommandInfo.CmdDict);
            if (model.RecordDataInfo.Load(packagePath + "\\" + packageFiles[4], ref msg))
            {
                Console.WriteLine(Properties.Resources.RDS);
            }
            else
            {
                Console.WriteLine(Properties.Resources.RDF);
                msg = Properties.Resources.RDF;
                return false;
            }

            // 解析FontDataInfo
            if (File.Exists(packagePath + "\\" + "FontDataInfo.xml"))
            {
                model.FontDataInfo = new XmlParser_FontDataInfo(model.DevType, model.Protocol, model.Version);
                if (model.FontDataInfo.Load(packagePath + "\\" + "FontDataInfo.xml", ref msg))
                {
                    Console.WriteLine(Properties.Resources.FS);
                }
                else
                {
                    Console.WriteLine(Properties.Resources.FF);
                    msg = Properties.Resources.FF;
                    return false;
                }
            }

            // 解析LogicDataInfo
            if (File.Exists(packagePath + "\\" + "LogicDataInfo.xml"))
            {
                model.LogicDataInfo = new XmlParser_LogicDataInfo(model.DevType, model.Protocol, model.Version);
                if (model.LogicDataInfo.Load(packagePath + "\\" + "LogicDataInfo.xml", ref msg))
                {
                    Console.WriteLine(Properties.Resources.LS);
                }
                else
                {
                    Console.WriteLine(Properties.Resources.LF);
                    msg = Properties.Resources.LF;
                    return false;
                }
            }

            //解析RoleInfo
            if (File.Exists(packagePath + "\\" + "RoleDataInfo.xml"))
            {
                // The role parser also receives RegInfo, so it depends on the register step having
                // succeeded.
                model.RoleDataInfo = new XmlParser_RoleInfo(model.RegisterInfo.RegInfo, model.DevType, model.Protocol, model.Version);
                if (model.RoleDataInfo.Load(packagePath + "\\" + "RoleDataInfo.xml", ref msg))
                {
                    Console.WriteLine(Properties.Resources.RDIS);
                }
                else
                {
                    Console.WriteLine(Properties.Resources.RDIF);
                    msg = Properties.Resources.RDIF;
                    return false;
                }
            }
            
            return true;
        }

        /// <summary>
        /// 提取实际需要对外开放的寄存器
        /// </summary>
        /// <param name="supportId"></param>
        private void ExtractValidRegLst(string supportId)
        {
            // Prunes the register info to the registers referenced by commands, records or the
            // model tree, each compared as "RegionName.RegName". It reads Model.RootNode, which
            // BuildDevSupportCompleteHandle sets to null.
            if (DevModelDict.ContainsKey(supportId))
            {
                RegisterInfo regInfo = DevModelDict[supportId].RegisterInfo.RegInfo;
                List<String> regNameLst = new List<string>();

                Dictionary<string, XmlCommandMap> cmdDict = DevModelDict[supportId].CommandInfo.CmdDict;
                Dictionary<string, RecordXmlInfoBase> recordDataInfoDict = DevModelDict[supportId].RecordDataInfo.RecordXmlInfo;
                
                foreach (var cmdItem in cmdDict)
                {
                    List<String> tempLst = ExtractValidRegister.ExtractValidRegNameLstFromCmd(cmdItem.Value, regInfo);
                    ExtractValidRegister.AddRegName(tempLst, regNameLst);
                }

                foreach (var recordItem in recordDataInfoDict)
                {
                    ExtractValidRegister.AddRegName(ExtractValidRegister.ExtractValidRegNameLstFromRecordXml(recordItem.Value), regNameLst);
                }

                List<String> nodeRegName = ExtractValidRegister.ExtractValidRegNameLstFromNode(DevModelDict[supportId].Model.RootNode);
                ExtractValidRegister.AddRegName(nodeRegName, regNameLst);

                // Both loops walk backwards, so RemoveAt never shifts an index that has not been
                // visited yet. Regions left with no registers are removed too.
                for (int i = regInfo.RegionList.Count - 1; i >= 0; i--)
                {
                    var region = regInfo.RegionList[i];
                    for (int j = region.RegList.Count - 1; j >= 0; j--)
                    {
                        IEnumerable<String> v_lst = regNameLst.Where(reg => reg == region.RegList[j].RegionName + "." + region.RegList[j].RegName);
                        if (v_lst.Count() == 0)
                        {
                            region.RegList.RemoveAt(j);
                        }
                    }
                    if (region.RegList.Count == 0)
                    {
                        regInfo.RegionList.RemoveAt(i);
                    }
                }
            }
        }

        private String GetRecordNameBasedType(String type)
        {
            var recordName = "";
            // Maps the DataRecorder and EnergyBill families, Ex1 to Ex3 included, to their display
            // resource. Any other type gives the empty string.
            switch (type)
            {
                case "DataRecorder":
                case "DataRecorderEx1":
                case "DataRecorderEx2":
                case "DataRecorderEx3":
                    recordName = Properties.Resources.TimerRecord;
                    break;
                case "EnergyBill":
                case "EnergyBillEx1":
                case "EnergyBillEx2":
                case "EnergyBillEx3":
                    recordName = Properties.Resources.EnergyBill;
                    break;
                default:
                    break;
            }
            return recordName;
        }

        #region 添加，更新或者删除支持包

        private Boolean AddNewDevTypeSupportPackage(string packagePath, DevPackageVersion package, ref String msg)
        {
            // Returns false only when the package is null or Initialization has not run. The new
            // device gets a one-element version list and this package's options.
            if (package != null)
            {
                if (devLstInfo != null)
                {
                    List<ProtocolVersion> verLst = new List<ProtocolVersion>();
                    verLst.Add(package.ProtoVersion);
                    DeviceSupport devInfo = new DeviceSupport(package.DevType, verLst, package.OnlineOptionMatchCmd, package.OptSegLst);
                
                    devLstInfo.DevLst.Add(devInfo);
                    return true;
                }
            }
            return false;
        }

        private Boolean AddNewProtocolVersionSupportPackage(string packagePath, DevPackageVersion package, ref String msg)
        {
            if (package != null)
            {
                if (devLstInfo != null)
                {
                    // Get returns null for an unknown device type, which yields false.
                    DeviceSupport devInfo = devLstInfo.Get(package.DevType);
                    if (devInfo == null)
                    {
                        return false;
                    }
                    devInfo.VersionLst.Add(package.ProtoVersion);
                    // Unlike the startup scan, which takes options from the newest package, here
                    // the most recently added version supplies them.
                    devInfo.OnlineOptionMatchCmd = package.OnlineOptionMatchCmd;
                    devInfo.OptionLst = package.OptSegLst;

                        return true;
                }
            }
            return false;
        }

        private Boolean ReplaceOldProtocolVersionSupportPackage(string packagePath, DevPackageVersion package, ref string msg)
        {
            if (package != null)
            {
                if (devLstInfo != null)
                {
                    DeviceSupport devInfo = devLstInfo.Get(package.DevType);
                    if (devInfo == null)
                    {
                        return false;
                    }

                    int index = -1;
                    // Finds the entry with the same version name and protocol type. Replacing it
                    // in place keeps its position in the list.
                    foreach (var item in devInfo.VersionLst)
                    {
                        if (item.VerName == package.ProtoVersion.VerName && item.VerType == package.ProtoVersion.VerType)
                        {
                            index = devInfo.VersionLst.IndexOf(item);
                            break;
                        }
                    }

                    if (index >= 0)
                    {
                        devInfo.VersionLst[index] = package.ProtoVersion;
                        devInfo.OnlineOptionMatchCmd = package.OnlineOptionMatchCmd;
                        devInfo.OptionLst = package.OptSegLst;

                        return true;
                    }
                    else
                    {
                        // The only failure that sets msg: the device exists but holds no matching
                        // protocol version.
                        msg = Properties.Resources.Error_OverwriteFalied;
                    }  
                }
            }
            return false;
        }

        private Boolean DeleteSupportPackFiles(DevPackageVersion package)
        {
            // The local layout is RootPath\DevType\ followed by the protocol name and version
            // joined with no separator. Deletion stops at the first exception, and files deleted
            // before it stay deleted.
            var localPath = DevSupportConfigPath.RootPath() + "\\" + package.DevType + "\\" + package.ProtoVersion.VerType.ToString() + package.ProtoVersion.VerName;
            foreach (var item in packageFiles)
            {
                try
                {
                    File.Delete(localPath + "\\" + item);
                }
                catch (Exception ex) //捕获异常
                {
                    return false;
                }
            }
            return true;
        }

        private Boolean CopySupportPackageFilesToLocalPath(string packagePath, DevPackageVersion package)
        {
            // The target directory is created when missing. File.Copy without an overwrite flag
            // throws when a target file exists, so an existing copy makes this return false. Files
            // already copied remain.
            var localPath = DevSupportConfigPath.RootPath() + "\\" + package.DevType + "\\" + package.ProtoVersion.VerType.ToString() + package.ProtoVersion.VerName;
            if (!Directory.Exists(localPath))
            {
                Directory.CreateDirectory(localPath);
            }
            foreach (var item in packageFiles)
            {
                try
                {
                    File.Copy(packagePath + "\\" + item, localPath + "\\" + item);

                }
                catch (Exception ex) //捕获异常
                {
                    return false;
                }
            }

            return true;
        }

        private Boolean CheckReadableRecordType(String recordType, Type type = null)
        {
            // With no type given, any of the eight daily or monthly frozen-data names passes. With
            // a type given, only the four names of that family pass. Comparisons are exact and
            // case-sensitive.
            if (type == null)
            {
                if (recordType.Equals("DailyFrozenData") ||
                    recordType.Equals("DailyFrozenDataEx1") ||
                    recordType.Equals("DailyFrozenDataEx2") ||
                    recordType.Equals("DailyFrozenDataEx3") ||
                    recordType.Equals("MonthlyFrozenData") ||
                    recordType.Equals("MonthlyFrozenDataEx1") ||
                    recordType.Equals("MonthlyFrozenDataEx2") ||
                    recordType.Equals("MonthlyFrozenDataEx3"))
                {
                    return true;
                }
            }

            if (type == typeof(DailyFrozenDataXmlInfo))
            {
                if (recordType.Equals("DailyFrozenData") ||
                    recordType.Equals("DailyFrozenDataEx1") ||
                    recordType.Equals("DailyFrozenDataEx2") ||
                    recordType.Equals("DailyFrozenDataEx3"))
                {
                    return true;
                }
            }

            if (type == typeof(MonthlyFrozenDataXmlInfo))
            {
                if (recordType.Equals("MonthlyFrozenData") ||
                    recordType.Equals("MonthlyFrozenDataEx1") ||
                    recordType.Equals("MonthlyFrozenDataEx2") ||
                    recordType.Equals("MonthlyFrozenDataEx3"))
                {
                    return true;
                }
            }

            // Any other type, or a name outside the chosen family, fails.
            return false;
        }
        #endregion
        #endregion
    }
    #endregion

}
