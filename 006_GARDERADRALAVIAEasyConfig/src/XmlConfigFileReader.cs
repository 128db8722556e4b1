/*
 * Loads a parameter configuration XML file and turns its nested Config elements into
 * ParamConfigGroup objects holding typed ParameterConfig entries. The constructor parses the file
 * and checks the root's Hash attribute against a SHA-1 string of the Model element, so a mismatch
 * makes construction throw. ParseParameterConfig walks the tree recursively. Each child of a leaf
 * Config is dispatched by element name to a per-type parser, which reads its own attributes and
 * then the shared ones. Enumeration lists are built by merging each XML ValLst with a dictionary
 * from the support-package business layer. That lookup uses the package id stored by the public
 * ParseParameterConfig.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 用于解析配置文件
    /// </summary>
    class XmlConfigFileReader
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="filePath">配置文件路径</param>
        public XmlConfigFileReader(string filePath)
        {
            _filePath = filePath;
            // Obtained once per reader and used only by BuildConfigDict.
            _deviceSupportPackageBusiness = BusinessInstanceCreator.Instance<IDeviceSupportPackageBusiness>();
            
            XmlReaderSettings readerSettings = new XmlReaderSettings();
            // Whitespace nodes are dropped on load, so the Model text hashed in VerifyConsistency
            // is produced by XElement.ToString from the loaded tree rather than taken from the
            // file's own layout.
            readerSettings.IgnoreWhitespace = true;
            readerSettings.DtdProcessing = DtdProcessing.Parse;
            readerSettings.XmlResolver = null;
            XDocument xDocument;
            using (XmlReader reader = XmlReader.Create(_filePath, readerSettings))
            {
                xDocument = XDocument.Load(reader);
            }
            // The root element is kept for hash checking, model parsing and group discovery.
            _xElement = xDocument.Root;
            // Runs before the constructor returns, so any reader that exists has passed the hash
            // check.
            VerifyConsistency();
        }

        /// <summary>
        /// 校验文件一致性(可防止非法修改文件)
        /// </summary>
        private void VerifyConsistency()
        {
            string hashValue = XmlHelper.ObtainStringAttribute(_xElement, "Hash");
            // Element("Model") looks only at direct children of the root, so the Model element
            // must sit directly under it for the check to work.
            if (FileConsistentExaminator.GetHashString(_xElement.Element("Model").ToString()) != hashValue)
            {
                throw new ConfigFileException(_filePath, String.Format(Properties.Resources.Exception_ConfigFileHashError, _filePath));
            }
        }

        /// <summary>
        /// 解析设备型号和协议
        /// </summary>
        /// <returns></returns>
        public DeviceModel ParseModelInfo()
        {
            DeviceModel deviceModel = new DeviceModel();

            // DescendantsAndSelf finds a Model element at any depth, including the root itself.
            // The loop breaks after the first, so later ones are ignored. If none is found, an
            // empty DeviceModel is returned.
            foreach (var eModel in _xElement.DescendantsAndSelf("Model"))
            {
                deviceModel.Model = XmlHelper.ObtainStringAttribute(eModel, "DevType");
                deviceModel.Protocol = XmlHelper.ObtainStringAttribute(eModel, "Protocol");
                deviceModel.ProtocolVersion = XmlHelper.ObtainStringAttribute(eModel, "Version");
                string options = XmlHelper.ObtainStringAttribute(eModel, "Options");
                // Options are "key:value" pairs separated by commas. For example, "A:1,B,C:2:3"
                // adds A→1 and C→2: "B" has no colon and is skipped, and text after a second colon
                // is dropped.
                string[] opts = options.Split(',');
                foreach (string opt in opts)
                {
                    string[] pair = opt.Split(':');
                    if (pair.Length >= 2)
                    {
                        deviceModel.Options.Add(pair[0], pair[1]);
                    }
                }
                break;
            }

            return deviceModel;
        }

        public void ParseParameterConfig(string supportPackageId, Uri fileUri, IList<ParamConfigGroup> configGroups)
        {
            // Must be set before parsing, because every BuildConfigDict call queries the database
            // with this id.
            _supportPackageId = supportPackageId;
            FindAllConfigGroups(_xElement, fileUri, configGroups);
        }

        /// <summary>
        /// Elements without children are skipped entirely. Every element except Model appends its
        /// Name attribute to the path through CreateUriBasedSelf, so a group's path is the chain of
        /// ancestor names with Model left out.
        /// </summary>
        private void FindAllConfigGroups(XElement root, Uri nodePath, IList<ParamConfigGroup> configGroups)
        {
            if (root == null)
            {
                return;
            }

            if (root.HasElements)
            {
                if (root.Name.LocalName != "Model")
                {
                    nodePath = nodePath.CreateUriBasedSelf(XmlHelper.ObtainStringAttribute(root, "Name"));
                }

                // A Config element counts as a group only when no Config exists anywhere beneath
                // it. Recursion stops there, so its children are read as settings, not searched
                // for further groups.
                if (root.Name.LocalName == "Config" && !root.Descendants("Config").Any())
                {
                    ParamConfigGroup group = new ParamConfigGroup(nodePath, XmlHelper.ObtainStringAttribute(root, "Name"));
                    string tag = XmlHelper.ObtainStringAttribute(root, "Tag");
                    if (!String.IsNullOrWhiteSpace(tag))
                    {
                        group.Tag = tag;
                    }
                    string multiCircuitType = XmlHelper.ObtainStringAttribute(root, "MultiCircuitType");
                    if (!String.IsNullOrWhiteSpace(multiCircuitType))
                    {
                        group.MultiCircuitType = multiCircuitType;
                        // The address is read only when a multi-circuit type is given; otherwise
                        // both fields keep their defaults.
                        group.MultiCircuitAddress = XmlHelper.ObtainIntAttribute(root, "MultiCircuitAddress");
                    }
                    FindAllConfigs(root, group);
                    configGroups.Add(group);
                    return;
                }

                foreach (var e in root.Elements())
                {
                    FindAllConfigGroups(e, nodePath, configGroups);
                }
            }
        }
                
        private void FindAllConfigs(XElement xElement, ParamConfigGroup group)
        {
            // Settings are parsed against the group URI with its host replaced through
            // ReplaceHost(null), and each result is then given the group's host through Relocate.
            Uri groupUri = group.Uri.ReplaceHost(null);

            foreach (XElement e in xElement.Elements())
            {
                var config = ParseParameterConfig(e, groupUri);
                if (config != null)
                {
                    config.Relocate(group.Uri.Host);
                    group.ParameterConfigData.Add(config);
                }
            }
        }

        private ParameterConfig ParseParameterConfig(XElement xElement, Uri groupPath)
        {
            // Element names are matched exactly and case-sensitively. Unknown names return null,
            // and both callers drop null results.
            switch(xElement.Name.LocalName)
            {
                case "NumericalSet":
                    {
                        return ParseNumericalConfig(xElement, groupPath);
                    }
                case "SplitBitSet":
                    {
                        return ParseBitsConfig(xElement, groupPath);
                    }
                case "SplitByteSet":
                    {
                        return ParseByteConfig(xElement, groupPath);
                    }
                case "EnumerableSet":
                    {
                        // An EnumerableSet with child elements becomes an ExtendEnumerableConfig
                        // whose children are parsed as sub-configs; without children it is a plain
                        // enumeration.
                        if (xElement.HasElements)
                        {
                            return ParseExtendEnumerableConfig(xElement, groupPath);
                        }
                        else
                        {
                            return ParseEnumerableConfig(xElement, groupPath);
                        }
                    }
                case "SplitBitEnumerableSet":
                    {
                        return ParseBitsEnumerableConfig(xElement, groupPath);
                    }
                case "SplitByteEnumerableSet":
                    {
                        return ParseByteEnumerableConfig(xElement, groupPath);
                    }
                case "StateSet":
                    {
                        return ParseStateConfig(xElement, groupPath);
                    }
                case "GroupSet":
                    {
                        return ParseGroupConfig(xElement, groupPath);
                    }
                case "StructSet":
                    {
                        return ParseStructConfig(xElement, groupPath);
                    }

                // 字符串及字符映射关系
                case "StringSet":
                    {
                        // ASCII
                        string code = XmlHelper.ObtainStringAttribute(xElement, "Code");
                        // Only an empty Code or exactly "ASCII" selects a character string; any
                        // other value, including "ascii", yields a NumStringConfig.
                        if (string.IsNullOrWhiteSpace(code) || code == "ASCII")
                        {
                            return ParseStringConfig(xElement, groupPath);
                        }
                        else
                        {
                            return ParseNumStringConfig(xElement, groupPath);
                        }
                    }
                case "CustomizedCharacterSet":
                    {
                        return ParseCustomizedCharacterConfig(xElement, groupPath);
                    }
                case "LogicChartSet":
                    {
                        return ParseLogicChartConfig(xElement, groupPath);
                    }

                default:
                    {
                        return null;
                    }
            }
        }

        private NumericalConfig ParseNumericalConfig(XElement xElement, Uri groupPath)
        {
            // Register-based types take their URI segment from RegName, while the split-bit and
            // split-byte types use Name.
            Uri uri = groupPath.CreateUriBasedSelf(XmlHelper.ObtainStringAttribute(xElement, "RegName"));
            NumericalConfig config = new NumericalConfig(uri);
            config.Format = XmlHelper.ObtainStringAttribute(xElement, "Format");
            config.Min = XmlHelper.ObtainDoubleAttribute(xElement, "Min");
            config.Max = XmlHelper.ObtainDoubleAttribute(xElement, "Max");
            config.Multiplicator = XmlHelper.ObtainDoubleAttribute(xElement, "Mag");
            config.Step = XmlHelper.ObtainDoubleAttribute(xElement, "Step");
            config.Unit = XmlHelper.ObtainStringAttribute(xElement, "Unit");

            ParseConfigBasicInfo(xElement, config);

            return config;
        }

        private BitsConfig ParseBitsConfig(XElement xElement, Uri groupPath)
        {
            Uri uri = groupPath.CreateUriBasedSelf(XmlHelper.ObtainStringAttribute(xElement, "Name"));
            BitsConfig config = new BitsConfig(uri);

            config.StartIndex = XmlHelper.ObtainIntAttribute(xElement, "StartIndex");
            config.EndIndex = XmlHelper.ObtainIntAttribute(xElement, "EndIndex");
            config.Min = XmlHelper.ObtainDoubleAttribute(xElement, "Min");
            config.Max = XmlHelper.ObtainDoubleAttribute(xElement, "Max");
            config.Multiplicator = XmlHelper.ObtainDoubleAttribute(xElement, "Mag");
            config.Unit = XmlHelper.ObtainStringAttribute(xElement, "Unit");

            ParseConfigBasicInfo(xElement, config);
            return config;
        }

        private ByteConfig ParseByteConfig(XElement xElement, Uri groupPath)
        {
            Uri uri = groupPath.CreateUriBasedSelf(XmlHelper.ObtainStringAttribute(xElement, "Name"));
            ByteConfig config = new ByteConfig(uri);

            config.Format = XmlHelper.ObtainStringAttribute(xElement, "Format");
            config.Index = XmlHelper.ObtainIntAttribute(xElement, "Index");
            config.Min = XmlHelper.ObtainDoubleAttribute(xElement, "Min");
            config.Max = XmlHelper.ObtainDoubleAttribute(xElement, "Max");
            config.Multiplicator = XmlHelper.ObtainDoubleAttribute(xElement, "Mag");
            config.Unit = XmlHelper.ObtainStringAttribute(xElement, "Unit");

            ParseConfigBasicInfo(xElement, config);
            return config;
        }

        private EnumerableConfig ParseEnumerableConfig(XElement xElement, Uri groupPath)
        {
            Uri uri = groupPath.CreateUriBasedSelf(XmlHelper.ObtainStringAttribute(xElement, "RegName"));
            EnumerableConfig config = new EnumerableConfig(uri);

            string valueList = XmlHelper.ObtainStringAttribute(xElement, "ValLst");
            config.Candidates = BuildConfigDict(config.Uri, valueList);

            config.Unit = XmlHelper.ObtainStringAttribute(xElement, "Unit");
            // The mode is lowercased before comparing, so "Dialog" or "DIALOG" also turns grouping
            // on.
            config.NeedGrouping = XmlHelper.ObtainStringAttribute(xElement, "ConfigMode").ToLowerInvariant() == "dialog";

            ParseConfigBasicInfo(xElement, config);
            return config;
        }

        private BitsEnumerableConfig ParseBitsEnumerableConfig(XElement xElement, Uri groupPath)
        {
            Uri uri = groupPath.CreateUriBasedSelf(XmlHelper.ObtainStringAttribute(xElement, "Name"));
            BitsEnumerableConfig config = new BitsEnumerableConfig(uri);

            string valueList = XmlHelper.ObtainStringAttribute(xElement, "ValLst");
            config.Candidates = BuildConfigDict(config.Uri, valueList);

            config.StartIndex = XmlHelper.ObtainIntAttribute(xElement, "StartIndex");
            config.EndIndex = XmlHelper.ObtainIntAttribute(xElement, "EndIndex");
            config.Unit = XmlHelper.ObtainStringAttribute(xElement, "Unit");
            config.NeedGrouping = XmlHelper.ObtainStringAttribute(xElement, "ConfigMode").ToLowerInvariant() == "dialog";

            ParseConfigBasicInfo(xElement, config);
            return config;
        }

        private ByteEnumerableConfig ParseByteEnumerableConfig(XElement xElement, Uri groupPath)
        {
            Uri uri = groupPath.CreateUriBasedSelf(XmlHelper.ObtainStringAttribute(xElement, "Name"));
            ByteEnumerableConfig config = new ByteEnumerableConfig(uri);

            string valueList = XmlHelper.ObtainStringAttribute(xElement, "ValLst");
            config.Candidates = BuildConfigDict(config.Uri, valueList);

            config.Index = XmlHelper.ObtainIntAttribute(xElement, "Index");
            config.Unit = XmlHelper.ObtainStringAttribute(xElement, "Unit");
            config.NeedGrouping = XmlHelper.ObtainStringAttribute(xElement, "ConfigMode").ToLowerInvariant() == "dialog";

            ParseConfigBasicInfo(xElement, config);
            return config;
        }

        private ExtendEnumerableConfig ParseExtendEnumerableConfig(XElement xElement, Uri groupPath)
        {
            Uri uri = groupPath.CreateUriBasedSelf(XmlHelper.ObtainStringAttribute(xElement, "RegName"));
            ExtendEnumerableConfig config = new ExtendEnumerableConfig(uri);

            string valueList = XmlHelper.ObtainStringAttribute(xElement, "ValLst");
            config.Candidates = BuildConfigDict(config.Uri, valueList);
            // InvalidVal is read as a double and truncated toward zero, so 3.9 becomes key 3.
            config.EnableSubConfigKey = ((long)XmlHelper.ObtainDoubleAttribute(xElement, "InvalidVal"));
            config.Unit = XmlHelper.ObtainStringAttribute(xElement, "Unit");
            config.NeedGrouping = XmlHelper.ObtainStringAttribute(xElement, "ConfigMode").ToLowerInvariant() == "dialog";

            ParseConfigBasicInfo(xElement, config);
            // Sub-configs are parsed against this config's own URI, so their paths nest beneath
            // it; nested EnumerableSet or GroupSet children recurse further through
            // ParseParameterConfig.
            ParseSubConfigs(xElement.Elements(), uri, config.SubConfigs);

            return config;
        }

        private StateConfig ParseStateConfig(XElement xElement, Uri groupPath)
        {
            Uri uri = groupPath.CreateUriBasedSelf(XmlHelper.ObtainStringAttribute(xElement, "RegName"));
            StateConfig config = new StateConfig(uri);

            string stateDesc = XmlHelper.ObtainStringAttribute(xElement, "StateDesc");
            string[] states = stateDesc.Split(',');
            // For example, "Closed,Open" gives on-text "Closed" and off-text "Open". A single
            // entry leaves both empty, and parts after the second are ignored.
            if(states.Length >= 2)
            {
                config.StateOnDesc  = states[0];
                config.StateOffDesc = states[1];
            }
            else
            {
                config.StateOnDesc = string.Empty;
                config.StateOffDesc = string.Empty;
            }

            string bitLst = XmlHelper.ObtainStringAttribute(xElement, "BitLst");
            // The bit list goes through the same XML/database merge as enumeration candidates.
            config.BitFunction = BuildConfigDict(config.Uri, bitLst);
            config.DisplayStyle = XmlHelper.ObtainStringAttribute(xElement, "DisplayStyle");

            ParseConfigBasicInfo(xElement, config);
            return config;
        }

        private GroupConfig ParseGroupConfig(XElement xElement, Uri groupPath)
        {
            // Maybe no "RegName" attribute, so using the Name attribute
            string uriStr = XmlHelper.ObtainStringAttribute(xElement, "RegName");
            // Falls back to Name when RegName is empty or whitespace.
            Uri uri = groupPath.CreateUriBasedSelf(string.IsNullOrWhiteSpace(uriStr) ? XmlHelper.ObtainStringAttribute(xElement, "Name") : uriStr);
            GroupConfig config = new GroupConfig(uri);

            ParseConfigBasicInfo(xElement, config);
            ParseSubConfigs(xElement.Elements(), uri, config.SubConfigs);

            return config;
        }

        private StructConfig ParseStructConfig(XElement xElement, Uri groupPath)
        {
            Uri uri = groupPath.CreateUriBasedSelf(XmlHelper.ObtainStringAttribute(xElement, "RegName"));
            StructConfig config = new StructConfig(uri);

            config.StructType = XmlHelper.ObtainStringAttribute(xElement, "StructType");

            ParseConfigBasicInfo(xElement, config);

            return config;
        }

        private StringConfig ParseStringConfig(XElement xElement, Uri groupPath)
        {
            Uri uri = groupPath.CreateUriBasedSelf(XmlHelper.ObtainStringAttribute(xElement, "RegName"));
            StringConfig config = new StringConfig(uri);

            config.MaxLen = XmlHelper.ObtainIntAttribute(xElement, "MaxLen");
            config.MaxByteLen = XmlHelper.ObtainIntAttribute(xElement, "MaxByteLen");
            // The modulo keeps non-negative codes within 0–255; for example, 288 becomes 32, a
            // space.
            config.PaddingCharacter = (char)(XmlHelper.ObtainIntAttribute(xElement, "PaddingCharacter") % 256);
            int charactersPerReg = XmlHelper.ObtainIntAttribute(xElement, "CharactersPerReg");
            // Values outside 1–2 become 1: 0 or 3 give 1, while 2 is kept.
            config.CharactersPerReg = (charactersPerReg <= 0 || charactersPerReg > 2) ? 1 : charactersPerReg;
            config.Encoding = XmlHelper.ObtainStringAttribute(xElement, "Encoding");

            string validCharacters = XmlHelper.ObtainStringAttribute(xElement, "ValidCharacters");
            ParseCharacterSet(validCharacters, config.ValidCharacters);

            string illegalCharacters = XmlHelper.ObtainStringAttribute(xElement, "IllegalCharacters");
            ParseCharacterSet(illegalCharacters, config.IllegalCharacters);

            ParseConfigBasicInfo(xElement, config);
            return config;
        }

        private NumStringConfig ParseNumStringConfig(XElement xElement, Uri groupPath)
        {
            Uri uri = groupPath.CreateUriBasedSelf(XmlHelper.ObtainStringAttribute(xElement, "RegName"));
            NumStringConfig config = new NumStringConfig(uri);

            config.MaxLen = XmlHelper.ObtainIntAttribute(xElement, "MaxLen");
            config.PaddingCharacter = (char)(XmlHelper.ObtainIntAttribute(xElement, "PaddingCharacter") % 256);
            int charactersPerReg = XmlHelper.ObtainIntAttribute(xElement, "CharactersPerReg");
            config.CharactersPerReg = (charactersPerReg <= 0 || charactersPerReg > 2) ? 1 : charactersPerReg;

            ParseConfigBasicInfo(xElement, config);
            return config;
        }

        private CustomizedCharacterConfig ParseCustomizedCharacterConfig(XElement xElement, Uri groupPath)
        {
            Uri uri = groupPath.CreateUriBasedSelf(XmlHelper.ObtainStringAttribute(xElement, "RegName"));
            CustomizedCharacterConfig config = new CustomizedCharacterConfig(uri);

            config.Index = XmlHelper.ObtainIntAttribute(xElement, "Index");
            // IsValid is read with false passed as the fallback argument.
            config.IsValid = XmlHelper.ObtainBoolAttribute(xElement, "IsValid", false);
            config.Character = XmlHelper.ObtainStringAttribute(xElement, "Character");

            string matrixBytes = XmlHelper.ObtainStringAttribute(xElement, "MatrixBytes");
            config.MatrixBytes = ParseHexByteArray(matrixBytes);

            ParseConfigBasicInfo(xElement, config);
            return config;
        }

        private LogicChartConfig ParseLogicChartConfig(XElement xElement, Uri groupPath)
        {
            Uri uri = groupPath.CreateUriBasedSelf(XmlHelper.ObtainStringAttribute(xElement, "RegName"));
            LogicChartConfig config = new LogicChartConfig(uri);

            config.Index = XmlHelper.ObtainIntAttribute(xElement, "Index");
            config.IsValid = XmlHelper.ObtainBoolAttribute(xElement, "IsValid", false);
            config.ChartName = XmlHelper.ObtainStringAttribute(xElement, "ChartName");

            string chartFileBytes = XmlHelper.ObtainStringAttribute(xElement, "ChartFileBytes");
            config.ChartFileBytes = ParseHexByteArray(chartFileBytes);

            ParseConfigBasicInfo(xElement, config);

            return config;
        }

        private byte[] ParseHexByteArray(string bytes)
        {
            // Empty or whitespace input yields null rather than an empty array.
            if (string.IsNullOrWhiteSpace(bytes))
            {
                return null;
            }

            var byteStrs = bytes.Split(',');
            // Each comma-separated part is parsed as base-16, so "0A,FF" gives {10, 255}. A part
            // that is not a hex number up to FF makes the conversion throw, failing the whole
            // parse.
            return Array.ConvertAll(byteStrs, s => Convert.ToByte(s, 16));
        }

        private void ParseCharacterSet(string setStr, List<char> characters)
        {
            // Only the first character of each comma-separated part is kept, so "a,bc,,d" adds a,
            // b and d. Empty parts are skipped, and a comma itself can never be listed.
            string[] specialChars = setStr.Split(',');
            foreach (string s in specialChars)
            {
                if (s.Length > 0)
                {
                    characters.Add(s.First());
                }
            }
        }

        /// <summary>
        /// Runs after the type-specific attributes. It also sets Name for the types whose URI came
        /// from RegName.
        /// </summary>
        private void ParseConfigBasicInfo(XElement xElement, ParameterConfig config)
        {
            config.Name = XmlHelper.ObtainStringAttribute(xElement, "Name");
            config.DefaultValue = XmlHelper.ObtainStringAttribute(xElement, "DefaultValue");
            config.Remark = XmlHelper.ObtainStringAttribute(xElement, "Desc");
            config.State = XmlHelper.ObtainEnumAttribute<ConfigableState>(xElement, "ConfigableState");
            config.Authority = XmlHelper.ObtainEnumAttribute<AccessAuthority>(xElement, "Authority");
            config.Priority = XmlHelper.ObtainIntAttribute(xElement, "Priority");
            config.DisplayPath = XmlHelper.ObtainStringAttribute(xElement, "DisplayPath");
            config.Value = XmlHelper.ObtainStringAttribute(xElement, "Value");
        }

        /// <summary>
        /// Unrecognized child elements return null and are skipped, so only known setting types
        /// become sub-configs.
        /// </summary>
        private void ParseSubConfigs(IEnumerable<XElement> xElements, Uri configUri, IList<ParameterConfig> subConfigs)
        {
            foreach (XElement subXEle in xElements)
            {
                var subConfig = ParseParameterConfig(subXEle, configUri);
                if (subConfig != null)
                {
                    subConfigs.Add(subConfig);
                }
            }
        }

        /// <summary>
        /// For example, "0:Off,1:On" gives {0:"Off", 1:"On"}. Parts with no colon or a non-integer
        /// key are skipped. A repeated key makes Dictionary.Add throw ArgumentException.
        /// </summary>
        private Dictionary<long, string> ParseDictionary(string dictStr)
        {
            Dictionary<long, string> dict = new Dictionary<long, string>();
            string[] pairs = dictStr.Split(',');
            foreach (string p in pairs)
            {
                string[] kv = p.Split(':');
                long key;
                if (kv.Length >= 2 && Int64.TryParse(kv[0], out key))
                {
                    dict.Add(key, kv[1]);
                }
            }

            return dict;
        }

        private AccessAuthority ParseAuthority(string authorityStr)
        {
            AccessAuthority author;
            if (!string.IsNullOrWhiteSpace(authorityStr) && Enum.TryParse<AccessAuthority>(authorityStr, out author))
            {
                return author;
            }
            else
            {
                return AccessAuthority.ReadWrite;
            }
        }

        /// <summary>
        /// The database dictionary is queried first in every case. An empty ValLst returns it
        /// unchanged. Otherwise the XML dictionary wins on any difference: with database {0:"Off",
        /// 1:"On"}, XML "0:Off,1:Run" returns the XML version because key 1's text differs.
        /// </summary>
        private Dictionary<long, string> BuildConfigDict(Uri configUri, string dictStr)
        {
            Dictionary<long, string> dictOfDbFile = _deviceSupportPackageBusiness.QueryDictByConfigUri(_supportPackageId, configUri);

            if (string.IsNullOrWhiteSpace(dictStr))
            {
                return dictOfDbFile;
            }

            Dictionary<long, string> dictOfXmlFile = ParseDictionary(dictStr);

            // 若配置文件中所定义的枚举项与本地数据库中的数量不相等，则获取配置文件中的枚举关系
            if (dictOfXmlFile.Count != dictOfDbFile.Count)
            {
                return dictOfXmlFile;
            }

            // Counts are equal here, so checking that every XML key exists in the database with
            // the same text is enough to prove both dictionaries are identical.
            foreach (long key in dictOfXmlFile.Keys)
            {
                if (!dictOfDbFile.ContainsKey(key) || dictOfXmlFile[key] != dictOfDbFile[key])
                {
                    return dictOfXmlFile;
                }
            }

            // 若配置文件中定义的枚举项与本地数据库中的完全一致，则获取本地配置文件中的枚举关系
            return dictOfDbFile;
        }

        private string _filePath;
        private XElement _xElement;

        /// <summary>
        /// Null until the public ParseParameterConfig stores it.
        /// </summary>
        private string _supportPackageId;
        private readonly IDeviceSupportPackageBusiness _deviceSupportPackageBusiness;
    }
}
