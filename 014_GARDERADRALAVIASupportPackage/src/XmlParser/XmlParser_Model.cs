/*
 * Builds a device model's configuration tree from an XML document. Option lists become named value
 * dictionaries, and config elements become a TNode hierarchy whose leaves hold typed setting
 * objects bound to registers from RegInfo and commands from CommandDict. Parse walks the root's
 * children in document order, so an option list has to appear before any config that names it.
 * ParseConfigNode recurses through nested structural nodes and expands GroupNum copies, then hands
 * each recognised set element to ParseConfigContentXElement. That method dispatches to a per-type
 * parser and recurses into nested set elements, passing on the parent's register. Broken
 * references, duplicate names or out-of-list defaults end parsing with an exception whose message
 * carries the element's named ancestor path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using GARDERA.DRALAVIA.SupportPackage.Interface;
using GARDERA.DRALAVIA.SupportPackage.Properties;
using GARDERA.DRALAVIA.SupportPackage.Src.Common;

namespace GARDERA.DRALAVIA.SupportPackage.Src.XmlParser
{
    /// <summary>
    /// Keeps the parse results as instance state. RootNode holds the tree and ConfigTypeLst the
    /// distinct leaf config types. _enumConfigOptDict holds the option lists that later config
    /// elements look up by name. RegInfo and CommandDict are the lookup tables every set parser
    /// resolves RegName and Command attributes against. The constructor creates the empty
    /// containers, and Parse with its helpers fills them.
    /// </summary>
    public class XmlParser_Model : XmlParser_DeviceModelBase
    {
        /// <summary>
        /// Config 树的根节点(通用Root)。
        /// </summary>
        public TNode RootNode { get; set; }
        /// <summary>
        /// 支持的设定类型。
        /// </summary>
        public List<string> ConfigTypeLst { get; set; }

        /// <summary>
        /// 保存配置的枚举型列表的枚举值字典，格式：Name=configEnumVal。
        /// </summary>
        private Dictionary<string, Dictionary<string, long>> _enumConfigOptDict;
        /// <summary>
        /// 寄存器信息。
        /// </summary>
        public RegisterInfo RegInfo;
        /// <summary>
        /// 控制命令信息。
        /// </summary>
        public Dictionary<string, XmlCommandMap> CommandDict;

        /// <summary>
        /// Model XML数据解析类的构造函数。
        /// </summary>
        /// <param name="devType">设备类型。</param>
        /// <param name="protocol">协议类别，RAPMProtocol或者IAPProtocol</param>
        /// <param name="version">该XML文档的版本。</param>
        /// <param name="regInfo">寄存器信息。</param>
        /// <param name="cmdDict">控制命令字典。</param>
        public XmlParser_Model(string devType, ProtocolType protocol, string version, RegisterInfo regInfo, Dictionary<string, XmlCommandMap> cmdDict)
            : base(devType, protocol, version)
        {
            // A register table is required because every set parser resolves RegName through it.
            // cmdDict gets no such check, yet HandleConfigLinkedCommandFailed looks names up in it
            // whenever a set element carries a non-blank Command attribute.
            if (regInfo == null)
            {
                throw new Exception(Resources.Ex_EmptyReg);
            }
            RegInfo = regInfo;
            CommandDict = cmdDict;
            // The synthetic root sits at level 0 with no read or write command. Each config
            // element is inserted beneath it at Level + 1, and nested nodes add one more per step,
            // so a node's Level equals its depth below this root.
            RootNode = new TNode(Resources.RootNode, "root", "", 0, null, null, null, null, null, null, null);
            // Starts empty; Parse fills it from Option sections, and the enumerable, state and
            // split parsers read it by name. It must therefore hold an entry before any config
            // that references that entry is parsed.
            _enumConfigOptDict = new Dictionary<string, Dictionary<string, long>>();
            ConfigTypeLst = new List<string>();
        }

        /// <summary>
        /// Config文档解析程序。
        /// </summary>
        /// <param name="xmlDoc">加载的xml文档数据结构。</param>
        /// <returns></returns>
        protected override bool Parse(XDocument xmlDoc)
        {
            // When there is no document or CheckDevModelXml rejects the root, nothing is parsed,
            // and the tree and option lists stay as the constructor left them.
            if (xmlDoc == null || !CheckDevModelXml(xmlDoc.Root))
            {
                return false;
            }

            // Single pass over the root's direct children in document order; element names are
            // compared case-insensitively, and children that are neither option nor config are
            // skipped. Config parsing reads _enumConfigOptDict immediately, so an Option section
            // placed after the Config that uses it leads to a not-found exception.
            foreach (XElement xle in xmlDoc.Root.Elements())
            {
                if (xle.Name.ToString().ToLowerInvariant().Equals("option"))
                {
                    foreach (XElement optXle in xle.Elements())
                    {
                        // A fresh dictionary for each child of the Option element. A child whose
                        // element name is not item is still registered under its Name, but with
                        // this empty dictionary.
                        Dictionary<string, long> itemOptDict = new Dictionary<string, long>();
                        string itemName = GetAttr_t(optXle, "Name");
                        // Option names are global across all Option sections, so a second child
                        // with the same Name throws, even when it sits in a different Option
                        // element.
                        if (_enumConfigOptDict.ContainsKey(itemName))
                        {
                            throw new Exception(string.Format(Resources.Ex_ItemSameName, itemName, itemName));
                        }
                        else
                        {
                            // Only item elements contribute key/value pairs; the registration
                            // below happens either way.
                            if (optXle.Name.ToString().ToLowerInvariant().Equals("item"))
                            {
                                ParseOptionXElement(optXle, itemOptDict);
                            }
                            _enumConfigOptDict.Add(itemName, itemOptDict);
                        }
                    }
                }
                else if (xle.Name.ToString().ToLowerInvariant().Equals("config"))
                {
                    // Name2 is only stored on the node; duplicate detection looks at Name alone.
                    string name = GetAttr_t(xle, "Name");
                    string name2 = GetAttr_t(xle, "Name2");
                    // Compares the raw Name with the names of nodes already under the root.
                    // Multi-circuit copies are stored there as Name(Key), and those stored names
                    // are what this comparison sees.
                    if (RootNode.ChildrenNodes.Count > 0 && CheckNodeDuplication(RootNode.ChildrenNodes, name))
                    {
                        throw new Exception(string.Format(Resources.Ex_SameName, name));
                    }

                    // A non-empty MultiCircuitType turns one config element into one root node per
                    // entry of the option list named by MultiCircuitItems.
                    string multiCircuitType = GetAttr_t(xle, "MultiCircuitType");
                    if (!string.IsNullOrEmpty(multiCircuitType))
                    {
                        string multiCircuitItems = GetAttr_t(xle, "MultiCircuitItems");
                        // Read with the dictionary indexer, so MultiCircuitItems must name an
                        // option item parsed earlier. Otherwise a KeyNotFoundException is raised
                        // rather than a resource message.
                        Dictionary<string, long> optDict = _enumConfigOptDict[multiCircuitItems];
                        foreach (KeyValuePair<string, long> kvPair in optDict)
                        {
                            // Example: Name Energy with option entries {A: 0, B: 16} yields root
                            // nodes Energy(A) and Energy(B). Both get the element's Name2, Desc,
                            // ReadCommand and WriteCommand unchanged.
                            TNode rootItemNode = new TNode(
                                string.Format("{0}({1})", name, kvPair.Key), name2, GetAttr_t(xle, "Desc"),
                                RootNode.Level + 1, null, null, null,
                                GetAttr_t(xle, "ReadCommand"), GetAttr_t(xle, "WriteCommand"), null, null);
                            // Inserted before its children are parsed, so the children below see
                            // the circuit node as their parent and get Level + 1 relative to it.
                            RootNode.InsertNode(rootItemNode);
                            // The same XElement is parsed again for every circuit, so each copy
                            // owns its own child nodes and setting objects.
                            ParseConfigNode(xle, rootItemNode);
                            // Only the direct children of the circuit node are stamped; deeper
                            // descendants keep their default MultiCircuitType and address. For
                            // entry B above, each direct child gets MultiCircuitAddress 16.
                            foreach (TNode rootChildNode in rootItemNode.ChildrenNodes)
                            {
                                rootChildNode.MultiCircuitType = GetAttr_t(xle, "MultiCircuitType");
                                rootChildNode.MultiCircuitAddress = kvPair.Value;
                            }
                        }
                    }
                    else
                    {
                        // Single-circuit config: one root child that keeps Name exactly as
                        // written.
                        TNode rootNode = new TNode(
                            name, name2, GetAttr_t(xle, "Desc"), RootNode.Level + 1,
                            null, null, null, GetAttr_t(xle, "ReadCommand"), GetAttr_t(xle, "WriteCommand"), null, null);
                        RootNode.InsertNode(rootNode);
                        ParseConfigNode(xle, rootNode);
                    }
                }
            }

            // Runs after the whole tree exists, so every leaf's ConfigType has already been set by
            // ParseConfigNode when it is collected.
            QueryTNodeBasedConfigType(RootNode, ConfigTypeLst);

            // Problems found after the root check are reported as exceptions, not as a false
            // return.
            return true;
        }
        /// <summary>
        /// 解析TNode节点(叶子)。
        /// </summary>
        /// <param name="parentXle">父节点XElement。</param>
        /// <param name="parentNode">父节点TNode。</param>
        /// <param name="groupNum">组个数。</param>
        protected void ParseConfigNode(XElement parentXle, TNode parentNode, int groupNum = 1)
        {
            // Each child is either a setting, when its element name is a recognised set type,
            // which is stored on parentNode, or a structural node that becomes a TNode child and
            // is recursed into. groupNum copies structural children only, never settings.
            foreach (XElement xle in parentXle.Elements())
            {
                if (VerifyIsConfigContent(xle.Name.ToString()))
                {
                    ConfigContentBase configVal = null;
                    // ParseConfigContentXElement fills configVal through ref and also parses any
                    // nested set elements into its ChildrenLst before returning.
                    ParseConfigContentXElement(xle, ref configVal);
                    // Two settings on one node may not use registers with the same RegGroupName.
                    // CommandBitSet is exempt. The check runs against the settings already on the
                    // node, before the new one is added.
                    if (configVal != null && configVal.Reg != null && configVal.GetType() != typeof(CommandBitConfigContent)
                        && CheckAttriDuplication(parentNode.ConfigContentLst, configVal.Reg.RegGroupName))
                    {
                        throw new Exception(string.Format(Resources.Ex_SameChildRegister,
                            configVal.Name, configVal.Reg.RegGroupName));
                    }

                    // The return value of ParseConfigContentXElement is not consulted, so a
                    // content whose nested parsing stopped early is still added here.
                    parentNode.ConfigContentLst.Add(configVal);
                }
                else
                {
                    // Makes groupNum copies of this structural child. With the default groupNum of
                    // 1 the loop runs once and the name stays as written.
                    for (int groupIdx = 0; groupIdx < groupNum; groupIdx++)
                    {
                        // 1-based index text, empty when not grouping, so templates are only
                        // formatted when there is a real group.
                        string groupNum_S = groupNum > 1 ? (groupIdx + 1).ToString() : "";
                        string name = GetAttr_t(xle, "Name");
                        string name2 = GetAttr_t(xle, "Name2");
                        if (groupNum > 1)
                        {
                            // Name and Name2 act as string.Format templates: Name Phase{0} under
                            // GroupNum 3 gives Phase1, Phase2 and Phase3. A Name without {0}
                            // produces identical copies, and the duplicate check below rejects the
                            // second copy.
                            name = string.Format(name, groupNum_S);
                            if (name2 != null) name2 = string.Format(name2, groupNum_S);
                        }
                        // Sibling names must be unique under one parent, and grouped copies count
                        // as siblings of one another.
                        if (parentNode.ChildrenNodes.Count > 0 && CheckNodeDuplication(parentNode.ChildrenNodes, name))
                        {
                            throw new Exception(string.Format(Resources.Ex_SameWithParentNode, name, parentNode.Name));
                        }

                        // Structural nodes get only name, Name2, Desc and level from the
                        // constructor; commands, sort settings and display mode are assigned
                        // below.
                        TNode node = new TNode(name, name2, GetAttr_t(xle, "Desc"), parentNode.Level + 1,
                            null, null, null, null, null, null, null);
                        string attribute = GetAttr_t(xle, "Attribute");
                        string dispMode = GetAttr_t(xle, "DispMode");
                        string readCmd = GetAttr_t(xle, "ReadCommand");
                        string writeCmd = GetAttr_t(xle, "WriteCommand");
                        string headLine = GetAttr_t(xle, "HeadLine");
                        string filter = GetAttr_t(xle, "Filter");
                        string sort = GetAttr_t(xle, "Sort");
                        string menuItem = GetAttr_t(xle, "MenuItem");
                        string sortOrder = GetAttr_t(xle, "SortOrder");

                        // ReadCommand is formatted per group like the names, while WriteCommand is
                        // taken as written for every copy.
                        if (groupNum > 1 && readCmd != null) readCmd = string.Format(readCmd, groupNum_S);
                        // A missing or unrecognised SortOrder falls back to Descend, and matching
                        // ignores case, so Ascend, ASCEND and ascend are equal.
                        if (string.IsNullOrEmpty(sortOrder))
                        {
                            node.SortOrder = OrderType.Descend;
                        }
                        else
                        {
                            switch (sortOrder.ToLowerInvariant())
                            {
                                case "descend":
                                    {
                                        node.SortOrder = OrderType.Descend;
                                        break;
                                    }
                                case "ascend":
                                    {
                                        node.SortOrder = OrderType.Ascend;
                                        break;
                                    }
                                case "nosort":
                                    {
                                        node.SortOrder = OrderType.NoSort;
                                        break;
                                    }
                                default:
                                    {
                                        node.SortOrder = OrderType.Descend;
                                        break;
                                    }
                            }
                        }

                        node.Attribute = attribute;
                        node.ReadCommand = readCmd;
                        node.WriteCommand = writeCmd;
                        // DispMode has the form style:type, and each part must pass
                        // VerifyConfigDispStyle and VerifyConfigType. A value without a colon is
                        // ignored, which leaves ConfigDispStyle and ConfigType unset and keeps the
                        // node out of ConfigTypeLst. Parts after a second colon are not read.
                        if (dispMode != null && dispMode.Contains(':'))
                        {
                            string[] dispStrArr = dispMode.Split(':');
                            if (!VerifyConfigDispStyle(dispStrArr[0]))
                            {
                                throw new Exception(string.Format(Resources.Ex_DisModeStyle, name, dispStrArr[0]));
                            }
                            if (!VerifyConfigType(dispStrArr[1]))
                            {
                                throw new Exception(string.Format(Resources.Ex_DisModeStyle, name, dispStrArr[1]));
                            }
                            node.ConfigDispStyle = dispStrArr[0];
                            node.ConfigType = dispStrArr[1];
                        }

                        // Comma lists are split as written: entries are not trimmed, and empty
                        // entries such as the middle of a,,b are kept.
                        if (headLine != null)
                        {
                            node.HeadlineLst = new List<string>();
                            node.HeadlineLst.AddRange(headLine.Split(','));
                        }
                        if (filter != null)
                        {
                            node.FilterLst = new List<string>();
                            node.FilterLst.AddRange(filter.Split(','));
                        }
                        if (sort != null)
                        {
                            node.SortLst = new List<string>();
                            node.SortLst.AddRange(sort.Split(','));
                        }
                        if (menuItem != null)
                        {
                            node.MenuItemLst = new List<string>();
                            node.MenuItemLst.AddRange(menuItem.Split(','));
                        }

                        // The node is attached before its own children are parsed, so its
                        // recursive call sees it as the parent for level and duplicate checks.
                        parentNode.InsertNode(node);

                        // GroupNum on this element controls how many copies of its own structural
                        // children are made, not copies of the element itself. int.Parse throws on
                        // non-numeric text. A value of 0 or less makes the inner loop run zero
                        // times, so no structural children are created while settings are still
                        // added.
                        if (GetAttr_t(xle, "GroupNum") == null)
                        {
                            ParseConfigNode(xle, node);
                        }
                        else
                        {
                            ParseConfigNode(xle, node, int.Parse(GetAttr_t(xle, "GroupNum")));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 验证指定的名字是否属于配置类。
        /// </summary>
        /// <param name="xleName">xml元素名。</param>
        /// <returns></returns>
        private bool VerifyIsConfigContent(string xleName)
        {
            // Case-insensitive match against the same fourteen element names that
            // ParseConfigContentXElement's switch accepts. Anything else is treated as a
            // structural node by ParseConfigNode, so a new set type needs an entry both here and
            // in that switch.
            if (xleName.ToLowerInvariant().Equals("numericalset")
                || xleName.ToLowerInvariant().Equals("numericalset")
                || xleName.ToLowerInvariant().Equals("numericalsetwithtime")
                || xleName.ToLowerInvariant().Equals("enumerableset")
                || xleName.ToLowerInvariant().Equals("stateset")
                || xleName.ToLowerInvariant().Equals("commandset")
                || xleName.ToLowerInvariant().Equals("groupset")
                || xleName.ToLowerInvariant().Equals("datagridset")
                || xleName.ToLowerInvariant().Equals("splitbyteset")
                || xleName.ToLowerInvariant().Equals("splitbyteenumerableset")
                || xleName.ToLowerInvariant().Equals("splitbitset")
                || xleName.ToLowerInvariant().Equals("splitbitenumerableset")
                || xleName.ToLowerInvariant().Equals("commandbitset")
                || xleName.ToLowerInvariant().Equals("vectorset")
                || xleName.ToLowerInvariant().Equals("stringset"))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 解析Option项目的XElement。
        /// </summary>
        /// <param name="itemXle">itemXElement。</param>
        /// <param name="optDict">Item字典。</param>
        /// <returns></returns>
        private bool ParseOptionXElement(XElement itemXle, Dictionary<string, long> optDict)
        {
            // itemName is used only to label the duplicate-key and duplicate-value messages.
            string itemName = GetAttr_t(itemXle, "Name");
            foreach (XElement xle in itemXle.Elements())
            {
                // Children other than opt are skipped, as are opt elements lacking a Key or a
                // Value.
                if (xle.Name.ToString().ToLowerInvariant().Equals("opt"))
                {
                    // The -1 start is always overwritten: a decimal Value that fails long.TryParse
                    // becomes 0, because TryParse writes 0 to its out argument on failure.
                    long optVal = -1;
                    string key = GetAttr_t(xle, "Key");
                    string val = GetAttr_t(xle, "Value");

                    if (key != null && val != null)
                    {
                        // Any Value containing 0x, in any case, is read as hexadecimal: 0x10 gives
                        // 16. Convert.ToInt64 accepts the prefix and throws FormatException on bad
                        // digits.
                        if (val.ToLowerInvariant().Contains("0x"))
                        {
                            optVal = Convert.ToInt64(val, 16);
                        }
                        else
                        {
                            long.TryParse(val, out optVal);
                        }

                        // Keys and values must both be unique within one item, so an option list
                        // is a one-to-one map and each value belongs to exactly one key.
                        if (optDict.ContainsKey(key))
                        {
                            throw new Exception(string.Format(Resources.Ex_HasSameKey, itemName, key));
                        }
                        if (optDict.ContainsValue(optVal))
                        {
                            throw new Exception(string.Format(Resources.Ex_HasSameValue, itemName, val));
                        }

                        optDict.Add(key, optVal);
                    }
                }
            }

            // Always true; every error surfaces as an exception.
            return true;
        }
        /// <summary>
        /// 查询TNode树中配置的支持配置类型。
        /// </summary>
        /// <param name="node">TNode节点。</param>
        /// <param name="types">存储TNode树中的配置类型。</param>
        private void QueryTNodeBasedConfigType(TNode node, List<string> types)
        {
            // Depth-first walk that collects ConfigType only from leaves. A node with children
            // contributes nothing of its own even when DispMode set its type, and the list keeps
            // first-seen order.
            foreach (TNode childNode in node.ChildrenNodes)
            {
                if (childNode.ChildrenNodes.Count > 0)
                {
                    QueryTNodeBasedConfigType(childNode, types);
                }
                else
                {
                    // types.Find returns null when no equal entry exists, and IsNullOrWhiteSpace
                    // treats that as absent, so each type is added once. The comparison is
                    // case-sensitive, so Energy and energy are both kept.
                    if (!string.IsNullOrWhiteSpace(childNode.ConfigType)
                        && string.IsNullOrWhiteSpace(types.Find(s => s.Equals(childNode.ConfigType))))
                    {
                        types.Add(childNode.ConfigType);
                    }
                }
            }
        }
        /// <summary>
        /// 解析ConfigContent的XElement。
        /// </summary>
        /// <param name="contentXle">ContentContent对应的XElement。</param>
        /// <param name="content">返回的ConfigContent类。</param>
        /// <param name="reg">寄存器类型。</param>
        /// <returns></returns>
        private bool ParseConfigContentXElement(XElement contentXle, ref ConfigContentBase content, RegisterBase reg = null)
        {
            // No element means no content; ref content is left untouched.
            if (contentXle == null)
            {
                return false;
            }
            string xleName = contentXle.Name.ToString();
            // The element name picks the parser, matched case-insensitively. The reg argument is
            // the enclosing setting's register and is forwarded only to the four split parsers, so
            // a nested SplitByteSet or SplitBitSet can omit its own RegName.
            switch (xleName.ToLowerInvariant())
            {
                case "numericalset":
                    {
                        ParseNumericalContent(contentXle, ref content);
                        break;
                    }
                case "numericalsetwithtime":
                    {
                        ParseNumericalContent(contentXle, ref content, true);
                        break;
                    }
                case "enumerableset":
                    {
                        ParseEnumerableContent(contentXle, ref content);
                        break;
                    }
                case "splitbyteset":
                    {
                        ParseSplitByteContent(contentXle, ref content, reg);
                        break;
                    }
                case "splitbyteenumerableset":
                    {
                        ParseSplitByteEnumerableContent(contentXle, ref content, reg);
                        break;
                    }
                case "stateset":
                    {
                        ParseStateContent(contentXle, ref content);
                        break;
                    }
                case "splitbitset":
                    {
                        ParseSplitBitContent(contentXle, ref content, reg);
                        break;
                    }
                case "splitbitenumerableset":
                    {
                        ParseSplitBitEnumerableContent(contentXle, ref content, reg);
                        break;
                    }
                case "commandset":
                    {
                        // CommandSet resolves RegName inline and passes whatever GetRegister
                        // returns straight to the constructor, with an empty child list that the
                        // nested-element loop below fills.
                        string hideVal = GetAttr_t(contentXle, "Hide");
                        string cmdName = GetAttr_t(contentXle, "Command");
                        string name = GetAttr_t(contentXle, "Name");
                        byte hide = 0;
                        if (hideVal != null)
                        {
                            // A Hide text that is not a byte leaves hide at 0, because
                            // byte.TryParse writes 0 on failure; the same holds for every Hide
                            // read in this class.
                            byte.TryParse(hideVal, out hide);
                        }

                        // Checked before the object is built, so a bad Command name aborts with
                        // the element's ancestor path in the message.
                        HandleConfigLinkedCommandFailed(name, "CommandSet", cmdName, contentXle);
                        content = new CommandConfigContent(name, GetAttr_t(contentXle, "Name2"),
                            GetAttr_t(contentXle, "Desc"), RegInfo.GetRegister(GetAttr_t(contentXle, "RegName")),
                            GetAttr_t(contentXle, "Format"), new List<ConfigContentBase>(), hide, cmdName);
                        break;
                    }
                case "commandbitset":
                    {
                        ParseCommandBitContent(contentXle, ref content);
                        break;
                    }
                case "vectorset":
                    {
                        ParseVectorContent(contentXle, ref content);
                        break;
                    }
                case "stringset":
                    {
                        ParseStringContent(contentXle, ref content);
                        break;
                    }
                case "groupset":
                    {
                        string dispStyle = GetAttr_t(contentXle, "DispStyle");
                        string format = GetAttr_t(contentXle, "Format");
                        string hideVal = GetAttr_t(contentXle, "Hide");
                        string mag = GetAttr_t(contentXle, "Mag");
                        string cmdName = GetAttr_t(contentXle, "Command");
                        string step = GetAttr_t(contentXle, "Step");
                        string name = GetAttr_t(contentXle, "Name");
                        byte hide = 0;
                        double magVal = 0, stepVal = 0;
                        if (hideVal != null)
                        {
                            byte.TryParse(hideVal, out hide);
                        }
                        // GroupSet defaults to datagrid display. Mag and Step default to 0 here,
                        // unlike NumericalSet's 1, and the harmonic generators later turn values
                        // of 0 or less into 1 and 0.001.
                        if (dispStyle == null)
                        {
                            dispStyle = "datagrid";
                        }
                        if (mag != null) double.TryParse(mag, out magVal);
                        if (step != null) double.TryParse(step, out stepVal);

                        HandleConfigLinkedCommandFailed(name, "GroupSet", cmdName, contentXle);

                        RegisterBase reg1 = null;
                        List<ConfigContentBase> childLst = new List<ConfigContentBase>();
                        string regName = GetAttr_t(contentXle, "RegName");
                        if (regName != null)
                        {
                            reg1 = RegInfo.GetRegister(regName);
                        }
                        // Format class asks for generated children: the register's data type
                        // chooses a generator, Format is rewritten for date-time types, and reg1
                        // is cleared so the group itself carries no register. Any other Format
                        // keeps the register on the group. Nested XML children are parsed below in
                        // both cases.
                        if (format != null && reg1 != null && format.ToLowerInvariant().Equals("class"))
                        {
                            // Example: a register of type HARMONICDATA_63 with no Mag or Step
                            // yields one NumericalConfigContent per harmonic order, each with mag
                            // 1, step 0.001 and format %.3f.
                            GenerateGroupChildConfigList(childLst, reg1.RegDataType, regName, reg1.RegDataTypeString, magVal, stepVal);
                            SetGroupContentFormat(reg1.RegDataType, ref format);
                            reg1 = null;
                        }

                        content = new GroupContent(name, GetAttr_t(contentXle, "Name2"),
                            GetAttr_t(contentXle, "Desc"), format, reg1, magVal, stepVal,
                            childLst, dispStyle, hide, cmdName);
                        break;
                    }
                case "datagridset":
                    {
                        string hideVal = GetAttr_t(contentXle, "Hide");
                        string cmdName = GetAttr_t(contentXle, "Command");
                        string name = GetAttr_t(contentXle, "Name");
                        byte hide = 0;
                        if (hideVal != null)
                        {
                            byte.TryParse(hideVal, out hide);
                        }

                        HandleConfigLinkedCommandFailed(name, "DatagridSet", cmdName, contentXle);
                        content = new DatagridConfigContent(name, GetAttr_t(contentXle, "Name2"),
                            GetAttr_t(contentXle, "Desc"), new List<ConfigContentBase>(), hide, cmdName);
                        break;
                    }
                default:
                    {
                        // An unknown element name returns false with content unchanged; the
                        // DisplayPath and Priority steps below are skipped.
                        return false;
                    }
            }

            // Post-processing shared by every set type: DisplayPath overrides only when non-empty,
            // and Priority only when it parses as an int. Otherwise the content keeps whatever its
            // constructor set.
            string displayPath = GetAttr_t(contentXle, "DisplayPath");
            if (!string.IsNullOrEmpty(displayPath))
            {
                content.DisplayPath = displayPath;
            }
            string priority = GetAttr_t(contentXle, "Priority");
            int prior = 0;
            if (!string.IsNullOrEmpty(priority) && int.TryParse(priority, out prior))
            {
                content.Priority = prior;
            }

            // Nested set elements become children of this content. They receive content.Reg as the
            // inherited register, which is null for a class-format GroupSet because reg1 was
            // cleared.
            if (contentXle.HasElements)
            {
                foreach (XElement chXle in contentXle.Elements())
                {
                    ConfigContentBase configVal = null;
                    // A nested element whose name is not a set type makes the recursive call
                    // return false. This call then returns false at once, so later siblings are
                    // not added to ChildrenLst.
                    if (!ParseConfigContentXElement(chXle, ref configVal, content.Reg))
                    {
                        return false;
                    }
                    // Split-byte, split-bit and command-bit children are exempt, since they
                    // address parts of a register. Any other child with a register must not repeat
                    // a RegGroupName already used among its siblings.
                    if (configVal != null && configVal.GetType() != typeof(SplitByteConfigContent)
                        && configVal.GetType() != typeof(SplitByteEnumerableConfigContent)
                        && configVal.GetType() != typeof(SplitBitConfigContent)
                        && configVal.GetType() != typeof(SplitBitEnumerableConfigContent)
                        && configVal.GetType() != typeof(CommandBitConfigContent)
                        && configVal.Reg != null && CheckAttriDuplication(content.ChildrenLst, configVal.Reg.RegGroupName))
                    {
                        throw new Exception(string.Format(Resources.Ex_SameChildRegister,
                            configVal.Name, configVal.Reg.RegGroupName));
                    }

                    content.ChildrenLst.Add(configVal);
                }
            }

            return true;
        }
        /// <summary>
        /// 解析NumericalContent的XElement。
        /// </summary>
        /// <param name="contentXle">ContentContent对应的XElement。</param>
        /// <param name="content">返回的ConfigContent类。</param>
        /// <param name="isWithTime">是否为带时间的设定项。</param>
        /// <returns></returns>
        private void ParseNumericalContent(XElement contentXle, ref ConfigContentBase content, bool isWithTime = false)
        {
            string maximum = GetAttr_t(contentXle, "Max");
            string format = GetAttr_t(contentXle, "Format");
            string minimum = GetAttr_t(contentXle, "Min");
            string def = GetAttr_t(contentXle, "DefaultValue");
            string mag = GetAttr_t(contentXle, "Mag");
            string step = GetAttr_t(contentXle, "Step");
            string hideVal = GetAttr_t(contentXle, "Hide");
            string regName = GetAttr_t(contentXle, "RegName");
            string cmdName = GetAttr_t(contentXle, "Command");
            string name = GetAttr_t(contentXle, "Name");

            byte hide = 0;
            // mag and step start at 1; max, min and the default start at 0 until replaced below.
            double max = 0, min = 0, defVal = 0, magVal = 1, stepVal = 1;
            // GetRegister is asked even when RegName is missing. A null result goes to
            // HandleConfigLinkedRegFailed, which always throws, so every later line runs with a
            // non-null reg.
            RegisterBase reg = RegInfo.GetRegister(regName);
            if (reg == null)
            {
                HandleConfigLinkedRegFailed(name, "NumericalSet", regName, contentXle);
            }

            HandleConfigLinkedCommandFailed(name, "NumericalSet", cmdName, contentXle);

            if (mag != null)
            {
                // An unreadable Mag falls back to 1, so the fallback limits below are never scaled
                // by the 0 that a failed double parse leaves behind.
                if (!String2NumNumerical(ref magVal, mag)) magVal = 1;
            }
            // Mag is read before Max and Min because the fallback limits are scaled by it. A blank
            // Max uses the register type's largest value times mag: UINT16 with Mag 0.1 gives
            // 65535 × 0.1 = 6553.5.
            if (!string.IsNullOrWhiteSpace(maximum))
            {
                String2NumNumerical(ref max, maximum);
            }
            else
            {
                max = GetRegDataTypeDefaultMaxMinValue(reg.RegDataType, magVal, true);
            }
            if (!string.IsNullOrWhiteSpace(minimum))
            {
                String2NumNumerical(ref min, minimum);
            }
            else
            {
                // A blank Min works the same way: INT16 with Mag 0.1 gives -32768 × 0.1 = -3276.8,
                // while unsigned types give 0.
                min = GetRegDataTypeDefaultMaxMinValue(reg.RegDataType, magVal);
            }
            // A DefaultValue is not compared with Max or Min here; an absent one stays 0.
            if (def != null)
            {
                String2NumNumerical(ref defVal, def);
            }
            if (step != null)
            {
                // An unreadable Step falls back to 1, like Mag.
                if (!String2NumNumerical(ref stepVal, step))
                {
                    stepVal = 1;
                }
            }
            if (hideVal != null)
            {
                byte.TryParse(hideVal, out hide);
            }

            // NumericalSetWithTime builds the time-aware type, which takes one extra constructor
            // argument passed as null; every other value is the same as for NumericalSet.
            if (!isWithTime)
            {
                content = new NumericalConfigContent(name, GetAttr_t(contentXle, "Name2"),
                    GetAttr_t(contentXle, "Desc"), reg, format, max, min, defVal,
                    GetAttr_t(contentXle, "Unit"), magVal, stepVal, new List<ConfigContentBase>(), hide, cmdName);
            }
            else
            {
                content = new NumericalConfigContentWithTime(name, GetAttr_t(contentXle, "Name2"),
                    GetAttr_t(contentXle, "Desc"), reg, format, max, min, defVal,
                    GetAttr_t(contentXle, "Unit"), magVal, stepVal, new List<ConfigContentBase>(), null, hide, cmdName);
            }
        }
        /// <summary>
        /// 解析EnumerableContent的XElement。
        /// </summary>
        /// <param name="contentXle">ContentContent对应的XElement。</param>
        /// <param name="content">返回的ConfigContent类。</param>
        /// <returns></returns>
        private void ParseEnumerableContent(XElement contentXle, ref ConfigContentBase content)
        {
            // invalidVal stays -1 and defaultVal stays 0 when their attributes are absent.
            long defaultVal = 0;
            long invalidVal = -1;
            byte hide = 0;
            Dictionary<string, long> rangeDict = new Dictionary<string, long>();
            string def = GetAttr_t(contentXle, "DefaultValue");
            string invalid = GetAttr_t(contentXle, "InvalidVal");
            string range = GetAttr_t(contentXle, "RangeDict");
            string valLst = GetAttr_t(contentXle, "ValidValLst");
            string hideVal = GetAttr_t(contentXle, "Hide");
            string cmdName = GetAttr_t(contentXle, "Command");
            string configMode = GetAttr_t(contentXle, "ConfigMode");
            string regName = GetAttr_t(contentXle, "RegName");
            string name = GetAttr_t(contentXle, "Name");
            if (def != null)
            {
                // Hex or decimal. Decimal text that fails to parse sets defaultVal to 0 through
                // the out argument, and that 0 must then still be in the allowed range.
                String2NumNumerical(out defaultVal, def);
            }
            if (invalid != null)
            {
                String2NumNumerical(out invalidVal, invalid);
            }
            if (hideVal != null)
            {
                byte.TryParse(hideVal, out hide);
            }
            // A missing ConfigMode, or one VerifyEnumConfigMode rejects, becomes COMBOBOX.
            if (configMode == null || !VerifyEnumConfigMode(configMode))
            {
                configMode = "COMBOBOX";
            }

            HandleConfigLinkedCommandFailed(name, "EnumerableSet", cmdName, contentXle);

            // RangeDict must name an option item already parsed; a missing attribute or an unknown
            // name throws Ex_SetOptNotFound with the range name.
            if (range != null && _enumConfigOptDict.ContainsKey(range))
            {
                if (valLst == null)
                {
                    // Without ValidValLst the option dictionary object itself is used, not a new
                    // one, so every setting naming the same range holds the same instance.
                    rangeDict = _enumConfigOptDict[range];
                }
                else
                {
                    // ValidValLst picks a subset by value: an option {Off: 0, On: 1, Auto: 2} with
                    // ValidValLst 0,2 gives {Off: 0, Auto: 2}. Entries that do not parse or match
                    // no option are skipped, and the result follows the list's order.
                    foreach (string valStr in valLst.Split(','))
                    {
                        long iVal = -1;
                        if (String2NumNumerical(out iVal, valStr))
                        {
                            IEnumerable<KeyValuePair<string, long>> filterDict = from opt in _enumConfigOptDict[range]
                                                                                 where opt.Value == iVal
                                                                                 select opt;
                            foreach (KeyValuePair<string, long> kvPair in filterDict)
                            {
                                rangeDict.Add(kvPair.Key, kvPair.Value);
                            }
                        }
                    }
                }
            }
            else
            {
                throw new Exception(string.Format(Resources.Ex_SetOptNotFound, name, "Enumerable", range));
            }

            // The register is resolved after the range, so a missing range is reported before a
            // missing register.
            RegisterBase reg = RegInfo.GetRegister(regName);
            if (reg == null)
            {
                HandleConfigLinkedRegFailed(name, "EnumerableSet", regName, contentXle);
            }

            // The default must be one of the allowed values. With {Off: 0, Auto: 2}, a
            // DefaultValue of 1 throws through HandleConfigDefaultValNotInValLst. With no
            // DefaultValue the default is 0, so a range lacking 0 also fails.
            IEnumerable<KeyValuePair<string, long>> defVals = from val in rangeDict
                                                              where val.Value == defaultVal
                                                              select val;
            if (defVals.Count() == 0)
            {
                HandleConfigDefaultValNotInValLst(name, "EnumerableSet", range, defaultVal, contentXle);
            }

            content = new EnumerableConfigContent(name, GetAttr_t(contentXle, "Name2"),
                GetAttr_t(contentXle, "Desc"), reg, GetAttr_t(contentXle, "Format"), defaultVal,
                invalidVal, GetAttr_t(contentXle, "Unit"), rangeDict, new List<ConfigContentBase>(), configMode, hide, cmdName);
        }
        /// <summary>
        /// 解析SplitByteContentt的XElement。
        /// </summary>
        /// <param name="contentXle">ContentContent对应的XElement。</param>
        /// <param name="content">返回的ConfigContent类。</param>
        /// <param name="reg">如果是Byte嵌套的，则外部传递寄存器类型。</param>
        /// <returns></returns>
        private void ParseSplitByteContent(XElement contentXle, ref ConfigContentBase content, RegisterBase reg)
        {
            string maximum = GetAttr_t(contentXle, "Max");
            string minimum = GetAttr_t(contentXle, "Min");
            string defVal = GetAttr_t(contentXle, "DefaultValue");
            string mag = GetAttr_t(contentXle, "Mag");
            string index = GetAttr_t(contentXle, "Index");
            string regName = GetAttr_t(contentXle, "RegName");
            string cmdName = GetAttr_t(contentXle, "Command");
            string hideVal = GetAttr_t(contentXle, "Hide");
            string name = GetAttr_t(contentXle, "Name");

            // There are no register-type limits here: absent Max and Min stay 0. Mag defaults to
            // 1, but an unreadable Mag becomes 0 because its parse result is not checked.
            double max = 0, min = 0, def = 0, magVal = 1;
            byte iIndex = 0, hide = 0;
            if (maximum != null)
            {
                String2NumNumerical(ref max, maximum);
            }
            if (minimum != null)
            {
                String2NumNumerical(ref min, minimum);
            }
            if (defVal != null)
            {
                String2NumNumerical(ref def, defVal);
            }
            if (mag != null)
            {
                String2NumNumerical(ref magVal, mag);
            }
            if (index != null)
            {
                // Index is a byte: non-numeric text or values outside 0–255 leave it at 0.
                byte.TryParse(index, out iIndex);
            }
            if (hideVal != null)
            {
                byte.TryParse(hideVal, out hide);
            }

            HandleConfigLinkedCommandFailed(name, "SplitByteSet", cmdName, contentXle);
            // The element's own RegName wins; otherwise the register inherited from the enclosing
            // setting is used. If neither yields a register, Ex_CantFindParentRegister is thrown,
            // so a SplitByteSet placed directly under a node needs RegName.
            RegisterBase rParent = reg;
            if (regName != null)
            {
                rParent = RegInfo.GetRegister(regName);
            }
            if (rParent == null)
            {
                throw new Exception(string.Format(Resources.Ex_CantFindParentRegister, name, "SplitByteSet"));
            }

            content = new SplitByteConfigContent(name, GetAttr_t(contentXle, "Name2"),
                GetAttr_t(contentXle, "Desc"), rParent, max, min, def, magVal,
                GetAttr_t(contentXle, "Unit"), iIndex, hide, cmdName);
        }
        /// <summary>
        /// 解析SplitByteEnumerableContent的XElement。
        /// </summary>
        /// <param name="contentXle">ContentContent对应的XElement。</param>
        /// <param name="content">返回的ConfigContent类。</param>
        /// <param name="reg">如果是Byte嵌套的，则外部传递寄存器类型。</param>
        /// <returns></returns>
        private void ParseSplitByteEnumerableContent(XElement contentXle, ref ConfigContentBase content, RegisterBase reg)
        {
            long defaultVal = 0;
            // Mag is an integer for this type, read as hex or decimal, and defaults to 1.
            long mag = 1;
            byte index = 0;
            byte hide = 0;
            Dictionary<string, long> rangeDict = new Dictionary<string, long>();
            string def = GetAttr_t(contentXle, "DefaultValue");
            string ind = GetAttr_t(contentXle, "Index");
            string magVal = GetAttr_t(contentXle, "Mag");
            string range = GetAttr_t(contentXle, "RangeDict");
            string valLst = GetAttr_t(contentXle, "ValidValLst");
            string hideVal = GetAttr_t(contentXle, "Hide");
            string cmdName = GetAttr_t(contentXle, "Command");
            string configMode = GetAttr_t(contentXle, "ConfigMode");
            string regName = GetAttr_t(contentXle, "RegName");
            string name = GetAttr_t(contentXle, "Name");
            if (def != null)
            {
                String2NumNumerical(out defaultVal, def);
            }
            if (ind != null)
            {
                byte.TryParse(ind, out index);
            }
            if (magVal != null)
            {
                String2NumNumerical(out mag, magVal);
            }
            if (hideVal != null)
            {
                byte.TryParse(hideVal, out hide);
            }
            // Same ConfigMode fallback as EnumerableSet: missing or rejected values become
            // COMBOBOX.
            if (configMode == null || !VerifyEnumConfigMode(configMode))
            {
                configMode = "COMBOBOX";
            }

            HandleConfigLinkedCommandFailed(name, "SplitByteEnumerableSet", cmdName, contentXle);

            // Same range rules as EnumerableSet: a known option name is required, and ValidValLst
            // narrows it by value.
            if (range != null && _enumConfigOptDict.ContainsKey(range))
            {
                if (valLst == null)
                {
                    rangeDict = _enumConfigOptDict[range];
                }
                else
                {
                    foreach (string valStr in valLst.Split(','))
                    {
                        long iVal = -1;
                        if (String2NumNumerical(out iVal, valStr))
                        {
                            IEnumerable<KeyValuePair<string, long>> filterDict = from opt in _enumConfigOptDict[range]
                                                                                 where opt.Value == iVal
                                                                                 select opt;
                            foreach (KeyValuePair<string, long> kvPair in filterDict)
                            {
                                rangeDict.Add(kvPair.Key, kvPair.Value);
                            }
                        }
                    }
                }
            }
            else
            {
                throw new Exception(string.Format(Resources.Ex_SetOptNotFound, name, "SplitByteEnumerableSet", range));
            }

            // Same register rule as SplitByteSet: RegName first, then the inherited register, else
            // an exception.
            RegisterBase rParent = reg;
            if (regName != null)
            {
                rParent = RegInfo.GetRegister(regName);
            }
            if (rParent == null)
            {
                throw new Exception(string.Format(Resources.Ex_CantFindParentRegister, name, "SplitByteEnumerableSet"));
            }

            // The default must appear among the allowed values, as in EnumerableSet, and is
            // checked only after the register is known.
            IEnumerable<KeyValuePair<string, long>> defVals = from val in rangeDict
                                                              where val.Value == defaultVal
                                                              select val;
            if (defVals.Count() == 0)
            {
                HandleConfigDefaultValNotInValLst(name, "SplitByteEnumerableSet", range, defaultVal, contentXle);
            }

            content = new SplitByteEnumerableConfigContent(name, GetAttr_t(contentXle, "Name2"),
                GetAttr_t(contentXle, "Desc"), rParent, defaultVal, GetAttr_t(contentXle, "Unit"), rangeDict,
                index, mag, configMode, hide, cmdName);
        }
        /// <summary>
        /// 解析StateConfigContent的XElement。
        /// </summary>
        /// <param name="contentXle">ContentContent对应的XElement。</param>
        /// <param name="content">返回的ConfigContent类。</param>
        /// <returns></returns>
        private void ParseStateContent(XElement contentXle, ref ConfigContentBase content)
        {
            // bitDict maps display keys to bit values taken from the option item named by BitDict;
            // defaultValLst may hold several defaults.
            Dictionary<string, long> bitDict = new Dictionary<string, long>();
            List<long> defaultValLst = new List<long>();
            string bit = GetAttr_t(contentXle, "BitDict");
            string valBit = GetAttr_t(contentXle, "ValidBitLst");
            string def = GetAttr_t(contentXle, "DefaultValue");
            string hideVal = GetAttr_t(contentXle, "Hide");
            string cmdName = GetAttr_t(contentXle, "Command");
            string regName = GetAttr_t(contentXle, "RegName");
            string name = GetAttr_t(contentXle, "Name");
            // StateDesc is split without a null check, so the element has to carry it; each
            // comma-separated part becomes one description entry.
            string[] stateDescLst = GetAttr_t(contentXle, "StateDesc").Split(',');
            StateDispMode dispMode = StateDispMode.Character;
            try
            {
                // Enum.TryParse matches the DispMode text against StateDispMode names. When the
                // text is missing or unknown it returns false and sets dispMode to
                // default(StateDispMode).
                Enum.TryParse<StateDispMode>(GetAttr_t(contentXle, "DispMode"), out dispMode);
            }
            catch (Exception)
            {
            }

            byte hide = 0;
            // BitDict is required and must name a parsed option item; otherwise Ex_SetOptNotFound
            // is thrown naming StateSet.
            if (bit != null && _enumConfigOptDict.ContainsKey(bit))
            {
                if (valBit == null)
                {
                    bitDict = _enumConfigOptDict[bit];
                }
                else
                {
                    foreach (string bitStr in valBit.Split(','))
                    {
                        long iBit = -1;
                        // ValidBitLst entries use plain long.TryParse, so hex entries such as 0x4
                        // are skipped here, unlike ValidValLst in the enumerable parsers.
                        if (long.TryParse(bitStr, out iBit))
                        {
                            IEnumerable<KeyValuePair<string, long>> filterDict = from opt in _enumConfigOptDict[bit]
                                                                                 where opt.Value == iBit
                                                                                 select opt;
                            foreach (KeyValuePair<string, long> kvPair in filterDict)
                            {
                                bitDict.Add(kvPair.Key, kvPair.Value);
                            }
                        }
                    }
                }
            }
            else
            {
                throw new Exception(string.Format(Resources.Ex_SetOptNotFound, name, "StateSet", bit));
            }
            if (hideVal != null)
            {
                byte.TryParse(hideVal, out hide);
            }

            // DefaultValue may list several values: 1,4,x gives [1, 4], skipping parts that are
            // not decimal. The values are not checked against bitDict.
            if (def != null)
            {
                long iVal = -1;
                string[] defValLst = def.Split(',');
                foreach (string defVal in defValLst)
                {
                    if (long.TryParse(defVal, out iVal))
                    {
                        defaultValLst.Add(iVal);
                    }
                }
            }

            HandleConfigLinkedCommandFailed(name, "StateSet", cmdName, contentXle);
            // Command is checked before the register, so a bad command is reported first; a
            // missing register then throws through HandleConfigLinkedRegFailed.
            RegisterBase reg = RegInfo.GetRegister(regName);
            if (reg == null)
            {
                HandleConfigLinkedRegFailed(name, "StateSet", regName, contentXle);
            }

            content = new StateConfigContent(name, GetAttr_t(contentXle, "Name2"),
                GetAttr_t(contentXle, "Desc"), reg, GetAttr_t(contentXle, "Format"), defaultValLst,
                bitDict, stateDescLst, new List<ConfigContentBase>(), hide, cmdName, dispMode);        
        }
        /// <summary>
        /// 解析SplitBitContent的XElement。
        /// </summary>
        /// <param name="contentXle">ContentContent对应的XElement。</param>
        /// <param name="content">返回的ConfigContent类。</param>
        /// <param name="reg">如果是Bit嵌套的，则外部传递寄存器类型。</param>
        /// <returns></returns>
        private void ParseSplitBitContent(XElement contentXle, ref ConfigContentBase content, RegisterBase reg)
        {
            string defVal = GetAttr_t(contentXle, "DefaultValue");
            string maximum = GetAttr_t(contentXle, "Max");
            string minimum = GetAttr_t(contentXle, "Min");
            string startIdx = GetAttr_t(contentXle, "StartIndex");
            string endIdx = GetAttr_t(contentXle, "EndIndex");
            string regName = GetAttr_t(contentXle, "RegName");
            string hideVal = GetAttr_t(contentXle, "Hide");
            string cmdName = GetAttr_t(contentXle, "Command");
            string name = GetAttr_t(contentXle, "Name");

            // Default, Max and Min are integers read as hex or decimal. StartIndex and EndIndex
            // are bytes defaulting to 0, so omitting both gives start = end = 0.
            long def = 0, max = 0, min = 0;
            byte start = 0, end = 0, hide = 0;
            if (defVal != null)
            {
                String2NumNumerical(out def, defVal);
            }
            if (minimum != null)
            {
                String2NumNumerical(out min, minimum);
            }
            if (maximum != null)
            {
                String2NumNumerical(out max, maximum);
            }
            if (startIdx != null)
            {
                byte.TryParse(startIdx, out start);
            }
            if (endIdx != null)
            {
                byte.TryParse(endIdx, out end);
            }
            // The start may not exceed the end: StartIndex 4 with EndIndex 7 passes, while 8 with
            // 3 throws Ex_StartIndexBigger. A failed byte parse yields 0, so an EndIndex of 300
            // becomes 0 and any positive start then throws.
            if (start > end)
            {
                throw new Exception(string.Format(Resources.Ex_StartIndexBigger, name, "SplitBitSet"));
            }
            if (hideVal != null)
            {
                byte.TryParse(hideVal, out hide);
            }

            HandleConfigLinkedCommandFailed(name, "SplitBitSet", cmdName, contentXle);
            // Same register rule as the byte splits: RegName first, then the inherited register,
            // else an exception naming SplitBitSet.
            RegisterBase rParent = reg;
            if (regName != null)
            {
                rParent = RegInfo.GetRegister(regName);
            }
            if (rParent == null)
            {
                throw new Exception(string.Format(Resources.Ex_CantFindParentRegister, name, "SplitBitSet"));
            }

            content = new SplitBitConfigContent(name, GetAttr_t(contentXle, "Name2"),
                GetAttr_t(contentXle, "Desc"), rParent, def, max, min, start, end,
                GetAttr_t(contentXle, "Unit"), hide, cmdName);
        }
        /// <summary>
        /// 解析SplitBitEnumerableContent的XElement。
        /// </summary>
        /// <param name="contentXle">ContentContent对应的XElement。</param>
        /// <param name="content">返回的ConfigContent类。</param>
        /// <param name="reg">如果是Bit嵌套的，则外部传递寄存器类型。</param>
        /// <returns></returns>
        private void ParseSplitBitEnumerableContent(XElement contentXle, ref ConfigContentBase content, RegisterBase reg)
        {
            string defVal = GetAttr_t(contentXle, "DefaultValue");
            string startIdx = GetAttr_t(contentXle, "StartIndex");
            string endIdx = GetAttr_t(contentXle, "EndIndex");
            string regName = GetAttr_t(contentXle, "RegName");
            string range = GetAttr_t(contentXle, "RangeDict");
            string valLst = GetAttr_t(contentXle, "ValidValLst");
            string configMode = GetAttr_t(contentXle, "ConfigMode");
            string hideVal = GetAttr_t(contentXle, "Hide");
            string cmdName = GetAttr_t(contentXle, "Command");
            string name = GetAttr_t(contentXle, "Name");

            // def is an integer read as hex or decimal; the bit range follows the same byte rules
            // and order check as SplitBitSet.
            long def = 0;
            Dictionary<string, long> rangeDict = new Dictionary<string, long>();
            byte start = 0, end = 0, hide = 0;
            if (defVal != null)
            {
                String2NumNumerical(out def, defVal);
            }
            if (startIdx != null)
            {
                byte.TryParse(startIdx, out start);
            }
            if (endIdx != null)
            {
                byte.TryParse(endIdx, out end);
            }
            if (start > end)
            {
                throw new Exception(string.Format(Resources.Ex_StartIndexBigger, name, "SplitBitEnumerableSet"));
            }
            if (hideVal != null)
            {
                byte.TryParse(hideVal, out hide);
            }
            // Missing or rejected ConfigMode becomes COMBOBOX, as for the other enumerable types.
            if (configMode == null || !VerifyEnumConfigMode(configMode))
            {
                configMode = "COMBOBOX";
            }

            // Same range rules as EnumerableSet: RangeDict must name a parsed option, and
            // ValidValLst narrows it by value.
            if (range != null && _enumConfigOptDict.ContainsKey(range))
            {
                if (valLst == null)
                {
                    rangeDict = _enumConfigOptDict[range];
                }
                else
                {
                    foreach (string valStr in valLst.Split(','))
                    {
                        long iVal = -1;
                        if (String2NumNumerical(out iVal, valStr))
                        {
                            IEnumerable<KeyValuePair<string, long>> filterDict = from opt in _enumConfigOptDict[range]
                                                                                 where opt.Value == iVal
                                                                                 select opt;
                            foreach (KeyValuePair<string, long> kvPair in filterDict)
                            {
                                rangeDict.Add(kvPair.Key, kvPair.Value);
                            }
                        }
                    }
                }
            }
            else
            {
                throw new Exception(string.Format(Resources.Ex_SetOptNotFound, name, "SplitBitEnumerableSet", range));
            }

            HandleConfigLinkedCommandFailed(name, "SplitBitSet", cmdName, contentXle);
            // Same register rule as SplitBitSet: the element's RegName, then the inherited
            // register, else Ex_CantFindParentRegister.
            RegisterBase rParent = reg;
            if (regName != null)
            {
                rParent = RegInfo.GetRegister(regName);
            }
            if (rParent == null)
            {
                throw new Exception(string.Format(Resources.Ex_CantFindParentRegister, name, "SplitBitEnumerableSet"));
            }

            content = new SplitBitEnumerableConfigContent(name, GetAttr_t(contentXle, "Name2"),
                GetAttr_t(contentXle, "Desc"), rParent, def, start, end,
                rangeDict, GetAttr_t(contentXle, "Unit"), configMode, hide, cmdName);        
        }
        /// <summary>
        /// 解析CommandBitContent的XElement。
        /// </summary>
        /// <param name="contentXle">ContentContent对应的XElement。</param>
        /// <param name="content">返回的ConfigContent类。</param>
        /// <returns></returns>
        private void ParseCommandBitContent(XElement contentXle, ref ConfigContentBase content)
        {
            string format = GetAttr_t(contentXle, "Format");
            string opened = GetAttr_t(contentXle, "IsNormallyOpen");
            string defVal = GetAttr_t(contentXle, "DefaultValue");
            string index = GetAttr_t(contentXle, "Index");
            string cmdOpen = GetAttr_t(contentXle, "CommandOpen");
            string cmdClose = GetAttr_t(contentXle, "CommandClose");
            string hideVal = GetAttr_t(contentXle, "Hide");
            string name = GetAttr_t(contentXle, "Name");
            string regName = GetAttr_t(contentXle, "RegName");

            // All four numeric attributes are bytes defaulting to 0. IsNormallyOpen is read as a
            // number, not as true or false text, so the text true leaves it at 0.
            byte iIndex = 0, normallyOpened = 0, defaultVal = 0, hide = 0;
            if (index != null)
            {
                byte.TryParse(index, out iIndex);
            }
            if (opened != null)
            {
                byte.TryParse(opened, out normallyOpened);
            }
            if (defVal != null)
            {
                byte.TryParse(defVal, out defaultVal);
            }
            if (hideVal != null)
            {
                byte.TryParse(hideVal, out hide);
            }

            // The open and close commands are checked separately; each may be blank, but a
            // non-blank one must exist in CommandDict.
            HandleConfigLinkedCommandFailed(name, "CommandBitSet", cmdOpen, contentXle);
            HandleConfigLinkedCommandFailed(name, "CommandBitSet", cmdClose, contentXle);
            // A missing register throws, since HandleConfigLinkedRegFailed never returns.
            RegisterBase reg = RegInfo.GetRegister(regName);
            if (reg == null)
            {
                HandleConfigLinkedRegFailed(name, "CommandBitSet", regName, contentXle);
            }

            // The setting's own command argument is an empty string; its commands live only in the
            // open and close pair.
            content = new CommandBitConfigContent(name,
                GetAttr_t(contentXle, "Name2"),
                GetAttr_t(contentXle, "Desc"), reg, format, defaultVal,
                iIndex, normallyOpened, cmdOpen, cmdClose, hide, "");
        }
        /// <summary>
        /// 解析VectorContent的XElement。
        /// </summary>
        /// <param name="contentXle">ContentContent对应的XElement。</param>
        /// <param name="content">返回的ConfigContent类。</param>
        /// <returns></returns>
        private void ParseVectorContent(XElement contentXle, ref ConfigContentBase content)
        {
            string angleRegName = GetAttr_t(contentXle, "AngleRegName");
            string ratedValue = GetAttr_t(contentXle, "RatedValue");
            string regName = GetAttr_t(contentXle, "RegName");
            string hideVal = GetAttr_t(contentXle, "Hide");
            string unit = GetAttr_t(contentXle, "Unit");
            string angleUnit = GetAttr_t(contentXle, "AngleUnit");
            string format = GetAttr_t(contentXle, "Format");
            string angleFormat = GetAttr_t(contentXle, "AngleFormat");
            string mag = GetAttr_t(contentXle, "Mag");
            string angleMag = GetAttr_t(contentXle, "AngleMag");
            string cmdName = GetAttr_t(contentXle, "Command");
            string name = GetAttr_t(contentXle, "Name");

            byte hide = 0;
            // Magnitude and angle each have their own scale factor, both defaulting to 1.
            double magVal = 1, angleMagVal = 1;
            if (hideVal != null)
            {
                byte.TryParse(hideVal, out hide);
            }
            if (mag != null)
            {
                String2NumNumerical(ref magVal, mag);
            }
            if (angleMag != null)
            {
                String2NumNumerical(ref angleMagVal, angleMag);
            }

            HandleConfigLinkedCommandFailed(name, "VectorSet", cmdName, contentXle);
            // Both registers are looked up before either is checked, and the magnitude register is
            // tested first, so it is the one named when both are missing.
            RegisterBase reg = RegInfo.GetRegister(regName);
            RegisterBase angleReg = RegInfo.GetRegister(angleRegName);
            if (reg == null)
            {
                HandleConfigLinkedRegFailed(name, "VectorSet", regName, contentXle);
            }
            if (angleReg == null)
            {
                HandleConfigLinkedRegFailed(name, "VectorSet", angleRegName, contentXle);
            }

            // RatedValue is passed on as raw text, without conversion.
            content = new VectorContent(name, GetAttr_t(contentXle, "Name2"),
                GetAttr_t(contentXle, "Desc"), format, angleFormat, reg, angleReg,
                ratedValue, new List<ConfigContentBase>(), magVal, angleMagVal,
                unit, angleUnit, hide, cmdName);
        }
        /// <summary>
        /// 解析StringContent的XElement。
        /// </summary>
        /// <param name="contentXle">ContentContent对应的XElement。</param>
        /// <param name="content">返回的ConfigContent类。</param>
        /// <param name="isWithTime">是否为带时间的设定项。</param>
        /// <returns></returns>
        private void ParseStringContent(XElement contentXle, ref ConfigContentBase content, bool isWithTime = false)
        {
            string maxLen = GetAttr_t(contentXle, "MaxLen");
            string defVal = GetAttr_t(contentXle, "DefaultValue");
            string hideVal = GetAttr_t(contentXle, "Hide");
            string regName = GetAttr_t(contentXle, "RegName");
            string cmdName = GetAttr_t(contentXle, "Command");
            string name = GetAttr_t(contentXle, "Name");
            string charPerReg = GetAttr_t(contentXle, "CharactersPerReg");
            string pad = GetAttr_t(contentXle, "PaddingCharacter");
            string illegalCh = GetAttr_t(contentXle, "IllegalCharacters");
            string validCh = GetAttr_t(contentXle, "ValidCharacters");
            string code = GetAttr_t(contentXle, "Code");
            string maxByteLen = GetAttr_t(contentXle, "MaxByteLen");
            // Blank MaxByteLen becomes 0 and blank Encode becomes ASCII before anything else is
            // parsed.
            if(string.IsNullOrEmpty(maxByteLen))
            {
                maxByteLen = "0";
            }

            string encode = GetAttr_t(contentXle, "Encode");
            if (string.IsNullOrEmpty(encode))
            {
                encode = "ASCII";
            }

            int maxLength = 0;
            int maxByteLength = 0;
            int charPerRegVal = 0;
            byte hide = 0;
            char padVal = '\0';
            List<char> illegalValLst = new List<char>();
            List<char> validValLst = new List<char>();

            // 0x开头按16进制转换；单个字符直接使用；大于1个字符尝试按数字转换为字符码。
            if (maxLen != null)
            {
                // Lengths and characters-per-register parse as decimal ints, and bad text yields
                // 0.
                int.TryParse(maxLen, out maxLength);
            }
            if (maxByteLen != null)
            {
                int.TryParse(maxByteLen, out maxByteLength);
            }
            if (charPerReg != null)
            {
                int.TryParse(charPerReg, out charPerRegVal);
            }
            if (pad != null)
            {
                // Examples: 0x20 gives code 32, a space; _ gives the underscore itself; 32 also
                // gives code 32. A single digit 5 therefore means the character 5, while 05 means
                // code 5.
                if (pad.ToLowerInvariant().Contains("0x"))
                {
                    int tempPad = Convert.ToInt32(pad, 16);
                    padVal = (char)tempPad;
                }
                else if (pad.Count() == 1)
                {
                    padVal = pad[0];
                }
                else if (pad.Count() > 1)
                {
                    int tempPad = 0;
                    int.TryParse(pad, out tempPad);
                    padVal = (char)tempPad;
                }
            }
            if (hideVal != null)
            {
                byte.TryParse(hideVal, out hide);
            }
            // Each character of the text becomes one list entry, duplicates included;
            // whitespace-only text adds nothing.
            if (illegalCh != null)
            {
                if (!string.IsNullOrWhiteSpace(illegalCh))
                {
                    illegalValLst.AddRange(illegalCh.ToArray());
                }
            }
            if (validCh != null)
            {
                if (!string.IsNullOrWhiteSpace(validCh))
                {
                    validValLst.AddRange(validCh.ToArray());
                }
            }
            // Code accepts ascii or binary in any case and keeps the given spelling; anything
            // else, including a blank value, becomes ASCII.
            if (code == null || string.IsNullOrWhiteSpace(code)
                || (code.ToLowerInvariant() != "ascii" && code.ToLowerInvariant() != "binary"))
            {
                code = "ASCII";
            }

            // The command is checked before the register, so a bad command is reported first; a
            // missing register then throws.
            HandleConfigLinkedCommandFailed(name, "StringSet", cmdName, contentXle);
            RegisterBase reg = RegInfo.GetRegister(regName);
            if (reg == null)
            {
                HandleConfigLinkedRegFailed(name, "StringSet", regName, contentXle);
            }

            content = new StringContent(name, GetAttr_t(contentXle, "Name2"),
                GetAttr_t(contentXle, "Desc"), reg, maxLength, maxByteLength,
                defVal, charPerRegVal, padVal, illegalValLst, validValLst, code, new List<ConfigContentBase>(), hide, cmdName, encode);
        }

        /// <summary>
        /// 验证string表达式。string必须至少含有>,+,<,-,*,/,%其一。
        /// </summary>
        /// <param name="val">字符串。</param>
        /// <returns></returns>
        private bool VerifyIsExpression(string val)
        {
            // Any listed operator character, or the substrings and or or, marks the text as an
            // expression. So a negative number such as -5 or scientific text such as 1e-3 also
            // takes the expression path in String2NumNumerical. The test is case-sensitive and
            // matches inside words as well.
            if (val.Contains('+') || val.Contains('-') || val.Contains('*') || val.Contains('/')
                || val.Contains('%') || val.Contains("and") || val.Contains("or") || val.Contains('>')
                || val.Contains('<') || val.Contains('='))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 生成GroupContent的类型与元素的对应表。
        /// </summary>
        /// <param name="childLst">childLst的List。</param>
        /// <param name="regDataType">rag的DataType.</param>
        /// <param name="regName">reg名称。</param>
        /// <param name="regTypeStr">reg类型名称。</param>
        /// <param name="mag">放大倍数。</param>
        /// <param name="step">变化步进。</param>
        private void GenerateGroupChildConfigList(List<ConfigContentBase> childLst, VarType regDataType, string regName, string regTypeStr, double mag, double step)
        {
            // Only daily-profile, special-day and harmonic register types generate children. Every
            // other type, the date-time ones included, leaves childLst unchanged, and for
            // date-time registers SetGroupContentFormat rewrites the format instead.
            switch (regDataType)
            {
                case VarType.DAILYPROFILEPARAM:
                    {
                        GenerateDailyProfileParamConfig(childLst, regName);
                        break;
                    }
                case VarType.SPECIALDAYPARAM:
                    {
                        GenerateSpecialDayParamConfig(childLst, regName);
                        break;
                    }
                case VarType.SPECIALDAYPARAM_HIGHESTBYTEFIXED_0:
                    {
                        // This variant passes 0 as the Restore byte default instead of the usual
                        // 255.
                        GenerateSpecialDayParamConfig(childLst, regName, 0);
                        break;
                    }
                case VarType.HARMONICDATA_COMMON:
                    {
                        GenerateHarmonic_Common_Config(childLst, regName, regTypeStr, mag, step);
                        break;
                    }
                case VarType.HARMONICDATA_3I_31:
                    {
                        GenerateHarmonic_3I_31_Config(childLst, regName, mag, step);
                        break;
                    }
                case VarType.HARMONICDATA_3U_31:
                    {
                        GenerateHarmonic_3U_31_Config(childLst, regName, mag, step);
                        break;
                    }
                case VarType.HARMONICDATA_63:
                    {
                        GenerateHarmonic_63_Config(childLst, regName, mag, step);
                        break;
                    }
                case VarType.HARMONICDATA_4U_4I_63:
                    {
                        GenerateHarmonic_4U_4I_63_Config(childLst, regName, mag, step);
                        break;
                    }
                case VarType.HARMONICDATA_4I_4U_63:
                    {
                        GenerateHarmonic_4I_4U_63_Config(childLst, regName, mag, step);
                        break;
                    }
                case VarType.HARMONICDATA_3U_4I_63_UINT16:
                    {
                        GenerateHarmonic_3U_4I_63_Uint16_Config(childLst, regName, mag, step);
                        break;
                    }
                case VarType.HARMONICDATA_4I_4U_63_UINT16:
                    {
                        GenerateHarmonic_4I_4U_63_Uint16_Config(childLst, regName, mag, step);
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }
        /// <summary>
        /// 生成时间参数类（年月，日时，分秒，百万分秒）的设定项。
        /// </summary>
        /// <param name="childLst">子控件列表。</param>
        /// <param name="regName">目标寄存器名称。</param>
        private void GenerateDateTimeParamConfig(List<ConfigContentBase> childLst, string regName)
        {
            // DateTime_T supplies the register names derived from regName. When it does not return
            // exactly four, every reg entry stays null and the four settings are still built, with
            // null registers.
            string[] regs = DateTime_T.GetRegNames(regName);
            RegisterBase[] reg = new RegisterBase[4];
            if (regs.Count() == 4)
            {
                reg[0] = RegInfo.GetRegister(regs[0]);
                reg[1] = RegInfo.GetRegister(regs[1]);
                reg[2] = RegInfo.GetRegister(regs[2]);
                reg[3] = RegInfo.GetRegister(regs[3]);
                // Each missing register throws with the date part's resource label, not an XML
                // path, because no element is passed.
                if (reg[0] == null)
                {
                    HandleConfigLinkedRegFailed(Resources.DateStruct_YearMonth, "DateTime", regs[0]);
                }
                if (reg[1] == null)
                {
                    HandleConfigLinkedRegFailed(Resources.DateStruct_DayHour, "DateTime", regs[1]);
                }
                if (reg[2] == null)
                {
                    HandleConfigLinkedRegFailed(Resources.DateStruct_MinSec, "DateTime", regs[2]);
                }
                if (reg[3] == null)
                {
                    HandleConfigLinkedRegFailed(Resources.DateStruct_millionSec, "DateTime", regs[3]);
                }
            }

            NumericalConfigContent yearMonth = new NumericalConfigContent(Resources.YearMonth, "", "", reg[0], "%d", "", 0, 1, "", 1, 1, null);
            NumericalConfigContent dayHour = new NumericalConfigContent(Resources.DayHour, "", "", reg[1], "%d", "", 0, 256, "", 1, 1, null);
            NumericalConfigContent minSec = new NumericalConfigContent(Resources.MinSec, "", "", reg[2], "%d", "", 0, 0, "", 1, 1, null);
            NumericalConfigContent millionSec = new NumericalConfigContent(Resources.MillionSec, "", "", reg[3], "%d", "", 0, 0, "", 1, 1, null);
            childLst.AddRange(new ConfigContentBase[] { yearMonth, dayHour, minSec, millionSec });
        }
        /// <summary>
        /// 生成时间参数类（年月，日时，分秒）的设定项(无毫秒)。
        /// </summary>
        /// <param name="childLst">子控件列表。</param>
        /// <param name="regName">目标寄存器名称。</param>
        private void GenerateDateTimeNoMsParamConfig(List<ConfigContentBase> childLst, string regName)
        {
            // Three-register form without the millisecond part; the lookup and failure rules match
            // the four-part version.
            string[] regs = DateTimeNoMs.GetRegNames(regName);
            RegisterBase[] reg = new RegisterBase[3];
            if (regs.Count() == 3)
            {
                reg[0] = RegInfo.GetRegister(regs[0]);
                reg[1] = RegInfo.GetRegister(regs[1]);
                reg[2] = RegInfo.GetRegister(regs[2]);
                if (reg[0] == null)
                {
                    HandleConfigLinkedRegFailed(Resources.DateStruct_YearMonth, "DateTime", regs[0]);
                }
                if (reg[1] == null)
                {
                    HandleConfigLinkedRegFailed(Resources.DateStruct_DayHour, "DateTime", regs[1]);
                }
                if (reg[2] == null)
                {
                    HandleConfigLinkedRegFailed(Resources.DateStruct_MinSec, "DateTime", regs[2]);
                }
            }

            NumericalConfigContent yearMonth = new NumericalConfigContent(Resources.YearMonth, "", "", reg[0], "%d", "", 0, 1, "", 1, 1, null);
            NumericalConfigContent dayHour = new NumericalConfigContent(Resources.DayHour, "", "", reg[1], "%d", "", 0, 256, "", 1, 1, null);
            NumericalConfigContent minSec = new NumericalConfigContent(Resources.MinSec, "", "", reg[2], "%d", "", 0, 0, "", 1, 1, null);
            childLst.AddRange(new ConfigContentBase[] { yearMonth, dayHour, minSec });
        }

        /// <summary>
        /// 生成日计费时间参数类的设定项。
        /// </summary>
        /// <param name="childLst">子控件列表。</param>
        /// <param name="regName">目标寄存器名称。</param>
        private void GenerateDailyProfileParamConfig(List<ConfigContentBase> childLst, string regName)
        {
            // The number of periods comes from the Params array of a fresh DailyProfileParam, and
            // the period numbers in names are 1-based.
            DailyProfileParam dailyPara = new DailyProfileParam();
            int count = dailyPara.Params.Length;
            for (int i = 0; i < count; i++)
            {
                // Each period needs two register names, one for the start time and one for the
                // rate; a period whose name list is not two long is skipped entirely.
                string[] regs = DailyProfileParam.GetRegNames(regName, i + 1);
                RegisterBase[] reg = new RegisterBase[2];
                if (regs.Count() == 2)
                {
                    reg[0] = RegInfo.GetRegister(regs[0]);
                    reg[1] = RegInfo.GetRegister(regs[1]);
                    if (reg[0] == null)
                    {
                        HandleConfigLinkedRegFailed(string.Format(Resources.TOUStart, i + 1), "DailyProfileParam", regs[0]);
                    }
                    if (reg[1] == null)
                    {
                        HandleConfigLinkedRegFailed(string.Format(Resources.TOUFee, i + 1), "DailyProfileParam", regs[1]);
                    }

                    List<ConfigContentBase> temp = new List<ConfigContentBase>();
                    long defVal = 0;
                    // The first period defaults to the Valide_Time value 0, with Hour and Minute
                    // limits of 0. Later periods default to the Invalid_Time value and allow Hour
                    // up to 23 and Minute up to 3. Hour sits at byte index 1 and Minute at index
                    // 0, and their register is null because they live inside the start-time
                    // setting.
                    if (i == 0)
                    {
                        temp.Add(new SplitByteConfigContent(Resources.Hour, "", "", null, 0, 0, 0, 256, null, 1, 0, null));
                        temp.Add(new SplitByteConfigContent(Resources.Minute, "", Resources.Mag_Is_15, null, 0, 0, 0, 15, null, 0, 0, null));
                    }
                    else
                    {
                        temp.Add(new SplitByteConfigContent(Resources.Hour, "", "", null, 23, 0, 0, 256, null, 1, 0, null));
                        temp.Add(new SplitByteConfigContent(Resources.Minute, "", Resources.Mag_Is_15, null, 3, 0, 0, 15, null, 0, 0, null));
                        defVal = 65535;
                    }

                    // The start-time setting is a two-choice selector between Invalid_Time and
                    // Valide_Time, with the Hour and Minute split bytes as its children.
                    Dictionary<string, long> dicts = new Dictionary<string, long>();
                    dicts.Add(Resources.Invalid_Time, 65535);
                    dicts.Add(Resources.Valide_Time, 0);
                    EnumerableConfigContent startTimeContent = new EnumerableConfigContent(string.Format(Resources.TimeZoneStartTime, i + 1),
                        "", "", reg[0], "SELECT", defVal, 0, "", dicts, temp, "COMBOBOX");

                    NumericalConfigContent stepContent = new NumericalConfigContent(string.Format(Resources.TimeZoneBillRate, i + 1),
                        "", "", reg[1], "%d", 7, 0, 0, "", 1, 1, null);

                    // Each period adds two settings in a fixed order, start time then rate, so a
                    // complete profile yields twice the period count.
                    childLst.AddRange(new ConfigContentBase[] { startTimeContent, stepContent });
                }
            }
        }
        /// <summary>
        /// 生成特殊日计费时间参数类的设定项。
        /// </summary>
        /// <param name="childLst">子控件列表。</param>
        /// <param name="regName">目标寄存器名称。</param>
        /// <param name="reserveByteDefaultVal">默认值。</param>
        private void GenerateSpecialDayParamConfig(List<ConfigContentBase> childLst, string regName, int reserveByteDefaultVal = 255)
        {
            // The number of special days comes from a fresh SpecialDayParam's Params array; names
            // use 1-based numbers.
            SpecialDayParam specDayParam = new SpecialDayParam();
            int count = specDayParam.Params.Length;
            for (int i = 0; i < count; i++)
            {
                string[] regs = SpecialDayParam.GetRegNames(regName, i + 1);
                RegisterBase[] reg = new RegisterBase[2];
                // Days whose name list is not exactly two long are skipped, like daily-profile
                // periods.
                if (regs.Count() == 2)
                {
                    reg[0] = RegInfo.GetRegister(regs[0]);
                    reg[1] = RegInfo.GetRegister(regs[1]);
                    if (reg[0] == null)
                    {
                        HandleConfigLinkedRegFailed(string.Format(Resources.TOU_SP_DATE, i + 1), "SpecialDayParam", regs[0]);
                    }
                    if (reg[1] == null)
                    {
                        HandleConfigLinkedRegFailed(string.Format(Resources.TOU_SP_INDEX, i + 1), "SpecialDayParam", regs[1]);
                    }

                    // Restore, Year, Month and Day occupy byte indexes 3, 2, 1 and 0. Restore is
                    // hidden and defaults to reserveByteDefaultVal, Year ranges 0–99, and Month
                    // and Day have a minimum and default of 1.
                    List<ConfigContentBase> temp = new List<ConfigContentBase>();
                    temp.Add(new SplitByteConfigContent(Resources.Restore, "", "", null, 255, 0, reserveByteDefaultVal, 16777216, null, 3, 1, null));
                    temp.Add(new SplitByteConfigContent(Resources.Year, "", "", null, 99, 0, 0, 1 << 16, null, 2, 0, null));
                    temp.Add(new SplitByteConfigContent(Resources.Month, "", "", null, 12, 1, 1, 256, null, 1, 0, null));
                    temp.Add(new SplitByteConfigContent(Resources.Day, "", "", null, 31, 1, 1, 1, null, 0, 0, null));

                    // Invalid_Time and the setting's default both use 0xFFFFFFFF, so a new special
                    // day starts on the Invalid_Time entry.
                    Dictionary<string, long> dicts = new Dictionary<string, long>();
                    dicts.Add(Resources.Invalid_Time, 0xFFFFFFFF);
                    dicts.Add(Resources.Valide_Time, 0);
                    EnumerableConfigContent contents = new EnumerableConfigContent(string.Format(Resources.SpecialDay, i + 1),
                        "", "", reg[0], "SELECT", 0xFFFFFFFF, 0, "", dicts, temp, "COMBOBOX");

                    NumericalConfigContent stepContent = new NumericalConfigContent(string.Format(Resources.SpecialDayIndex, i + 1),
                        "", "", reg[1], "%d", 19, 0, 0, "", 1, 1, null);

                    childLst.AddRange(new ConfigContentBase[] { contents, stepContent });
                }
            }
        }
        /// <summary>
        /// 生成谐波数据类[63]的设定项。
        /// </summary>
        /// <param name="childLst">子控件列表。</param>
        /// <param name="regName">目标寄存器名称。</param>
        /// <param name="mag">放大倍数。</param>
        /// <param name="step">变化步进。</param>
        private void GenerateHarmonic_63_Config(List<ConfigContentBase> childLst, string regName, double mag, double step)
        {
            // One setting per harmonic order. Orders start at 2, so loop index i gives order i + 2
            // in both the register lookup and the label.
            HarmonicData_63 harmonic = new HarmonicData_63();
            int count = harmonic.HarmonicData.Length;

            // Non-positive mag and step fall back to 1 and 0.001. A step of 0.001 then gives the
            // display format %.3f through GetConfigFormatByStep.
            if (mag <= 0) mag = 1;
            if (step <= 0) step = 0.001;
            string stepStr = GetConfigFormatByStep(step);

            for (int i = 0; i < count; i++)
            {
                string[] regs = HarmonicData_63.GetRegNames(regName, i + 2);
                RegisterBase[] reg = new RegisterBase[1];
                // Orders whose name list is not exactly one long are skipped without error.
                if (regs.Count() == 1)
                {
                    reg[0] = RegInfo.GetRegister(regs[0]);
                    if (reg[0] == null)
                    {
                        HandleConfigLinkedRegFailed(string.Format(Resources.HarmNo, i + 2), "Harmonic_63", regs[0]);
                    }

                    NumericalConfigContent harmConfig = new NumericalConfigContent(string.Format(Resources.HarmNo, i + 2),
                        "", "", reg[0], stepStr, 0, 0, 0, "%", mag, step, null);
                    childLst.Add(harmConfig);
                }
            }
        }
        /// <summary>
        /// 生成谐波数据类[通用类型]的设定项。
        /// </summary>
        /// <param name="childLst">子控件列表。</param>
        /// <param name="regName">目标寄存器名称。</param>
        /// <param name="mag">放大倍数。</param>
        /// <param name="step">变化步进。</param>
        private void GenerateHarmonic_Common_Config(List<ConfigContentBase> childLst, string regName, string dataType, double mag, double step)
        {
            // HarmonicData_Common is built from the register's type string, which shapes how many
            // orders exist and how many register/label pairs each order returns.
            HarmonicData_Common harmonic = new HarmonicData_Common(dataType);
            int count = harmonic.HarmonicData.GetLength(0);
            
            if(mag <= 0) mag = 1;
            if(step <= 0) step = 0.001;
            string stepStr = GetConfigFormatByStep(step);

            for (int i = 0; i < count; i++)
            {
                // Each entry of regs is a pair: register name, then a label. With one pair the
                // label is a format template filled with the order, so a label X{0} becomes X2 for
                // order 2. With several pairs the order is appended instead, so Ua becomes Ua2,
                // and each pair's unit comes from GetUnit at that pair's position.
                string[][] regs = harmonic.GetRegNames(regName, i + 2);
                if (regs.GetLength(0) == 1)
                {
                    RegisterBase reg = RegInfo.GetRegister(regs[0][0]);
                    if (reg == null)
                    {
                        // The error label joins the order number in front of the raw template,
                        // while the setting's name uses the formatted template.
                        HandleConfigLinkedRegFailed((i + 2).ToString() + regs[0][1], dataType, regs[0][0]);
                    }

                    NumericalConfigContent harmConfig = new NumericalConfigContent(string.Format(regs[0][1], i + 2),
                        "", "", reg, stepStr, 0, 0, 0, "%", mag, step, null);
                    childLst.Add(harmConfig);
                }
                else if (regs.GetLength(0) > 1)
                {
                    // Settings for one order are added in the order the pairs are listed, before
                    // moving to the next order.
                    for (int j = 0; j < regs.Length; j++)
                    {
                        var items = regs[j];
                        RegisterBase reg = RegInfo.GetRegister(items[0]);
                        if (reg == null)
                        {
                            HandleConfigLinkedRegFailed(items[1] + (i + 2).ToString(), dataType, items[0]);
                        }

                        NumericalConfigContent harmConfig = new NumericalConfigContent(items[1] + (i + 2).ToString(),
                            "", "", reg, stepStr, 0, 0, 0, harmonic.GetUnit(j), mag, step, null);
                        childLst.Add(harmConfig);
                    }
                }
            }
        }
        /// <summary>
        /// 生成谐波数据类[3相位元件 3I]的设定项。
        /// </summary>
        /// <param name="childLst">子控件列表。</param>
        /// <param name="regName">目标寄存器名称。</param>
        /// <param name="mag">放大倍数。</param>
        /// <param name="step">变化步进。</param>
        private void GenerateHarmonic_3I_31_Config(List<ConfigContentBase> childLst, string regName, double mag, double step)
        {
            HarmonicData_3I_31 harmonic = new HarmonicData_3I_31();
            int count = harmonic.HarmonicData.GetLength(0);

            if (mag <= 0) mag = 1;
            if (step <= 0) step = 0.001;
            string stepStr = GetConfigFormatByStep(step);

            // Three current settings per order, added A, B, C; an order whose name list is not
            // three long is skipped.
            for(int i = 0; i != count; i++)
            {
                string[] regs = HarmonicData_3I_31.GetRegNames(regName, i + 2);
                RegisterBase[] reg = new RegisterBase[3];
                if (regs.Count() == 3)
                {
                    reg[0] = RegInfo.GetRegister(regs[0]);
                    reg[1] = RegInfo.GetRegister(regs[1]);
                    reg[2] = RegInfo.GetRegister(regs[2]);
                    // The first missing register throws with its phase label and order, ending the
                    // whole parse.
                    if (reg[0] == null)
                    {
                        HandleConfigLinkedRegFailed(Resources.IAH + (i + 2).ToString(), "Harmonic_3I_31", regs[0]);
                    }
                    if (reg[1] == null)
                    {
                        HandleConfigLinkedRegFailed(Resources.IBH + (i + 2).ToString(), "Harmonic_3I_31", regs[1]);
                    }
                    if (reg[2] == null)
                    {
                        HandleConfigLinkedRegFailed(Resources.ICH + (i + 2).ToString(), "Harmonic_3I_31", regs[2]);
                    }

                    NumericalConfigContent IA = new NumericalConfigContent(Resources.IAH + (i + 2).ToString(),
                        "", "", reg[0], stepStr, 0, 0, 0, "%", mag, step, null);
                    NumericalConfigContent IB = new NumericalConfigContent(Resources.IBH + (i + 2).ToString(),
                        "", "", reg[1], stepStr, 0, 0, 0, "%", mag, step, null);
                    NumericalConfigContent IC = new NumericalConfigContent(Resources.ICH + (i + 2).ToString(),
                        "", "", reg[2], stepStr, 0, 0, 0, "%", mag, step, null);
                    childLst.AddRange(new ConfigContentBase[] { IA, IB, IC });
                }
            }
        }
        /// <summary>
        /// 生成谐波数据类[3相位元件 3U]的设定项。
        /// </summary>
        /// <param name="childLst">子控件列表。</param>
        /// <param name="regName">目标寄存器名称。</param>
        /// <param name="mag">放大倍数。</param>
        /// <param name="step">变化步进。</param>
        private void GenerateHarmonic_3U_31_Config(List<ConfigContentBase> childLst, string regName, double mag, double step)
        {
            HarmonicData_3U_31 harmonic = new HarmonicData_3U_31();
            int count = harmonic.HarmonicData.GetLength(0);

            if (mag <= 0) mag = 1;
            if (step <= 0) step = 0.001;
            string stepStr = GetConfigFormatByStep(step);

            // Three voltage settings per order, added in the same A, B, C sequence as the current
            // variant.
            for (int i = 0; i != count; i++)
            {
                string[] regs = HarmonicData_3U_31.GetRegNames(regName, i + 2);
                RegisterBase[] reg = new RegisterBase[3];
                if (regs.Count() == 3)
                {
                    reg[0] = RegInfo.GetRegister(regs[0]);
                    reg[1] = RegInfo.GetRegister(regs[1]);
                    reg[2] = RegInfo.GetRegister(regs[2]);
                    if (reg[0] == null)
                    {
                        HandleConfigLinkedRegFailed(Resources.VAABH + (i + 2).ToString(), "Harmonic_3U_31", regs[0]);
                    }
                    if (reg[1] == null)
                    {
                        HandleConfigLinkedRegFailed(Resources.VBBCH + (i + 2).ToString(), "Harmonic_3U_31", regs[1]);
                    }
                    if (reg[2] == null)
                    {
                        HandleConfigLinkedRegFailed(Resources.VCCAH + (i + 2).ToString(), "Harmonic_3U_31", regs[2]);
                    }

                    NumericalConfigContent VAAB = new NumericalConfigContent(Resources.VAABH + (i + 2).ToString(),
                        "", "", reg[0], stepStr, 0, 0, 0, "%", mag, step, null);
                    NumericalConfigContent VBBC = new NumericalConfigContent(Resources.VBBCH + (i + 2).ToString(),
                        "", "", reg[1], stepStr, 0, 0, 0, "%", mag, step, null);
                    NumericalConfigContent VCCA = new NumericalConfigContent(Resources.VCCAH + (i + 2).ToString(),
                        "", "", reg[2], stepStr, 0, 0, 0, "%", mag, step, null);
                    childLst.AddRange(new ConfigContentBase[] { VAAB, VBBC, VCCA });
                }
            }
        }
        /// <summary>
        /// 生成谐波数据类[63 4U+4I]的设定项。
        /// </summary>
        /// <param name="childLst">子控件列表。</param>
        /// <param name="regName">目标寄存器名称。</param>
        /// <param name="mag">放大倍数。</param>
        /// <param name="step">变化步进。</param>
        private void GenerateHarmonic_4U_4I_63_Config(List<ConfigContentBase> childLst, string regName, double mag, double step)
        {
            HarmonicData_4U_4I_63 harmonic = new HarmonicData_4U_4I_63();
            int count = harmonic.HarmonicData.GetLength(0);

            if (mag <= 0) mag = 1;
            if (step <= 0) step = 0.001;
            string stepStr = GetConfigFormatByStep(step);

            // Eight settings per order: four voltages then four currents, matching the position of
            // each name that GetRegNames returns.
            for (int i = 0; i != count; i++)
            {
                string[] regs = HarmonicData_4U_4I_63.GetRegNames(regName, i + 2);
                RegisterBase[] reg = new RegisterBase[8];
                if (regs.Count() == 8)
                {
                    reg[0] = RegInfo.GetRegister(regs[0]);
                    reg[1] = RegInfo.GetRegister(regs[1]);
                    reg[2] = RegInfo.GetRegister(regs[2]);
                    reg[3] = RegInfo.GetRegister(regs[3]);
                    reg[4] = RegInfo.GetRegister(regs[4]);
                    reg[5] = RegInfo.GetRegister(regs[5]);
                    reg[6] = RegInfo.GetRegister(regs[6]);
                    reg[7] = RegInfo.GetRegister(regs[7]);

                    // Each missing register throws with the matching phase label and order, so
                    // register names and labels must stay aligned by position.
                    if (reg[0] == null)
                    {
                        HandleConfigLinkedRegFailed(Resources.VAABH + (i + 2).ToString(), "Harmonic_4U_4I_63", regs[0]);
                    }
                    if (reg[1] == null)
                    {
                        HandleConfigLinkedRegFailed(Resources.VBBCH + (i + 2).ToString(), "Harmonic_4U_4I_63", regs[1]);
                    }
                    if (reg[2] == null)
                    {
                        HandleConfigLinkedRegFailed(Resources.VCCAH + (i + 2).ToString(), "Harmonic_4U_4I_63", regs[2]);
                    }
                    if (reg[3] == null)
                    {
                        HandleConfigLinkedRegFailed(Resources.V0H + (i + 2).ToString(), "Harmonic_4U_4I_63", regs[3]);
                    }
                    if (reg[4] == null)
                    {
                        HandleConfigLinkedRegFailed(Resources.IAH + (i + 2).ToString(), "Harmonic_4U_4I_63", regs[4]);
                    }
                    if (reg[5] == null)
                    {
                        HandleConfigLinkedRegFailed(Resources.IBH + (i + 2).ToString(), "Harmonic_4U_4I_63", regs[5]);
                    }
                    if (reg[6] == null)
                    {
                        HandleConfigLinkedRegFailed(Resources.ICH + (i + 2).ToString(), "Harmonic_4U_4I_63", regs[6]);
                    }
                    if (reg[7] == null)
                    {
                        HandleConfigLinkedRegFailed(Resources.I0H + (i + 2).ToString(), "Harmonic_4U_4I_63", regs[7]);
                    }

                    NumericalConfigContent VAAB = new NumericalConfigContent(Resources.VAABH + (i + 2).ToString(),
                        "", "", reg[0], stepStr, 0, 0, 0, "%", mag, step, null);
                    NumericalConfigContent VBBC = new NumericalConfigContent(Resources.VBBCH + (i + 2).ToString(),
                        "", "", reg[1], stepStr, 0, 0, 0, "%", mag, step, null);
                    NumericalConfigContent VCCA = new NumericalConfigContent(Resources.VCCAH + (i + 2).ToString(),
                        "", "", reg[2], stepStr, 0, 0, 0, "%", mag, step, null);
                    NumericalConfigContent V0 = new NumericalConfigContent(Resources.V0H + (i + 2).ToString(),
                        "", "", reg[3], stepStr, 0, 0, 0, "%", mag, step, null);
                    NumericalConfigContent IA = new NumericalConfigContent(Resources.IAH + (i + 2).ToString(),
                        "", "", reg[4], stepStr, 0, 0, 0, "%", mag, step, null);
                    NumericalConfigContent IB = new NumericalConfigContent(Resources.IBH + (i + 2).ToString(),
                        "", "", reg[5], stepStr, 0, 0, 0, "%", mag, step, null);
                    NumericalConfigContent IC = new NumericalConfigContent(Resources.ICH + (i + 2).ToString(),
                        "", "", reg[6], stepStr, 0, 0, 0, "%", mag, step, null);
                    NumericalConfigContent I0 = new NumericalConfigContent(Resources.I0H + (i + 2).ToString(),
                        "", "", reg[7], stepStr, 0, 0, 0, "%", mag, step, null);
                    childLst.AddRange(new ConfigContentBase[] { VAAB, VBBC, VCCA, V0, IA, IB, IC, I0 });
                }
            }
        }
        /// <summary>
        /// 生成谐波数据类[63 4I+4U]的设定项。
        /// </summary>
        /// <param name="childLst">子控件列表。</param>
        /// <param name="regName">目标寄存器名称。</param>
        /// <param name="mag">放大倍数。</param>
        /// <param name="step">变化步进。</param>
        private void GenerateHarmonic_4I_4U_63_Config(List<ConfigContentBase> childLst, string regName, double mag, double step)
        {
            HarmonicData_4I_4U_63 harmonic = new HarmonicData_4I_4U_63();
            int count = harmonic.HarmonicData.GetLength(0);

            if (mag <= 0) mag = 1;
            if (step <= 0) step = 0.001;
            string stepStr = GetConfigFormatByStep(step);

            // Same eight-per-order layout, but currents come first: positions 0–3 are currents and
            // 4–7 are voltages.
            for (int i = 0; i != count; i++)
            {
                string[] regs = HarmonicData_4I_4U_63.GetRegNames(regName, i + 2);
                RegisterBase[] reg = new RegisterBase[8];
                if (regs.Count() == 8)
                {
                    reg[0] = RegInfo.GetRegister(regs[0]);
                    reg[1] = RegInfo.GetRegister(regs[1]);
                    reg[2] = RegInfo.GetRegister(regs[2]);
                    reg[3] = RegInfo.GetRegister(regs[3]);
                    reg[4] = RegInfo.GetRegister(regs[4]);
                    reg[5] = RegInfo.GetRegister(regs[5]);
                    reg[6] = RegInfo.GetRegister(regs[6]);
                    reg[7] = RegInfo.GetRegister(regs[7]);

                    if (reg[0] == null)
                    {
                        HandleConfigLinkedRegFailed(Resources.IAH + (i + 2).ToString(), "Harmonic_4I_4U_63", regs[0]);
                    }
                    if (reg[1] == null)
                    {
                        HandleConfigLinkedRegFailed(Resources.IBH + (i + 2).ToString(), "Harmonic_4I_4U_63", regs[1]);
                    }
                    if (reg[2] == null)
                    {
                        HandleConfigLinkedRegFailed(Resources.ICH + (i + 2).ToString(), "Harmonic_4I_4U_63", regs[2]);
                    }
                    if (reg[3] == null)
                    {
                        HandleConfigLinkedRegFailed(Resources.I0H + (i + 2).ToString(), "Harmonic_4I_4U_63", regs[3]);
                    }
                    if (reg[4] == null)
                    {
                        HandleConfigLinkedRegFailed(Resources.VAABH + (i + 2).ToString(), "Harmonic_4I_4U_63", regs[4]);
                    }
                    if (reg[5] == null)
                    {
                        HandleConfigLinkedRegFailed(Resources.VBBCH + (i + 2).ToString(), "Harmonic_4I_4U_63", regs[5]);
                    }
                    if (reg[6] == null)
                    {
                        HandleConfigLinkedRegFailed(Resources.VCCAH + (i + 2).ToString(), "Harmonic_4I_4U_63", regs[6]);
                    }
                    if (reg[7] == null)
                    {
                        HandleConfigLinkedRegFailed(Resources.V0H + (i + 2).ToString(), "Harmonic_4I_4U_63", regs[7]);
                    }

                    NumericalConfigContent IA = new NumericalConfigContent(Resources.IAH + (i + 2).ToString(),
                        "", "", reg[0], stepStr, 0, 0, 0, "%", mag, step, null);
                    NumericalConfigContent IB = new NumericalConfigContent(Resources.IBH + (i + 2).ToString(),
                        "", "", reg[1], stepStr, 0, 0, 0, "%", mag, step, null);
                    NumericalConfigContent IC = new NumericalConfigContent(Resources.ICH + (i + 2).ToString(),
                        "", "", reg[2], stepStr, 0, 0, 0, "%", mag, step, null);
                    NumericalConfigContent I0 = new NumericalConfigContent(Resources.I0H + (i + 2).ToString(),
                        "", "", reg[3], stepStr, 0, 0, 0, "%", mag, step, null);
                    NumericalConfigContent VAAB = new NumericalConfigContent(Resources.VAABH + (i + 2).ToString(),
                        "", "", reg[4], stepStr, 0, 0, 0, "%", mag, step, null);
                    NumericalConfigContent VBBC = new NumericalConfigContent(Resources.VBBCH + (i + 2).ToString(),
                        "", "", reg[5], stepStr, 0, 0, 0, "%", mag, step, null);
                    NumericalConfigContent VCCA = new NumericalConfigContent(Resources.VCCAH + (i + 2).ToString(),
                        "", "", reg[6], stepStr, 0, 0, 0, "%", mag, step, null);
                    NumericalConfigContent V0 = new NumericalConfigContent(Resources.V0H + (i + 2).ToString(),
                        "", "", reg[7], stepStr, 0, 0, 0, "%", mag, step, null);
                    childLst.AddRange(new ConfigContentBase[] { IA, IB, IC, I0, VAAB, VBBC, VCCA, V0 });
                }
            }
        }
        /// <summary>
        /// 生成谐波数据类[63 4I+4U]的设定项。
        /// </summary>
        /// <param name="childLst">子控件列表。</param>
        /// <param name="regName">目标寄存器名称。</param>
        /// <param name="mag">放大倍数。</param>
        /// <param name="step">变化步进。</param>
        private void GenerateHarmonic_4I_4U_63_Uint16_Config(List<ConfigContentBase> childLst, string regName, double mag, double step)
        {
            HarmonicData_4I_4U_63_Uint16 harmonic = new HarmonicData_4I_4U_63_Uint16();
            int count = harmonic.HarmonicData.GetLength(0);

            if (mag <= 0) mag = 1;
            if (step <= 0) step = 0.001;
            string stepStr = GetConfigFormatByStep(step);

            // Same currents-first eight-per-order layout as the preceding generator, using the
            // Uint16 register name scheme.
            for (int i = 0; i != count; i++)
            {
                string[] regs = HarmonicData_4I_4U_63_Uint16.GetRegNames(regName, i + 2);
                RegisterBase[] reg = new RegisterBase[8];
                if (regs.Count() == 8)
                {
                    reg[0] = RegInfo.GetRegister(regs[0]);
                    reg[1] = RegInfo.GetRegister(regs[1]);
                    reg[2] = RegInfo.GetRegister(regs[2]);
                    reg[3] = RegInfo.GetRegister(regs[3]);
                    reg[4] = RegInfo.GetRegister(regs[4]);
                    reg[5] = RegInfo.GetRegister(regs[5]);
                    reg[6] = RegInfo.GetRegister(regs[6]);
                    reg[7] = RegInfo.GetRegister(regs[7]);

                    if (reg[0] == null)
                    {
                        HandleConfigLinkedRegFailed(Resources.IAH + (i + 2).ToString(), "Harmonic_4I_4U_63_Uint16", regs[0]);
                    }
                    if (reg[1] == null)
                    {
                        HandleConfigLinkedRegFailed(Resources.IBH + (i + 2).ToString(), "Harmonic_4I_4U_63_Uint16", regs[1]);
                    }
                    if (reg[2] == null)
                    {
                        HandleConfigLinkedRegFailed(Resources.ICH + (i + 2).ToString(), "Harmonic_4I_4U_63_Uint16", regs[2]);
                    }
                    if (reg[3] == null)
                    {
                        HandleConfigLinkedRegFailed(Resources.I0H + (i + 2).ToString(), "Harmonic_4I_4U_63_Uint16", regs[3]);
                    }
                    if (reg[4] == null)
                    {
                        HandleConfigLinkedRegFailed(Resources.VAABH + (i + 2).ToString(), "Harmonic_4I_4U_63_Uint16", regs[4]);
                    }
                    if (reg[5] == null)
                    {
                        HandleConfigLinkedRegFailed(Resources.VBBCH + (i + 2).ToString(), "Harmonic_4I_4U_63_Uint16", regs[5]);
                    }
                    if (reg[6] == null)
                    {
                        HandleConfigLinkedRegFailed(Resources.VCCAH + (i + 2).ToString(), "Harmonic_4I_4U_63_Uint16", regs[6]);
                    }
                    if (reg[7] == null)
                    {
                        HandleConfigLinkedRegFailed(Resources.V0H + (i + 2).ToString(), "Harmonic_4I_4U_63_Uint16", regs[7]);
                    }

                    NumericalConfigContent IA = new NumericalConfigContent(Resources.IAH + (i + 2).ToString(),
                        "", "", reg[0], stepStr, 0, 0, 0, "%", mag, step, null);
                    NumericalConfigContent IB = new NumericalConfigContent(Resources.IBH + (i + 2).ToString(),
                        "", "", reg[1], stepStr, 0, 0, 0, "%", mag, step, null);
                    NumericalConfigContent IC = new NumericalConfigContent(Resources.ICH + (i + 2).ToString(),
                        "", "", reg[2], stepStr, 0, 0, 0, "%", mag, step, null);
                    NumericalConfigContent I0 = new NumericalConfigContent(Resources.I0H + (i + 2).ToString(),
                        "", "", reg[3], stepStr, 0, 0, 0, "%", mag, step, null);
                    NumericalConfigContent VAAB = new NumericalConfigContent(Resources.VAABH + (i + 2).ToString(),
                        "", "", reg[4], stepStr, 0, 0, 0, "%", mag, step, null);
                    NumericalConfigContent VBBC = new NumericalConfigContent(Resources.VBBCH + (i + 2).ToString(),
                        "", "", reg[5], stepStr, 0, 0, 0, "%", mag, step, null);
                    NumericalConfigContent VCCA = new NumericalConfigContent(Resources.VCCAH + (i + 2).ToString(),
                        "", "", reg[6], stepStr, 0, 0, 0, "%", mag, step, null);
                    NumericalConfigContent V0 = new NumericalConfigContent(Resources.V0H + (i + 2).ToString(),
                        "", "", reg[7], stepStr, 0, 0, 0, "%", mag, step, null);
                    childLst.AddRange(new ConfigContentBase[] { IA, IB, IC, I0, VAAB, VBBC, VCCA, V0 });
                }
            }
        }
        /// <summary>
        /// 生成谐波数据类[63 3U+4I]的设定项。
        /// </summary>
        /// <param name="childLst">子控件列表。</param>
        /// <param name="regName">目标寄存器名称。</param>
        /// <param name="mag">放大倍数。</param>
        /// <param name="step">变化步进。</param>
        private void GenerateHarmonic_3U_4I_63_Uint16_Config(List<ConfigContentBase> childLst, string regName, double mag, double step)
        {
            HarmonicData_3U_4I_63_Uint16 harmonic = new HarmonicData_3U_4I_63_Uint16();
            int count = harmonic.HarmonicData.GetLength(0);

            if (mag <= 0) mag = 1;
            if (step <= 0) step = 0.001;
            string stepStr = GetConfigFormatByStep(step);

            // Seven settings per order: three voltages followed by four currents.
            for (int i = 0; i != count; i++)
            {
                string[] regs = HarmonicData_3U_4I_63_Uint16.GetRegNames(regName, i + 2);
                RegisterBase[] reg = new RegisterBase[7];
                if (regs.Count() == 7)
                {
                    reg[0] = RegInfo.GetRegister(regs[0]);
                    reg[1] = RegInfo.GetRegister(regs[1]);
                    reg[2] = RegInfo.GetRegister(regs[2]);
                    reg[3] = RegInfo.GetRegister(regs[3]);
                    reg[4] = RegInfo.GetRegister(regs[4]);
                    reg[5] = RegInfo.GetRegister(regs[5]);
                    reg[6] = RegInfo.GetRegister(regs[6]);

                    if (reg[0] == null)
                    {
                        HandleConfigLinkedRegFailed(Resources.VAABH + (i + 2).ToString(), "Harmonic_3U_4I_63_Uint16", regs[0]);
                    }
                    if (reg[1] == null)
                    {
                        HandleConfigLinkedRegFailed(Resources.VBBCH + (i + 2).ToString(), "Harmonic_3U_4I_63_Uint16", regs[1]);
                    }
                    if (reg[2] == null)
                    {
                        HandleConfigLinkedRegFailed(Resources.VCCAH + (i + 2).ToString(), "Harmonic_3U_4I_63_Uint16", regs[2]);
                    }
                    if (reg[3] == null)
                    {
                        HandleConfigLinkedRegFailed(Resources.IAH + (i + 2).ToString(), "Harmonic_3U_4I_63_Uint16", regs[3]);
                    }
                    if (reg[4] == null)
                    {
                        HandleConfigLinkedRegFailed(Resources.IBH + (i + 2).ToString(), "Harmonic_3U_4I_63_Uint16", regs[4]);
                    }
                    if (reg[5] == null)
                    {
                        HandleConfigLinkedRegFailed(Resources.ICH + (i + 2).ToString(), "Harmonic_3U_4I_63_Uint16", regs[5]);
                    }
                    if (reg[6] == null)
                    {
                        HandleConfigLinkedRegFailed(Resources.I0H + (i + 2).ToString(), "Harmonic_3U_4I_63_Uint16", regs[6]);
                    }

                    NumericalConfigContent VAAB = new NumericalConfigContent(Resources.VAABH + (i + 2).ToString(),
                        "", "", reg[0], stepStr, 0, 0, 0, "%", mag, step, null);
                    NumericalConfigContent VBBC = new NumericalConfigContent(Resources.VBBCH + (i + 2).ToString(),
                        "", "", reg[1], stepStr, 0, 0, 0, "%", mag, step, null);
                    NumericalConfigContent VCCA = new NumericalConfigContent(Resources.VCCAH + (i + 2).ToString(),
                        "", "", reg[2], stepStr, 0, 0, 0, "%", mag, step, null);
                    NumericalConfigContent IA = new NumericalConfigContent(Resources.IAH + (i + 2).ToString(),
                        "", "", reg[3], stepStr, 0, 0, 0, "%", mag, step, null);
                    NumericalConfigContent IB = new NumericalConfigContent(Resources.IBH + (i + 2).ToString(),
                        "", "", reg[4], stepStr, 0, 0, 0, "%", mag, step, null);
                    NumericalConfigContent IC = new NumericalConfigContent(Resources.ICH + (i + 2).ToString(),
                        "", "", reg[5], stepStr, 0, 0, 0, "%", mag, step, null);
                    NumericalConfigContent I0 = new NumericalConfigContent(Resources.I0H + (i + 2).ToString(),
                        "", "", reg[6], stepStr, 0, 0, 0, "%", mag, step, null);
                    childLst.AddRange(new ConfigContentBase[] { VAAB, VBBC, VCCA, IA, IB, IC, I0 });
                }
            }
        }

        /// <summary>
        /// 设置GroupSet的子类型。
        /// </summary>
        /// <param name="regDataType">目标寄存器VarType。</param>
        /// <param name="format">该GroupSet对应format格式。</param>
        private void SetGroupContentFormat(VarType regDataType, ref string format)
        {
            // Only the three date-time register types rewrite format; for every other type the
            // caller's class text stays as it was.
            switch (regDataType)
            {
                case VarType.DATETIME:
                    {
                        format = "DATETIME";
                        break;
                    }
                case VarType.DATETIMENOMS:
                    {
                        format = "DATETIMENOMS";
                        break;
                    }
                case VarType.DATETIMENOMIN:
                    {
                        format = "DATETIMENOMIN";
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }
        /// <summary>
        /// 获得目标可以表示的最大/最小值，由mag放大。
        /// </summary>
        /// <param name="type">寄存器类型。</param>
        /// <param name="mag">放大倍数。</param>
        /// <param name="isMaximum">是否为最大值。</param>
        /// <returns></returns>
        private double GetRegDataTypeDefaultMaxMinValue(VarType type, double mag, bool isMaximum = false)
        {
            // Types not listed give 0 for both limits, so a NumericalSet on such a register with
            // no Max or Min gets the range 0 to 0.
            double result = 0;
            switch (type)
            {
                case VarType.INT16:
                    {
                        result = isMaximum ? short.MaxValue : short.MinValue;
                        break;
                    }
                case VarType.UINT16:
                    {
                        result = isMaximum ? ushort.MaxValue : ushort.MinValue;
                        break;
                    }
                case VarType.INT32:
                    {
                        result = isMaximum ? int.MaxValue : int.MinValue;
                        break;
                    }
                case VarType.UINT32:
                    {
                        result = isMaximum ? uint.MaxValue : uint.MinValue;
                        break;
                    }
                case VarType.FP32:
                    {
                        result = isMaximum ? float.MaxValue : float.MinValue;
                        break;
                    }
                case VarType.FP64:
                    {
                        result = isMaximum ? double.MaxValue : double.MinValue;
                        break;
                    }
            }

            // Both limits are scaled by mag: the UINT32 maximum with mag 10 gives 42949672950.
            result = result * mag;
            return result;
        }

        /// <summary>
        /// 字符串转换为Numeric数值，仅限于Xml文档中读取时使用。
        /// </summary>
        /// <param name="result">返回值。</param>
        /// <param name="val">圆字符串。</param>
        private bool String2NumNumerical(out long result, string val)
        {
            // 支持十六进制。
            if (val.ToLowerInvariant().Contains("0x"))
            {
                // Any text containing 0x, in any case, is hexadecimal: 0xFF gives 255.
                // Convert.ToInt64 throws FormatException on bad digits instead of returning false.
                result = Convert.ToInt64(val, 16);
            }
            else
            {
                // Decimal path; it reports failure through the return value, and result is 0 in
                // that case.
                return long.TryParse(val, out result);
            }
            return true;
        }
        /// <summary>
        /// 字符串转换为Numeric数值，仅限于Xml文档中读取时使用。
        /// </summary>
        /// <param name="result">返回值。</param>
        /// <param name="val">圆字符串。</param>
        private bool String2NumNumerical(ref double result, string val)
        {
            // Tested in order: hex, then expression, then plain double. Hex text gives an integral
            // double. Expression text goes to Expression.Get and always reports success. Plain
            // text uses double.TryParse, which follows the current culture.
            if (val.ToLowerInvariant().Contains("0x"))
            {
                result = Convert.ToInt64(val, 16);
            }
            else if (VerifyIsExpression(val))
            {
                Expression.Get(val, ref result);
            }
            else
            {
                return double.TryParse(val, out result);
            }
            return true;
        }
        /// <summary>
        /// 查询csrcLst中，childContent的reg是否有与attri重复，避免子控件属性轮询重复。
        /// </summary>
        /// <param name="srcLst">配置根结点childContent列表。</param>
        /// <param name="attriName">属性名称。</param>
        /// <returns></returns>
        private bool CheckAttriDuplication(List<ConfigContentBase> srcLst, string attriName)
        {
            bool isConflict = false;
            // Entries without a register never conflict; a conflict means some existing entry has
            // exactly the same RegGroupName.
            IEnumerable<ConfigContentBase> contents = from child in srcLst
                                                      where child.Reg != null && child.Reg.RegGroupName == attriName
                                                      select child;
            if (contents != null && contents.Count() > 0)
            {
                isConflict = true;
            }

            return isConflict;
        }
        /// <summary>
        /// 查询srcLst中与nodeName重复的节点，避免重复。
        /// </summary>
        /// <param name="srcLst">节点列表。</param>
        /// <param name="nodeName">节点名称。</param>
        /// <returns></returns>
        private bool CheckNodeDuplication(List<TNode> srcLst, string nodeName)
        {
            bool isConflict = false;
            // Exact, case-sensitive match on Name; true when any node in the list has it.
            IEnumerable<TNode> nodes = from child in srcLst
                                       where child.Name == nodeName
                                       select child;
            if (nodes != null && nodes.Count() > 0)
            {
                isConflict = true;
            }

            return isConflict;
        }
        /// <summary>
        /// 处理ConfigSet配置映射寄存器失败。
        /// </summary>
        /// <param name="contentName">ConfigSet的Name属性值。</param>
        /// <param name="contentType">ConfigSet类型，如NumericalSet。</param>
        /// <param name="regName">ConfigSet的RegName属性值。</param>
        /// <param name="contentXle">ConfigNode的XElement。</param>
        private void HandleConfigLinkedRegFailed(string contentName, string contentType, string regName, XElement contentXle = null)
        {
            // Builds a readable location by prepending the Name of each ancestor and skipping
            // unnamed ones. A setting Voltage under node Basic under config Meter becomes
            // Meter/Basic/Voltage.
            string displayName = contentName;
            if (contentXle != null)
            {
                XElement cur_Xle = contentXle.Parent;
                while (cur_Xle != null)
                {
                    string nodeName = GetAttr_t(cur_Xle, "Name");
                    if (nodeName != null && nodeName != "")
                    {
                        displayName = nodeName + '/' + displayName;
                    }
                    cur_Xle = cur_Xle.Parent;
                }
            }

            // Always throws, which is why callers can go on using a register after a null check
            // that calls this method.
            throw new Exception(string.Format(Resources.Ex_CannotFindRelativeRegister, displayName, contentType, regName));
        }
        /// <summary>
        /// 处理ConfigSet的默认值不在对应列表中。
        /// </summary>
        /// <param name="contentName">ConfigSet的Name属性值。</param>
        /// <param name="contentType">ConfigSet类型，如NumericalSet。</param>
        /// <param name="valLstName">枚举列表对应配置缺失属性。</param>
        /// <param name="defaultVal">默认值。</param>
        /// <param name="contentXle">ConfigNode的XElement。</param>
        private void HandleConfigDefaultValNotInValLst(string contentName, string contentType, string valLstName, long defaultVal, XElement contentXle = null)
        {
            // Same ancestor path as the register handler; the message also carries the missing
            // default value and the range name.
            string displayName = contentName;
            if (contentXle != null)
            {
                XElement cur_Xle = contentXle.Parent;
                while (cur_Xle != null)
                {
                    string nodeName = GetAttr_t(cur_Xle, "Name");
                    if (nodeName != null && nodeName != "")
                    {
                        displayName = nodeName + '/' + displayName;
                    }
                    cur_Xle = cur_Xle.Parent;
                }
            }

            // Always throws, so a default outside its range never reaches a constructor.
            throw new Exception(string.Format(Resources.Ex_ValueNotExist, displayName, contentType, defaultVal, valLstName));
        }
        /// <summary>
        /// 处理ConfigSet配置映射控制命令失败。
        /// </summary>
        /// <param name="contentName">ConfigSet的Name属性值。</param>
        /// <param name="contentType">ConfigSet类型，如NumericalSet。</param>
        /// <param name="cmdName">ConfigSet的cmdName属性值。</param>
        /// <param name="contentXle">ConfigNode的XElement。</param>
        private void HandleConfigLinkedCommandFailed(string contentName, string contentType, string cmdName, XElement contentXle = null)
        {
            // Blank or absent command names pass silently. A non-blank name must be a key of
            // CommandDict, otherwise this throws with the ancestor path.
            if (!string.IsNullOrWhiteSpace(cmdName) && !CommandDict.ContainsKey(cmdName))
            {
                string displayName = contentName;
                if (contentXle != null)
                {
                    XElement cur_Xle = contentXle.Parent;
                    while (cur_Xle != null)
                    {
                        string nodeName = GetAttr_t(cur_Xle, "Name");
                        if (nodeName != null && nodeName != "")
                        {
                            displayName = nodeName + '/' + displayName;
                        }
                        cur_Xle = cur_Xle.Parent;
                    }
                }
                throw new Exception(string.Format(Resources.Ex_CannotFindRelativeContolCommand, displayName, contentType, cmdName));
            }
        }
        /// <summary>
        /// Derives a printf-style format from the number of decimal places in the step's default
        /// string form: 1 gives %d, 0.05 gives %.2f, 0.001 gives %.3f. Any other split result keeps
        /// %.3f.
        /// </summary>
        private string GetConfigFormatByStep(double step)
        {
            string format = "%.3f";
            string stepStr = step.ToString();
            string[] arr = stepStr.Split('.');
            if (arr.Length == 1) // 整数
            {
                format = "%d";
            }
            else if (arr.Length == 2)
            {
                format = "%." + arr[1].Length + "f";
            }

            return format;
        }
    }
}
