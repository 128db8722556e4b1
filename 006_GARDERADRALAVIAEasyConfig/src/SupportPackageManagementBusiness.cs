/*
 * Manages device support packages through two services, a general one and a DLT645 one, both
 * initialised from the same package directory when the object is built. Query methods look up a
 * model's entry in the general service's support list and read its versions, options and realtime
 * settings. Loading parses the protocol type, builds the package entity through the service for
 * that type and registers its data with PackageDataConverter. Callers track use with
 * AddPackageReference and RemovePackageReference; the last removal raises
 * PackageReferenceStateChanged, unloads the package data and asks the owning service to clear the
 * entity.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    using GARDERA.DRALAVIA.DLT645Config;
    using GARDERA.DRALAVIA.SupportPackage.Interface;
    using GARDERA.DRALAVIA.SupportPackage.Src.Util;
    using GARDERA.ZENRIREX.Framework;
    using GARDERA.ZENRIREX.Framework.Presentation;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// 包管理业务实现
    /// </summary>
    class SupportPackageManagementBusiness : ISupportPackageManagementBusiness
    {
        #region Private properties declaration

        private readonly IDevSupportService _devSupportService;

        /// <summary>
        /// DLT645 packages are built, resolved and cleared through this service; all other packages
        /// go through _devSupportService.
        /// </summary>
        private readonly IDlt645SupportService _dlt645SupportService;

        //Key:PackageId, Value:包的引用计数
        private Dictionary<string, int> _packageReferenceCount;
        #endregion

        /// <inheridoc/>
        public IDevSupportService DevSupportService {
            get {
                return _devSupportService;
            }
        }

        /// <inheridoc/>
        public IDlt645SupportService Dlt645SupportService
        {
            get
            {
                return _dlt645SupportService;
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public SupportPackageManagementBusiness()
        {
            //装载组态包
            _devSupportService = new DevSupportServiceImpl();
            _dlt645SupportService = BusinessInstanceCreator.Instance<IDlt645SupportService>();
            try
            {
                string errmsg = string.Empty;
                // Initialisation failures of either service are logged rather than thrown, so the
                // object is still built and later queries may simply find no models.
                if (!_devSupportService.Initialization(AppConfig.SupportPackageDirectory, ref errmsg))
                {
                    LoggingService.Error(errmsg);
                }

                if (!_dlt645SupportService.Initialization(AppConfig.SupportPackageDirectory, ref errmsg))
                {
                    LoggingService.Error(errmsg);
                }
            }
            catch (System.Exception ex)
            {
                LoggingService.Error(ex.Message);
            }

            // Created after the try, so the reference table exists even when initialisation threw.
            _packageReferenceCount = new Dictionary<string, int>();
        }

        /// <inheridoc/>
        public event System.EventHandler<PackageReferenceStateChangedEventArgs> PackageReferenceStateChanged;

        #region ISupportPackageManagementBusiness Members

        /// <inheridoc/>
        public List<string> GetSupportDeviceModels()
        {
            // Takes the DevType of each support list entry in list order; duplicates are kept.
            var supportModelNames = from model in _devSupportService.GetDevSupportLst().DevLst
                                    select model.DevType;
            return new List<string>(supportModelNames);
        }

        /// <summary>
        /// 查找满足特定型号的设备
        /// </summary>
        private DeviceSupport FindSupportDeviceModel(string model)
        {
            // Linear search using exact, case-sensitive string equality; the first matching entry
            // wins, and null means the model is unknown.
            foreach (var devSupport in _devSupportService.GetDevSupportLst().DevLst)
            {
                if (devSupport.DevType == model)
                {
                    return devSupport;
                }
            }

            return null;
        }

        /// <inheridoc/>
        public List<string> GetSupportProtocols(string model)
        {
            var supportDevSupport = FindSupportDeviceModel(model);
            if (supportDevSupport != null)
            {
                // VerType is a ProtocolType, so callers get enum names; Distinct collapses
                // several versions of one protocol.
                var protocolTypes = from version in supportDevSupport.VersionLst
                                    select version.VerType.ToString();
                return new List<string>(protocolTypes.Distinct());
            }

            // An unknown model gives an empty list rather than null, as in the other list queries
            // here.
            return new List<string>();
        }

        /// <inheridoc/>
        public List<string> GetSupportProtocolVersions(string model)
        {
            var supportDevSupport = FindSupportDeviceModel(model);
            if (supportDevSupport != null)
            {
                // Each entry is "<VerType> <VerName>"; VerType is a ProtocolType, so its name is
                // formatted (e.g. "Modbus V1.3"); FindCompatibleProtocolVersion reads the text from
                // the first 'v' onward.
                var protocolVersions = from version in supportDevSupport.VersionLst
                                       select string.Format("{0} {1}", version.VerType, version.VerName);
                return new List<string>(protocolVersions);
            }

            return new List<string>();
        }

        /// <inheridoc/>
        public List<OptionSeg> GetSupportOptions(string model)
        {
            var supportDevSupport = FindSupportDeviceModel(model);
            if (supportDevSupport != null)
            {
                return supportDevSupport.OptionLst;
            }

            return new List<OptionSeg>();
        }

        /// <inheridoc/>
        public IDictionary<string, string> QueryDevDefaultOptionsInfo(string model)
        {
            var optionKeys = new Dictionary<string, string>();
            var optionItems = GetSupportOptions(model);
            foreach (var item in optionItems)
            {
                // Options with no commands are skipped. The default is the key of the first
                // command, e.g. commands keyed "9600" then "19200" give "9600". A duplicate option
                // name would make Add throw.
                if (item.OptCmdLst.Count > 0)
                {
                    optionKeys.Add(item.Name, item.OptCmdLst.First().Key);
                }
            }

            return optionKeys;
        }

        /// <inheridoc/>
        public SerialNumberRegInfo QuerySerialNumberRegInfo(string model, string protocolType, string protocolVersion)
        {
            var supportDevSupport = FindSupportDeviceModel(model);
            if (supportDevSupport != null)
            {
                foreach (var version in supportDevSupport.VersionLst)
                {
                    // A version is used only when its VerType name and VerName both match and it
                    // carries serial info; the first such version wins.
                    if (((ProtocolType)version.VerType).ToString() == protocolType && version.VerName == protocolVersion && version.SerialInfo != null)
                    {
                        // AddrStart and RegNum are cast to ushort for the register read.
                        return new SerialNumberRegInfo
                        {
                            StartAddress = (ushort)version.SerialInfo.AddrStart,
                            RegCount = (ushort)version.SerialInfo.RegNum,
                            ParserScriptName = version.SerialInfo.ScriptName
                        };
                    }
                }
            }

            return null;
        }

        /// <inheridoc/>
        public string QuerySupportRealtimeInfo(DeviceModelInfo model)
        {
            var supportDevSupport = FindSupportDeviceModel(model.Model);
            if (supportDevSupport != null)
            {
                for (int index = 0; index < supportDevSupport.VersionLst.Count; index++)
                {
                    // RealtimeInfoLst is read at the same index as the matching version, so the
                    // two lists are treated as parallel; a match with no entry at that index is
                    // passed over.
                    if (((ProtocolType)supportDevSupport.VersionLst[index].VerType).ToString() == model.Protocol && supportDevSupport.VersionLst[index].VerName == model.ProtocolVersion && supportDevSupport.RealtimeInfoLst.Count > index)
                    {
                        return supportDevSupport.RealtimeInfoLst[index];
                    }
                }
            }
            // Fixed fallback, returned when the model is unknown or no version qualifies.
            return "3000";
        }

        /// <inheridoc/>
        public string QueryPackageIdByPath(string packagePath)
        {
            return _devSupportService.QueryDevSupportPackageIDByPackagePath(packagePath);
        }

        /// <inheridoc/>
        public string QueryPackagePathById(string packageId)
        {
            string packagePath = _devSupportService.QueryDevSupportPackagePathByPackageId(packageId);
            // The DLT645 service is asked only when the general service returns null; an empty
            // string is returned as it is.
            if (packagePath == null)
            {
                packagePath = _dlt645SupportService.QueryDevSupportPackagePathByPackageId(packageId);
            }
            return packagePath;
        }

        /// <inheridoc/>
        public void InstallPackage(string packagePath)
        {
            string result = string.Empty;
            string packageId = string.Empty;
            // On import failure the service's message becomes the exception text.
            if (!_devSupportService.ImportDevSupportPackage(packagePath, ref packageId, ref result))
            {
                throw new SupportPackageException(result);
            }

            //安装新的组态包后，需要刷新原有的引用计数（配置文件的加载）
            if (!string.IsNullOrWhiteSpace(packageId) && PackageDataConverter.PackageIdDict.ContainsValue(packageId))
            {
                // Runs only when the import returned an id that PackageDataConverter already maps;
                // the data loaded for that id is unloaded.
                PackageDataConverter.UnloadPackageData(packageId);
            }
        }

        /// <inheridoc/>
        public void UninstallPackage(string packagePath)
        {
            //对于645管理器卸载时，需要访问组态管理器，所以应该先处理645，再处理组态管理器
            _dlt645SupportService.UnloadDevSupportPackage(packagePath, _devSupportService.GetDevSupportLst());
            
            string result = string.Empty;
            // The general service's failure message becomes the exception text.
            if (!_devSupportService.UnloadDevSupportPackage(packagePath, ref result))
            {
                throw new SupportPackageException(result);
            }
        }

        /// <inheridoc/>
        public string LoadCompatibleSupportPackage(string model, string protocolType, string protocolVersion)
        {
            string loadingProtocolVersion = FindCompatibleProtocolVersion(model, protocolType, protocolVersion);
            // The requested version is matched against the model's listed versions first, so
            // loading fails early with a no-compatible-package error instead of during the build.
            return LoadSupportPackage(model, protocolType, loadingProtocolVersion);
        }

        /// <summary>
        /// Scans the "&lt;VerType&gt; &lt;VerName&gt;" strings from GetSupportProtocolVersions. An
        /// entry qualifies when it contains protocolType, ignoring case, and some 'v' or 'V'; the
        /// text from that first v onward must equal protocolVersion exactly. For "Modbus V1.3" with
        /// "modbus" and "V1.3" the result is "V1.3"; with "v1.3" nothing matches and the exception
        /// below is thrown.
        /// </summary>
        private string FindCompatibleProtocolVersion(string model, string protocolType, string protocolVersion)
        {
            var protocolVersions = GetSupportProtocolVersions(model);
            // Stays -1 until an exact match is found; any match sets it to 1, so it acts only as a
            // found flag.
            float bestReleativeVersion = -1f;
            string bestCompatibleVersion = string.Empty;

            foreach (var onlineVersion in protocolVersions)
            {
                int index = onlineVersion.IndexOf(protocolType, System.StringComparison.CurrentCultureIgnoreCase);
                int versionindex = onlineVersion.ToLowerInvariant().IndexOf('v');
                if ((index >= 0) && (versionindex >= 0))
                {
                    var version = onlineVersion.Substring(versionindex);
                    if (protocolVersion == version)
                    {
                        bestCompatibleVersion = version;
                        bestReleativeVersion = 1f;
                    }
                }
            }

            if (bestReleativeVersion < 0f)
            {
                throw new SupportPackageException(
                    string.Format(Properties.Resources.Exception_NoCompatiblePackage, model, protocolType, protocolVersion));
            }

            return bestCompatibleVersion;
        }

        /// <inheridoc/>
        public string LoadSupportPackage(string model, string protocolType, string protocolVersion)
        {
            ProtocolType pt;
            // Enum.TryParse is case-sensitive here, so the names returned by GetSupportProtocols
            // parse, but differently cased text does not.
            if (!System.Enum.TryParse<ProtocolType>(protocolType, out pt))
            {
                throw new SupportPackageException(Properties.Resources.Exception_InvalidProtocolType);
            }

            string loadedPackageId = string.Empty;
            try
            {
                string errorMessage = string.Empty;
                TNode configDataNode = null;

                //如果是645包的话，直接从645中获取
                if (pt == ProtocolType.DLT645)
                {
                    // DLT645 packages are built by the DLT645 service but still need the model's
                    // entry from the general support list.
                    DeviceSupport supportDevice = this._devSupportService.GetDevSupportLst().Get(model);
                    loadedPackageId = _dlt645SupportService.BuildDevSupportEntity(supportDevice, model, protocolVersion, ref configDataNode, ref errorMessage);
                }
                else
                {
                    loadedPackageId = _devSupportService.BuildDevSupportEntity(model, pt, protocolVersion, ref configDataNode, ref errorMessage);
                }

                // Any message reported by the build counts as failure, even when an id came back.
                if (!string.IsNullOrWhiteSpace(errorMessage))
                {
                    throw new SupportPackageException(errorMessage);
                }

                // A null config node is accepted only when PackageDataConverter already maps the
                // returned id.
                if (string.IsNullOrWhiteSpace(loadedPackageId) || (configDataNode == null && !PackageDataConverter.PackageIdDict.ContainsValue(loadedPackageId)))
                {
                    throw new SupportPackageException(
                        string.Format(Properties.Resources.Exception_LoadPackageError, model, protocolType, protocolVersion));
                }
                
                PackageDataConverter.LoadPackageData(loadedPackageId, configDataNode);
                
                return loadedPackageId;
            }
            catch (System.Exception ex)
            {
                // Exceptions of any other type are replaced by a generic load error naming the
                // model, protocol and version, and their own message is not passed on.
                if (ex is SupportPackageException)
                {
                    throw;
                }
                else
                {
                    throw new SupportPackageException(
                        string.Format(Properties.Resources.Exception_LoadPackageError, model, protocolType, protocolVersion));
                }
            }
            finally
            {
                // Runs for non-DLT645 packages whenever an id was produced, including when a check
                // above threw after the build.
                if (!string.IsNullOrWhiteSpace(loadedPackageId) && pt != ProtocolType.DLT645)
                {
                    _devSupportService.BuildDevSupportCompleteHandle(loadedPackageId);
                }
            }
        }

        /// <inheridoc/>
        public IList<string> GetSwitchOptionCommand(string model, IDictionary<string, string> options)
        {
            // Walks the model's options in list order. A selected option adds the Cmd of the first
            // command whose Key equals the chosen value and whose Cmd is set; an unselected option
            // adds its DeselectCmd if it has one. For example, {"Baud":"9600"} adds Baud's 9600
            // command plus the deselect command of every other option. Keys that are not among the
            // model's options are ignored.
            var supportDevSupport = FindSupportDeviceModel(model);
            IList<string> commands = new List<string>();
            if (supportDevSupport != null)
            {
                foreach (var opt in supportDevSupport.OptionLst)
                {
                    if (options.Keys.Contains(opt.Name))
                    {
                        foreach (var cmd in opt.OptCmdLst)
                        {
                            if (cmd.Key == options[opt.Name] && cmd.Cmd != null)
                            {
                                commands.Add(cmd.Cmd);
                                break;
                            }
                        }
                    }
                    else
                    {
                        if (opt.DeselectCmd != null)
                        {
                            commands.Add(opt.DeselectCmd);
                        }
                    }
                }
            }
            return commands;
        }

        /// <inheridoc/>
        public void InitConnectedDeviceOptions(string model, string packageId, IRegisterAccessor registerAccessor, DeviceModelInfo modelInfo)
        {
            // Only non-DLT645 ids need this lookup; a model missing from the list leaves no match
            // command.
            var supportDevSupport = FindSupportDeviceModel(model);

            // 645包不支持这个属性的读取
            if (packageId.ToLowerInvariant().Contains("dlt645"))
            {
                return;
            }

            // 目前背板需要使用配置选型匹配指令
            // 未来与背板配合后可能需要对其他型号使用配置选型匹配指令，这里再做调整，保持通用
            var optionMatchCommand = supportDevSupport != null ? supportDevSupport.OnlineOptionMatchCmd : null;
            // For other ids, a model missing from the support list has no match command.
            if (!string.IsNullOrWhiteSpace(optionMatchCommand))
            {
                IDictionary<string, string> resultOptions = new Dictionary<string, string>();
                // On success the command fills resultOptions with option names and values; a false
                // return throws before modelInfo is touched.
                if (!_devSupportService.ExecuteCommand(packageId, optionMatchCommand, registerAccessor, ref resultOptions))
                {
                    throw new SupportPackageException(string.Format(Properties.Resources.Exception_FailedToExecuteCommand, optionMatchCommand));
                }

                // 执行成功后更新配置型号
                foreach (var item in resultOptions)
                {
                    // item.Value是选型的值（如波特率选择为9600）
                    // 因为前台显示的是选型的值，所以需要更新OptionType的key对应的Value
                    modelInfo.OptionType[item.Key] = item.Value;
                }
            }
        }

        /// <inheridoc/>
        public void AddPackageReference(string packageId)
        {
            // A new id starts at 1, and the event fires with true only on that first reference, so
            // three adds raise it once.
            if (_packageReferenceCount.ContainsKey(packageId))
            {
                _packageReferenceCount[packageId]++;
            }
            else
            {
                _packageReferenceCount[packageId] = 1;
            }

            if (_packageReferenceCount[packageId] == 1)
            {
                NotifyPackageReferenceStateChanged(packageId, true);
            }
        }

        /// <inheridoc/>
        public void RemovePackageReference(string packageId)
        {
            // Unknown ids are ignored. After two adds, the first remove leaves 1 and does nothing
            // else; the second brings the count to 0, raises the event with false, drops the id,
            // unloads its data and clears the entity.
            if (_packageReferenceCount.ContainsKey(packageId))
            {
                if (_packageReferenceCount[packageId] > 0)
                {
                    _packageReferenceCount[packageId]--;
                }

                if (_packageReferenceCount[packageId] == 0)
                {
                    NotifyPackageReferenceStateChanged(packageId, false);
                    _packageReferenceCount.Remove(packageId);
                    //影响的包数据需要卸载掉（m_configDataMap中的包）
                    PackageDataConverter.UnloadPackageData(packageId);

                    // The owning service is chosen by a case-sensitive "DLT645" in the id; if
                    // clearing fails, the exception comes after the count entry and the package
                    // data are already gone.
                    string errorMessage = string.Empty;
                    //没有人使用该包时，通知包管理器尝试删除包（对应的包管理器设置互斥的类型）
                    if (packageId.Contains("DLT645"))
                    {
                        if (!_dlt645SupportService.ClearDevSupportPackageEntity(packageId, ref errorMessage))
                        {
                            throw new SupportPackageException(errorMessage);
                        }
                    }
                    else
                    {
                        if (!_devSupportService.ClearDevSupportPackageEntity(packageId, ref errorMessage))
                        {
                            throw new SupportPackageException(errorMessage);
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// 通知包引用发生转变
        /// </summary>
        private void NotifyPackageReferenceStateChanged(string packageId, bool referenced)
        {
            // With no subscribers nothing is raised; subscribers run synchronously on the caller's
            // thread.
            if (PackageReferenceStateChanged != null)
            {
                PackageReferenceStateChanged(this, new PackageReferenceStateChangedEventArgs(packageId, referenced));
            }
        }
    }
}
