/*
 * Serializes a device model and its tree of parameter configuration groups into one XML file.
 * WriteToFile builds a Model element, then passes each group's URI path through
 * GenerateConfigGroupElement, which creates or reuses nested Config elements and fills the deepest
 * one with parameter elements from the type dispatch in BuildParameterConfigElement. Enumerable
 * and state parameters compare their value lists with the support package dictionary for the same
 * URI and store the list only when it differs. The Model element is then wrapped in a ConfigFile
 * root carrying a hash of the whole model subtree, and the document is saved in a single step
 * after all building is done in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 配置文件的生成类，含产品型号和章节信息
    /// 不考虑新旧的区别，只写一种通用的文件
    /// </summary>
    class XmlConfigFileWriter
    {
        private string _filePath;
        /// <summary>
        /// Holds only the declaration until WriteToFile adds the single ConfigFile root; an
        /// XDocument accepts one root element, so each instance can write one file.
        /// </summary>
        private XDocument _xDocument;
        /// <summary>
        /// Identifies the support package whose dictionaries IsDictionaryModified uses as the
        /// baseline for value lists.
        /// </summary>
        private readonly string _supportPackageId;
        private readonly IDeviceSupportPackageBusiness _deviceSupportPackageBusiness;

        /// <summary>
        /// The document and the business instance are created here, so nothing is read or written
        /// until WriteToFile runs.
        /// </summary>
        public XmlConfigFileWriter(string filePath, string supportPackageId)
        {
            this._filePath = filePath;
            this._xDocument = new XDocument(new XDeclaration("1.0", "utf-8", string.Empty));
            _supportPackageId = supportPackageId;
            // Resolved once at construction and reused for every dictionary lookup during a write.
            _deviceSupportPackageBusiness = BusinessInstanceCreator.Instance<IDeviceSupportPackageBusiness>();
        }

        /// <summary>
        /// 根据多层次的配置页，生成含产品型号和章节信息的配置文件
        /// </summary>
        /// <param name="modelInfo">产品型号信息</param>
        /// <param name="config">多层次的配置页</param>
        public void WriteToFile(DeviceModelInfo modelInfo, IList<ParamConfigGroup> config)
        {
            // 为了确保文件的完整性，各个元素的数据要分开生成，全部生成完后再序列化到文件中
            var modelElement = GenerateModelElement(modelInfo);  

            // 生成章节数据
            foreach (var group in config)
            {
                // Each group's URI is made relative to a root built from its host, so the
                // remaining path segments describe the chapter nesting that
                // GenerateConfigGroupElement turns into Config elements.
                var rootUri = new Uri(group.Uri.Host);
                var relativeUri = rootUri.MakeRelativeUri(group.Uri);
                // Every group attaches to the same modelElement, so groups whose paths share
                // leading segments end up under shared Config elements, in the order they appear
                // in config.
                GenerateConfigGroupElement(modelElement, relativeUri, group);
            }
            // Wrapping happens only after every group is attached, because the hash in
            // GenerateConfigFileElement is taken from the model element's text at that moment.
            this._xDocument.Add(GenerateConfigFileElement(modelElement));
            // Nothing touches the file before this point, so an exception while building leaves
            // any existing file as it was.
            this._xDocument.Save(_filePath);
        }

        /// <summary>
        /// 生成配置文件元素
        /// </summary>
        /// <param name="modelXElement">产品型号元素</param>
        /// <returns>含产品型号和章节信息的元素</returns>
        private XElement GenerateConfigFileElement(XElement modelXElement)
        {
            // The hash covers modelXElement.ToString(), that is, the Model element with all nested
            // Config and parameter elements, but not the ConfigFile wrapper or the Hash attribute
            // itself; any change to the model subtree after this call would leave the stored hash
            // stale.
            return new XElement("ConfigFile",
                                new XAttribute("Hash", FileConsistentExaminator.GetHashString(modelXElement.ToString())),/*保证文件的校验执行的顺序是不能修改的*/
                                modelXElement);
        }

        /// <summary>
        /// 生成产品型号元素
        /// </summary>
        /// <param name="modelInfo">产品型号信息</param>
        /// <returns>产品型号元素</returns>
        private XElement GenerateModelElement(DeviceModelInfo modelInfo)
        {
            // Options become comma-separated key:value pairs, e.g. entries 1→A and 2→B give
            // "1:A,2:B"; an empty collection gives an empty string, which is still written.
            string options = BuildEnumerableAttributeString(modelInfo.OptionType, pair => string.Format("{0}:{1}", pair.Key, pair.Value));
            // These use the XAttribute constructor, which throws on a null value, so Model,
            // Protocol and ProtocolVersion must be non-null, unlike the SetAttributeValue calls
            // elsewhere, which skip nulls.
            return new XElement("Model",
                               new XAttribute("DevType", modelInfo.Model),
                               new XAttribute("Protocol", modelInfo.Protocol),
                               new XAttribute("Version", modelInfo.ProtocolVersion),
                               new XAttribute("Options", options));
        }

        /// <summary>
        /// 根据参数配置构建所有章节对应的元素
        /// </summary>
        /// <param name="xElement">父元素</param>
        /// <param name="groupRelativeUri">参数配置在父章节下</param>
        /// <param name="configGroup">参数配置</param>
        private void GenerateConfigGroupElement(XElement xElement, Uri groupRelativeUri, ParamConfigGroup configGroup)
        {
            // Recursive step: the first segment names the chapter at this level, and the rest of
            // the path is handled one level deeper.
            var pathSegments = groupRelativeUri.Segments;
            // A blank first segment means the path is used up, so this element is the group's own
            // chapter and its parameters go here directly.
            if (string.IsNullOrWhiteSpace(pathSegments.First()))
            {
                GenerateConfigElement(xElement, configGroup);
                return;
            }
            XElement currElement = null;
            //查找是否已经有了这一层，否则我们就构造一套新的元素
            foreach (var element in xElement.Elements("Config"))
            {
                // Matching on Name lets several groups share a chapter prefix; only direct Config
                // children are searched, so the same name at another depth becomes a separate
                // element.
                if (pathSegments.First() == XmlHelper.ObtainStringAttribute(element, "Name"))
                {
                    currElement = element;
                    break;
                }
            }
            if (currElement == null)
            {
                // Tag and multi-circuit attributes are set only when the chapter element is
                // created, so for a shared prefix the first group in config order decides them and
                // later groups that reuse the element do not change them.
                currElement = new XElement("Config", new XAttribute("Name", pathSegments.First()));
                if (!string.IsNullOrWhiteSpace(configGroup.Tag))
                {
                    currElement.SetAttributeValue("Tag", configGroup.Tag);
                }
                if (!string.IsNullOrWhiteSpace(configGroup.MultiCircuitType))
                {
                    currElement.SetAttributeValue("MultiCircuitType", configGroup.MultiCircuitType);
                    // MultiCircuitAddress is written only together with a non-blank
                    // MultiCircuitType; through SetAttributeValue a null address adds nothing.
                    currElement.SetAttributeValue("MultiCircuitAddress", configGroup.MultiCircuitAddress);
                }
                xElement.Add(currElement);
            }
            // The first segment is stripped off by making the path relative to it, and the
            // recursion continues inside currElement with what remains.
            var relativeUri = new Uri(pathSegments.First());
            GenerateConfigGroupElement(currElement, relativeUri.MakeRelativeUri(groupRelativeUri), configGroup);
        }

        /// <summary>
        /// 根据参数配置构建参数元素
        /// </summary>
        /// <param name="xElement">父元素</param>
        /// <param name="configGroup">参数配置</param>
        private void GenerateConfigElement(XElement xElement, ParamConfigGroup configGroup)
        {
            XElement subElement;
            // Parameters keep the order of ParameterConfigData; types without a builder yield null
            // and are dropped instead of failing the write.
            foreach (var config in configGroup.ParameterConfigData)
            {
                subElement = BuildParameterConfigElement(config);
                if (subElement != null)
                {
                    xElement.Add(subElement);
                }
            }
        }

        /// <summary>
        /// 根据不同的参数配置类型，构建相应的参数元素
        /// </summary>
        /// <param name="config">参数配置</param>
        /// <returns>参数元素</returns>
        private XElement BuildParameterConfigElement(ParameterConfig config)
        {
            // Type tests run from top to bottom and the first match wins, so if one of these types
            // derives from another, the derived one must stay above it; ExtendEnumerableConfig,
            // BitsEnumerableConfig and ByteEnumerableConfig are all tested before
            // EnumerableConfig. A new parameter type needs a branch here, or it is left out of the
            // file without any error.
            if (config is BitsConfig)
            {
                return BuildBitsConfigElement((BitsConfig)config);
            }
            if (config is ByteConfig)
            {
                return BuildByteConfigElement((ByteConfig)config);
            }
            if (config is NumericalConfig)
            {
                return BuildNumericalConfigElement((NumericalConfig)config);
            }
            if (config is ExtendEnumerableConfig)
            {
                return BuildExtendEnumerableConfigElement((ExtendEnumerableConfig)config);
            }
            if (config is BitsEnumerableConfig)
            {
                return BuildBitsEnumerableConfigElement((BitsEnumerableConfig)config);
            }
            if (config is ByteEnumerableConfig)
            {
                return BuildByteEnumerableConfigElement((ByteEnumerableConfig)config);
            }
            if (config is EnumerableConfig)
            {
                return BuildEnumerableConfigElement((EnumerableConfig)config);
            }
            if (config is StateConfig)
            {
                return BuildStateConfigElement((StateConfig)config);
            }
            if (config is GroupConfig)
            {
                return BuildGroupConfigElement((GroupConfig)config);
            }
            if (config is StructConfig)
            {
                return BuildStructConfigElement((StructConfig)config);
            }
            if (config is StringConfig)
            {
                return BuildStringConfigElement((StringConfig)config);
            }
            if (config is NumStringConfig)
            {
                return BuildNumStringConfigElement((NumStringConfig)config);
            }
            if (config is CustomizedCharacterConfig)
            {
                return BuildCustomizedCharacterConfig((CustomizedCharacterConfig)config);
            }
            if (config is LogicChartConfig)
            {
                return BuildLogicChartConfig((LogicChartConfig)config);
            }
            else
            {
                // Null tells each caller to skip the parameter; GenerateConfigElement,
                // BuildExtendEnumerableConfigElement and BuildGroupConfigElement all check for it.
                return null;
            }
        }

        /// <summary>
        /// 根据数字型参数构建数字型参数元素
        /// </summary>
        /// <param name="config">数字型参数</param>
        /// <returns>构建的数字型参数元素</returns>
        private XElement BuildNumericalConfigElement(NumericalConfig config)
        {
            // RegName is the last path segment of the parameter URI, e.g. a URI whose path is
            // /a/b/Reg1 gives "Reg1"; a path ending in a slash keeps that slash in the segment.
            string regName = config.Uri.Segments.Last();
            var retNumericalConfigElement = new XElement("NumericalSet", new XAttribute("RegName", regName));
            AddConfigBasicAttributes(retNumericalConfigElement, config);
            // SetAttributeValue adds nothing for a null value, so optional properties such as
            // Format or Unit are simply absent from the element when unset.
            retNumericalConfigElement.SetAttributeValue("Format", config.Format);
            retNumericalConfigElement.SetAttributeValue("Min", config.Min);
            retNumericalConfigElement.SetAttributeValue("Max", config.Max);
            // The multiplier is stored under the short name Mag, here and in the split bit and
            // byte builders.
            retNumericalConfigElement.SetAttributeValue("Mag", config.Multiplicator);
            retNumericalConfigElement.SetAttributeValue("Step", config.Step);
            retNumericalConfigElement.SetAttributeValue("Unit", config.Unit);
            return retNumericalConfigElement;
        }

        /// <summary>
        /// 根据按位的数字型参数配置构建按位数字型参数元素
        /// </summary>
        /// <param name="config">按位的数字型参数配置</param>
        /// <returns>构建的按位数字型参数元素</returns>
        private XElement BuildBitsConfigElement(BitsConfig config)
        {
            // Unlike the URI-based builders, this one writes no RegName attribute; the bit range
            // is given only by StartIndex and EndIndex.
            const string regName = "SplitBitSet";
            var retSplitBitSetElement = new XElement(regName);
            AddConfigBasicAttributes(retSplitBitSetElement, config);
            retSplitBitSetElement.SetAttributeValue("StartIndex", config.StartIndex);
            retSplitBitSetElement.SetAttributeValue("EndIndex", config.EndIndex);
            retSplitBitSetElement.SetAttributeValue("Min", config.Min);
            retSplitBitSetElement.SetAttributeValue("Max", config.Max);
            retSplitBitSetElement.SetAttributeValue("Mag", config.Multiplicator);
            retSplitBitSetElement.SetAttributeValue("Unit", config.Unit);
            return retSplitBitSetElement;
        }

        /// <summary>
        /// 根据按字节的数字型参数配置构建按字节数字型参数元素
        /// </summary>
        /// <param name="config">按字节的数字型参数配置</param>
        /// <returns>构建的按字节数字型参数元素</returns>
        private XElement BuildByteConfigElement(ByteConfig config)
        {
            // Likewise there is no RegName here; the byte position is carried in Index.
            const string regName = "SplitByteSet";
            var retSplitByteSetElement = new XElement(regName);
            AddConfigBasicAttributes(retSplitByteSetElement, config);
            retSplitByteSetElement.SetAttributeValue("Index", config.Index);
            retSplitByteSetElement.SetAttributeValue("Min", config.Min);
            retSplitByteSetElement.SetAttributeValue("Max", config.Max);
            retSplitByteSetElement.SetAttributeValue("Mag", config.Multiplicator);
            retSplitByteSetElement.SetAttributeValue("Unit", config.Unit);
            return retSplitByteSetElement;
        }

        /// <summary>
        /// 根据枚举型参数配置构建枚举型参数元素
        /// </summary>
        /// <param name="config">枚举型参数配置</param>
        /// <returns>构建的枚举型参数元素</returns>
        private XElement BuildEnumerableConfigElement(EnumerableConfig config)
        {
            string regName = config.Uri.Segments.Last();
            var retEnumerableSetElement = new XElement("EnumerableSet", new XAttribute("RegName", regName));
            AddConfigBasicAttributes(retEnumerableSetElement, config);
            /*如果枚举类型信息有修改的话，保存所有枚举值; 否则不需要保存*/
            if (IsDictionaryModified(config.Uri, config.Candidates))
            {
                // Example: candidates 0→Off and 1→On that differ from the package dictionary are
                // written as "0:Off,1:On"; when they match, ValLst is omitted entirely.
                retEnumerableSetElement.SetAttributeValue("ValLst", BuildEnumerableAttributeString(config.Candidates, pair => string.Format("{0}:{1}", pair.Key, pair.Value)));
            }
            retEnumerableSetElement.SetAttributeValue("Unit", config.Unit);
            // NeedGrouping true writes "DIALOG" and false writes "COMBOBOX"; the same mapping is
            // repeated in each enumerable builder.
            retEnumerableSetElement.SetAttributeValue("ConfigMode", config.NeedGrouping ? "DIALOG" : "COMBOBOX");
            return retEnumerableSetElement;
        }

        /// <summary>
        /// 根据按位的枚举型参数配置构建按位的枚举型参数元素
        /// </summary>
        /// <param name="config">按位的枚举型参数配置</param>
        /// <returns>构建的按位的枚举型参数元素</returns>
        private XElement BuildBitsEnumerableConfigElement(BitsEnumerableConfig config)
        {
            string regName = "SplitBitEnumerableSet";
            var retSplitBitEnumerableSetElement = new XElement(regName);
            AddConfigBasicAttributes(retSplitBitEnumerableSetElement, config);
            /*如果枚举类型信息有修改的话，保存所有枚举值; 否则不需要保存*/
            if (IsDictionaryModified(config.Uri, config.Candidates))
            {
                retSplitBitEnumerableSetElement.SetAttributeValue("ValLst", BuildEnumerableAttributeString(config.Candidates, pair => string.Format("{0}:{1}", pair.Key, pair.Value)));
            }
            // As with SplitBitSet, no RegName is written, and the bit range carries the position.
            retSplitBitEnumerableSetElement.SetAttributeValue("StartIndex", config.StartIndex);
            retSplitBitEnumerableSetElement.SetAttributeValue("EndIndex", config.EndIndex);
            retSplitBitEnumerableSetElement.SetAttributeValue("Unit", config.Unit);
            retSplitBitEnumerableSetElement.SetAttributeValue("ConfigMode", config.NeedGrouping ? "DIALOG" : "COMBOBOX");
            return retSplitBitEnumerableSetElement;
        }

        /// <summary>
        /// 根据按字节的枚举型参数配置构建按字节的枚举型参数元素
        /// </summary>
        /// <param name="config">按字节的枚举型参数配置</param>
        /// <returns>构建的按字节的枚举型参数元素</returns>
        private XElement BuildByteEnumerableConfigElement(ByteEnumerableConfig config)
        {
            string regName = "SplitByteEnumerableSet";
            var retSplitByteEnumerableSetElement = new XElement(regName);
            AddConfigBasicAttributes(retSplitByteEnumerableSetElement, config);
            /*如果枚举类型信息有修改的话，保存所有枚举值; 否则不需要保存*/
            if (IsDictionaryModified(config.Uri, config.Candidates))
            {
                retSplitByteEnumerableSetElement.SetAttributeValue("ValLst",BuildEnumerableAttributeString(config.Candidates, pair => string.Format("{0}:{1}", pair.Key, pair.Value)));
            }
            // The byte position goes into Index, just as in SplitByteSet.
            retSplitByteEnumerableSetElement.SetAttributeValue("Index", config.Index);
            retSplitByteEnumerableSetElement.SetAttributeValue("Unit", config.Unit);
            retSplitByteEnumerableSetElement.SetAttributeValue("ConfigMode", config.NeedGrouping ? "DIALOG" : "COMBOBOX");
            return retSplitByteEnumerableSetElement;
        }

        /// <summary>
        /// 根据扩展型枚举参数配置构建扩展型枚举参数元素
        /// </summary>
        /// <param name="config">扩展型枚举参数配置</param>
        /// <returns>构建的扩展型枚举参数元素</returns>
        private XElement BuildExtendEnumerableConfigElement(ExtendEnumerableConfig config)
        {
            string regName = config.Uri.Segments.Last();
            // Extended enumerables share the EnumerableSet element name with plain enumerables; in
            // the file they differ through the InvalidVal attribute and the nested sub-parameter
            // elements.
            var retEnumerableSetElement = new XElement("EnumerableSet", new XAttribute("RegName", regName));
            AddConfigBasicAttributes(retEnumerableSetElement, config);
            /*如果枚举类型信息有修改的话，保存所有枚举值; 否则不需要保存*/
            if (IsDictionaryModified(config.Uri, config.Candidates))
            {
                retEnumerableSetElement.SetAttributeValue("ValLst", BuildEnumerableAttributeString(config.Candidates, pair => string.Format("{0}:{1}", pair.Key, pair.Value)));
            }
            // The EnableSubConfigKey value is written under the name InvalidVal.
            retEnumerableSetElement.SetAttributeValue("InvalidVal", config.EnableSubConfigKey);
            retEnumerableSetElement.SetAttributeValue("Unit", config.Unit);
            retEnumerableSetElement.SetAttributeValue("ConfigMode", config.NeedGrouping ? "DIALOG" : "COMBOBOX");
            // Sub-parameters go through the same dispatcher, so nesting can go to any depth and
            // unknown sub-types are skipped.
            for (int i = 0; i < config.SubConfigs.Count; i++)
            {
                XElement subParamElement = BuildParameterConfigElement(config.SubConfigs[i]);
                if (subParamElement != null)
                {
                    retEnumerableSetElement.Add(subParamElement);
                }
            }
            return retEnumerableSetElement;
        }

        /// <summary>
        /// 根据状态型参数配置构建状态型参数元素
        /// </summary>
        /// <param name="config">状态型参数配置</param>
        /// <returns>构建的状态型参数元素</returns>
        private XElement BuildStateConfigElement(StateConfig config)
        {
            string regName = config.Uri.Segments.Last();
            var retStateSetElement = new XElement("StateSet", new XAttribute("RegName", regName));
            AddConfigBasicAttributes(retStateSetElement, config);
            // Both descriptions go into one comma-joined attribute, the on text first, e.g.
            // "Closed,Open".
            retStateSetElement.SetAttributeValue("StateDesc", string.Format("{0},{1}", config.StateOnDesc, config.StateOffDesc));
            /*如果枚举类型信息有修改的话，保存所有枚举值; 否则不需要保存*/
            if (IsDictionaryModified(config.Uri, config.BitFunction))
            {
                // BitFunction is checked and written just like enumerable candidates, but under
                // the name BitLst.
                retStateSetElement.SetAttributeValue("BitLst", BuildEnumerableAttributeString(config.BitFunction, pair => string.Format("{0}:{1}", pair.Key, pair.Value)));
            }
            retStateSetElement.SetAttributeValue("DisplayStyle", config.DisplayStyle);
            return retStateSetElement;
        }

        /// <summary>
        /// 根据组合型参数配置构建组合型参数元素
        /// </summary>
        /// <param name="config">组合型参数配置</param>
        /// <returns>构建的组合型参数元素</returns>
        private XElement BuildGroupConfigElement(GroupConfig config)
        {
            var retGroupSetElement = new XElement("GroupSet");
            string regName = config.Uri.Segments.Last();
            // Only value-combination groups carry RegName and Authority; other groups are written
            // without them.
            if (config.IsValueCombination)
            {
                retGroupSetElement.SetAttributeValue("RegName", regName);
                retGroupSetElement.SetAttributeValue("Authority", config.Authority);
            }
            // AddConfigBasicAttributes is not used here, so a GroupSet never carries Value or
            // DefaultValue.
            retGroupSetElement.SetAttributeValue("Name", config.Name);
            retGroupSetElement.SetAttributeValue("Desc", config.Remark);
            retGroupSetElement.SetAttributeValue("ConfigableState", config.State);
            retGroupSetElement.SetAttributeValue("Priority", config.Priority);
            retGroupSetElement.SetAttributeValue("DisplayPath", config.DisplayPath);

            // Children are appended in SubConfigs order, and null results for unknown types are
            // skipped.
            for (int i = 0; i < config.SubConfigs.Count; i++)
            {
                XElement subParamElement = BuildParameterConfigElement(config.SubConfigs[i]);
                if (subParamElement != null)
                {
                    retGroupSetElement.Add(subParamElement);
                }
            }
            return retGroupSetElement;
        }

        /// <summary>
        /// 根据结构体参数配置构建结构体参数元素
        /// </summary>
        /// <param name="config">结构体参数配置</param>
        /// <returns>构建的结构体参数元素</returns>
        private XElement BuildStructConfigElement(StructConfig config)
        {
            string regName = config.Uri.Segments.Last();
            var retStringSetElement = new XElement("StructSet", new XAttribute("RegName", regName));
            AddConfigBasicAttributes(retStringSetElement, config);
            // Apart from the basic attributes, the struct is described only by its StructType
            // value.
            retStringSetElement.SetAttributeValue("StructType", config.StructType);
            return retStringSetElement;
        }

        /// <summary>
        /// 根据字符串型参数配置构建字符串型参数元素
        /// </summary>
        /// <param name="config">字符串型参数配置</param>
        /// <returns>构建的字符串型参数元素</returns>
        private XElement BuildStringConfigElement(StringConfig config)
        {
            string regName = config.Uri.Segments.Last();
            var retStringSetElement = new XElement("StringSet", new XAttribute("RegName", regName));
            AddConfigBasicAttributes(retStringSetElement, config);
            // MaxLen is written first and then overwritten when MaxByteLen is positive, so the
            // element keeps a single MaxLen attribute holding the byte limit in that case; e.g.
            // MaxLen 8 with MaxByteLen 16 gives MaxLen="16".
            retStringSetElement.SetAttributeValue("MaxLen", config.MaxLen);
            if (config.MaxByteLen > 0)
            {
                retStringSetElement.SetAttributeValue("MaxLen", config.MaxByteLen);
            }
            // Characters are joined without quoting, e.g. a, b and c give "a,b,c"; an empty set
            // writes an empty string.
            retStringSetElement.SetAttributeValue("ValidCharacters", BuildEnumerableAttributeString(config.ValidCharacters, character => character.ToString()));
            retStringSetElement.SetAttributeValue("IllegalCharacters", BuildEnumerableAttributeString(config.IllegalCharacters, character => character.ToString()));
            // The padding character is stored as its numeric code, e.g. a space becomes 32; the
            // byte cast keeps only the low 8 bits of the char.
            retStringSetElement.SetAttributeValue("PaddingCharacter", (byte)config.PaddingCharacter);
            retStringSetElement.SetAttributeValue("CharactersPerReg", config.CharactersPerReg);
            // A blank encoding leaves the attribute out altogether.
            if (!string.IsNullOrWhiteSpace(config.Encoding))
            {
                retStringSetElement.SetAttributeValue("Encoding", config.Encoding);
            }
            return retStringSetElement;
        }

        /// <summary>
        /// Numeric strings reuse the StringSet element but carry Code="BINARY" and no
        /// character-set, byte-length or encoding attributes.
        /// </summary>
        private XElement BuildNumStringConfigElement(NumStringConfig config)
        {
            string regName = config.Uri.Segments.Last();
            XElement retStringSetElement = new XElement("StringSet", new XAttribute("RegName", regName));
            AddConfigBasicAttributes(retStringSetElement, config);
            retStringSetElement.SetAttributeValue("MaxLen", config.MaxLen);
            retStringSetElement.SetAttributeValue("PaddingCharacter", (byte)config.PaddingCharacter);
            retStringSetElement.SetAttributeValue("CharactersPerReg", config.CharactersPerReg);
            retStringSetElement.SetAttributeValue("Code", "BINARY");
            return retStringSetElement;
        }

        /// <summary>
        /// 根据自定义型字符参数配置构建自定义型字符参数元素
        /// </summary>
        /// <param name="config">自定义型字符参数配置</param>
        /// <returns>构建的自定义型字符参数元素</returns>
        private XElement BuildCustomizedCharacterConfig(CustomizedCharacterConfig config)
        {
            string regName = config.Uri.Segments.Last();
            XElement retCustomizedCharSetElement = new XElement("CustomizedCharacterSet", new XAttribute("RegName", regName));
            AddConfigBasicAttributes(retCustomizedCharSetElement, config);
            retCustomizedCharSetElement.SetAttributeValue("Index", config.Index);
            // IsValid is written through ToString, giving "True" or "False".
            retCustomizedCharSetElement.SetAttributeValue("IsValid", config.IsValid.ToString());
            retCustomizedCharSetElement.SetAttributeValue("Character", config.Character);
            // Each byte becomes two upper-case hex digits with a 0x prefix, e.g. bytes 10 and 255
            // give "0x0A,0xFF".
            retCustomizedCharSetElement.SetAttributeValue("MatrixBytes", BuildEnumerableAttributeString(config.MatrixBytes, b => string.Format("0x{0:X2}", b)));
            return retCustomizedCharSetElement;
        }

        /// <summary>
        /// 根据逻辑图参数配置构建逻辑图参数元素
        /// </summary>
        /// <param name="config">逻辑图参数配置</param>
        /// <returns>构建的逻辑图参数元素</returns>
        private XElement BuildLogicChartConfig(LogicChartConfig config)
        {
            string regName = config.Uri.Segments.Last();
            XElement retLogicChartSetElement = new XElement("LogicChartSet", new XAttribute("RegName", regName));
            AddConfigBasicAttributes(retLogicChartSetElement, config);
            retLogicChartSetElement.SetAttributeValue("Index", config.Index);
            retLogicChartSetElement.SetAttributeValue("IsValid", config.IsValid.ToString());
            retLogicChartSetElement.SetAttributeValue("ChartName", config.ChartName);
            // The chart file content uses the same 0x-prefixed hex list as MatrixBytes, so its
            // length grows with the file size.
            retLogicChartSetElement.SetAttributeValue("ChartFileBytes", BuildEnumerableAttributeString(config.ChartFileBytes, b => string.Format("0x{0:X2}", b)));
            return retLogicChartSetElement;
        }

        /// <summary>
        /// 『基本型参数配置』的参数元素通用属性
        /// </summary>
        /// <param name="xElement">参数元素</param>
        /// <param name="config">基本型参数配置</param>
        private void AddConfigBasicAttributes(XElement xElement, ParameterConfig config)
        {
            // Shared by every builder except BuildGroupConfigElement; because SetAttributeValue
            // replaces by name, a builder that sets one of these names afterwards overrides the
            // value written here.
            xElement.SetAttributeValue("Name", config.Name);
            xElement.SetAttributeValue("Value", config.Value);
            xElement.SetAttributeValue("DefaultValue", config.DefaultValue);
            xElement.SetAttributeValue("Desc", config.Remark);
            xElement.SetAttributeValue("ConfigableState", config.State);
            xElement.SetAttributeValue("Authority", config.Authority);
            xElement.SetAttributeValue("Priority", config.Priority);
            xElement.SetAttributeValue("DisplayPath", config.DisplayPath);
        }

        /// <summary>
        /// 将枚举类型的集合转换为字符串
        /// </summary>
        /// <typeparam name="T">枚举类型</typeparam>
        /// <param name="enumerableSet">枚举类型的集合</param>
        /// <param name="buildElementString">将单个枚举类型转换为字符的委托</param>
        /// <returns>转换后的集合</returns>
        private string BuildEnumerableAttributeString<T>(IEnumerable<T> enumerableSet, Func<T, string> buildElementString)
        {
            // Each item's text is appended, and a comma goes in front of it only when the builder
            // already holds text; an empty collection returns an empty string.
            var builder = new StringBuilder();
            foreach (var setElement in enumerableSet)
            {
                if (builder.Length == 0)
                {
                    builder.Append(buildElementString(setElement));
                }
                else
                {
                    builder.AppendFormat(",{0}", buildElementString(setElement));
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// 检查枚举类型信息是否已经修改
        /// </summary>
        /// <param name="configUri">查阅的uri</param>
        /// <param name="dict">传入的枚举类型信息</param>
        /// <returns>是否已经修改</returns>
        private bool IsDictionaryModified(Uri configUri, Dictionary<long, string> dict)
        {
            // The package's reference dictionary for the same URI is the baseline, and the result
            // decides whether a value list is stored.
            var dict2 = _deviceSupportPackageBusiness.QueryDictByConfigUri(_supportPackageId, configUri);

            // The same instance on both sides means nothing can differ, so the element-wise
            // comparison is skipped.
            if (ReferenceEquals(dict, dict2))
            {
                return false;
            }

            // A different count is a change without further checks, e.g. three entries against
            // two.
            if (dict.Count != dict2.Count)
            {
                return true;
            }

            // With equal counts, a key missing from the package dictionary or mapped to different
            // text counts as a change; the string comparison is ordinal and case-sensitive.
            foreach (var key in dict.Keys)
            {
                if (!dict2.ContainsKey(key) || dict[key] != dict2[key])
                {
                    return true;
                }
            }
            // Same count, same keys and same texts mean no change, so ValLst or BitLst is left out
            // of the element.
            return false;
        }
    }
}
