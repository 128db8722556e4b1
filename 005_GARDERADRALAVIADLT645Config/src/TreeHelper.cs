/*
 * Two singleton creators turn XML configuration into DataParam lists and matching TNode tree
 * nodes. RecordCreator ignores most of its input: each child marked Type="SOE" yields 4096
 * read-only record parameters and one read-write index parameter, and CreateTreeNode hangs a
 * four-column SOE node under a shared record-query node. CustomCreator walks Config elements
 * recursively, extending a Uri by each Name attribute and sending each leaf element, by its
 * element name, to a Map method that appends to one shared list. CreateOptions must run before
 * CreateDeviceParams whenever the XML uses RangeDict or BitDict, because those Map methods look up
 * the Options dictionary it fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.SupportPackage.Interface;
using GARDERA.DRALAVIA.DLT645Config.Properties;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.DLT645Config
{
    /// <summary>
    /// 自定义规约树创建器
    /// </summary>
    public class RecordCreator : IDeviceCreator
    {
        #region 公共属性
        /// <summary>
        /// Exposes the GroupTypeName value that both SOE builders stamp on every parameter this
        /// creator produces.
        /// </summary>
        public static string GroupName
        {
            get
            {
                return _groupName;
            }
        }
        #endregion

        private static string _groupName             = "RecordInfo";
        /// <summary>
        /// Created eagerly when the type is initialised; the constructor is private, so GetInstance
        /// returns this same object on every call.
        /// </summary>
        private static readonly RecordCreator _instance = new RecordCreator();

        #region 公共方法
        /// <summary>
        /// 根据配置声明Model文件中的规约参数
        /// </summary>
        /// <param name="groupElement">规约节点</param>
        /// <param name="phaseCount">装置配置的相线个数</param>
        /// <param name="circuitCount">装置配置的回路个数</param>
        public List<DataParam> CreateDeviceParams(XElement groupElement, int phaseCount, int circuitCount)
        {
            List<DataParam> paramList = new List<DataParam>();  
            // The base Uri comes from the same resource string that names the tree node in
            // CreateTreeNode, with one "事件记录" level under it, so every SOE parameter sits below
            // that path.
            var recordQuery = new Uri(DLT645Config.Properties.Resources.Node_RecordQuery);
            var uri = recordQuery.CreateUriBasedSelf("事件记录");
            // Only each child's Type attribute is read; a child without Type gets the empty-string
            // default and matches no case, so it adds nothing. Each "SOE" child adds a full block
            // of 4097 parameters, so one SOE child gives a list of 4097.
            foreach (var element in groupElement.Elements())
            {
                string type = XmlHelper.GetElementAttr(element, "Type", string.Empty);
                switch (type)
                {
                    case "SOE":
                        {
                            // The 4096 record parameters go into the list ahead of the single
                            // index parameter.
                            paramList.AddRange(CreateSoeParams(_groupName, uri));
                            paramList.Add(CreateSoeIndexParams(_groupName, uri));
                            break;
                        }
                }
            }
            return paramList;
        }

        /// <summary>       
        /// 根据配置创建树节点
        /// </summary>
        /// <param name="groupElement">Model.xml中的节点</param>
        /// <param name="rootNode">根据配置创建出来的节点</param>
        public void CreateTreeNode(XElement groupElement, ref TNode rootNode)
        {
            // The lookup by name lets repeated calls share one record-query child instead of each
            // inserting its own; the new node sits one level below the root.
            if (!rootNode.ChildrenNodes.Exists(o => o.Name == Resources.Node_RecordQuery))
            {
                var recordNode = new TNode(Resources.Node_RecordQuery, "", "", rootNode.Level + 1);
                rootNode.InsertNode(recordNode);
            }
            // Find relies on InsertNode having put recordNode into ChildrenNodes; it returns
            // either that node or the one already present.
            var parentNode = rootNode.ChildrenNodes.Find(o => o.Name == Resources.Node_RecordQuery);
            // A new SOE node is created and inserted on every call, even if the parent already
            // holds one.
            var soeNode = new TNode(Resources.Node_SOE, "", "", parentNode.Level + 1);
            // Column headings appear in this display order: time, record type, description, value.
            soeNode.HeadlineLst = new List<string>
            {
                Resources.Panel_SOE_Time,
                Resources.Panel_SOE_ReocrdType,
                Resources.Panel_SOE_Desc,
                Resources.Panel_SOE_Value
            };
            // "SOE" matches the Type attribute value that CreateDeviceParams switches on.
            soeNode.ConfigType = "SOE";
            parentNode.InsertNode(soeNode);
        }
        #endregion
        private RecordCreator()
        {
        }
        #region 公共方法
        /// <summary>
        /// 获取唯一实例
        /// </summary>
        /// <returns></returns>
        public static RecordCreator GetInstance()
        {
            return _instance;
        }

        #endregion

        #region 私有方法
        /// <summary>
        /// The index key 59899904 sits just before the first record key 59899905, so the index and
        /// the 4096 records form one unbroken key range, 59899904 through 59904000. Unlike the
        /// records, it is read-write, accepts 0 to 99999999 and sets NeedAuthority.
        /// </summary>
        private DataParam CreateSoeIndexParams(string groupName, Uri parentUri)
        {
            var param = new NumericalDataParam(59899904, 4, AccessAuthority.ReadWrite, 1, true)
            {
                Min               = 0,
                Max               = 99999999,
                DefaultValue      = "0",
                DispValue         = "0",
                Format            = "%d",
                Unit              = "",
                GroupTypeName     = groupName,
                Uri               = parentUri.CreateUriBasedSelf("SoeIndex"),
                NeedAuthority     = true
            };
            return param;
        }

        /// <summary>
        /// Record i gets key 59899905+i and a Uri named SOE{i+1}. The key offset counts from 0 and
        /// the name counts from 1. For example, i=0 gives key 59899905 and "SOE1", and i=4095 gives
        /// key 59904000 and "SOE4096".
        /// </summary>
        private List<DataParam> CreateSoeParams(string groupName, Uri parentUri)
        {
            var paramList    = new List<DataParam>();
            int paramLen     = 4096;
            for (int i = 0; i <paramLen;i++)
            {
                var param = new PlainDataParam(59899905+i, 16, AccessAuthority.Read, 1, true)
                {
                    Min = 0,
                    Max = 999999,
                    DefaultValue  = "0",
                    DispValue     = "0",
                    Format        = "%d",
                    Unit          = "W",
                    GroupTypeName = groupName,
                    Uri           = parentUri.CreateUriBasedSelf(string.Format("SOE{0}", i+1))
                };
                paramList.Add(param);
            }
            return paramList;
        }
        #endregion
    }

    //自定义数据类型
    public class CustomCreator : IDeviceCreator
    {
        #region 公共属性
        //Options
        public Dictionary<string, Dictionary<long, string>> Options { get; set; }

        #region GroupName
        public static string GroupName
        {
            get
            {
                return _groupName;
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Stamped as GroupTypeName on every parameter the Map methods build, including the nested
        /// sub-parameters.
        /// </summary>
        private static string _groupName             = "CustomCreator";
        private static readonly CustomCreator _instance = new CustomCreator();

        #region 构造函数
        private CustomCreator()
        {
        }
        #endregion

        #region 公共方法
        /// <summary>
        /// 获取唯一实例
        /// </summary>
        /// <returns></returns>
        public static CustomCreator GetInstance()
        {
            return _instance;
        }

        /// <summary>
        /// 根据配置声明Model文件中的规约参数
        /// </summary>
        /// <param name="configElement">Config.xml中的规约节点</param>
        /// <param name="phaseCount">装置配置的相线个数</param>
        /// <param name="circuitCount">装置配置的回路个数</param>
        public List<DataParam> CreateDeviceParams(XElement configElement, int phaseCount, int circuitCount)
        {
            // The empty list is only a placeholder; it is replaced by the parse result or
            // abandoned when the parse throws.
            var paramList = new List<DataParam>();
            try
            {
                paramList = ParseXmlAndCreateParam(configElement, phaseCount, circuitCount);
            }
            catch (Exception e)
            {
                // Any failure during parsing is rethrown as a plain Exception whose message embeds
                // e.ToString(). Possible causes include a non-hex Addr, empty RegNum, Min, Max or
                // Mag, an unsupported element name, a default value missing from its dictionary,
                // or Options never set. The original exception is not attached as InnerException.
                throw new Exception(string.Format("Model.xml解析失败:{0}", e));
            }
            return paramList;
        }

        /// <summary>
        /// 根据配置创建树节点
        /// </summary>
        /// <param name="configElement">Config.xml中的规约节点</param>
        /// <param name="rootNode">根据配置创建出来的节点</param>      
        public void CreateTreeNode(XElement configElement, ref TNode rootNode)
        {
            LoopCreateNode(configElement, ref rootNode);
        }

        public void CreateOptions(XElement options)
        {
            // Each child of options becomes one section, keyed by its Name attribute. The section
            // maps each grandchild's integer Value to its Key text.
            var dict = new Dictionary<string, Dictionary<long, string>>();
            foreach (var enumOption in options.Elements())
            {
                string sectionName = XmlHelper.GetElementAttr(enumOption, "Name", string.Empty);
                var optionDict = new Dictionary<long, string>();
                foreach (var singleOption in enumOption.Elements())
                {
                    // Within a section the first entry for a Value wins, and later entries with
                    // the same Value are skipped; a missing Value counts as 0. For example,
                    // entries Value="1" Key="On" then Value="1" Key="Closed" give {1: "On"}.
                    if (!optionDict.ContainsKey(XmlHelper.GetElementAttrInt(singleOption, "Value", 0)))
                    {
                        optionDict.Add(XmlHelper.GetElementAttrInt(singleOption, "Value", 0), XmlHelper.GetElementAttr(singleOption, "Key", string.Empty));
                    }
                }
                // Two sections with the same Name make Dictionary.Add throw ArgumentException, and
                // Options is then left unchanged.
                dict.Add(sectionName, optionDict);
            }
            // Replaces any earlier Options as a whole, so only sections from the latest call
            // remain.
            this.Options = dict;
        }
        #endregion

        #region 私有方法
        /// <summary>
        /// 映射数值型取值
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="element"></param>
        /// <param name="paramList"></param>
        private void MapNumericalSet(Uri uri, XElement element, ref List<DataParam> paramList)
        {
            // Every attribute defaults to an empty string, and the Convert calls below throw on
            // empty text, so RegNum, Min, Max and Mag are required while Addr may be left out.
            string format = XmlHelper.GetElementAttr(element, "Format", string.Empty);
            string addr = XmlHelper.GetElementAttr(element, "Addr", string.Empty);
            string regNum = XmlHelper.GetElementAttr(element, "RegNum", string.Empty);
            string min = XmlHelper.GetElementAttr(element, "Min", string.Empty);
            string max = XmlHelper.GetElementAttr(element, "Max", string.Empty);
            string defaultValue = XmlHelper.GetElementAttr(element, "DefaultValue", string.Empty);
            string mag = XmlHelper.GetElementAttr(element, "Mag", string.Empty);
            string unit = XmlHelper.GetElementAttr(element, "Unit", string.Empty);
            string desc = XmlHelper.GetElementAttr(element, "Desc", string.Empty);
            string rw = XmlHelper.GetElementAttr(element, "RW", string.Empty);
            int highBitDirection = XmlHelper.GetElementAttrInt(element, "HighBitDirection", 0);
            // IsBcd defaults to 1, so the value is treated as BCD unless the attribute is
            // explicitly 0; HighBitDirection counts as true only when it is greater than 0.
            int isBcd = XmlHelper.GetElementAttrInt(element, "IsBcd", 1);

            // The Uri is used unchanged because LoopParseXml has already appended this element's
            // Name to it.
            Uri pUri = uri;
            AccessAuthority auth = MapAccess(rw);
            // Mag is inverted, and Convert.ToInt32 then rounds the result to the nearest integer,
            // with halves going to the even number. For example, Mag="0.01" gives 100, Mag="2"
            // gives 0.5 and then 0, and Mag="0" gives infinity, which makes Convert.ToInt32 throw
            // OverflowException.
            double magnification = 1 / Convert.ToDouble(mag);
            // Addr is read as hexadecimal, so "1A" gives 26; a missing or empty Addr gives key -1.
            int keyId = string.IsNullOrEmpty(addr) ? -1 : Convert.ToInt32(addr, 16);
            var param = new NumericalDataParam(keyId, Convert.ToInt32(regNum), auth, Convert.ToInt32(magnification), isBcd != 0)
            {
                Min = Convert.ToDouble(min),
                Max = Convert.ToDouble(max),
                DefaultValue = defaultValue,
                DispValue = defaultValue,
                Format = format,
                GroupTypeName = _groupName,
                Unit = unit,
                Remark = desc,
                Uri = pUri,
                HighBitDirection = highBitDirection > 0,
            };
            paramList.Add(param);
        }

        /// <summary>
        /// 映射数值型取值
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="element"></param>
        /// <param name="paramList"></param>
        private void MapSplitNumericalSet(Uri uri, XElement element, ref List<DataParam> paramList)
        {
            // Reads the same attributes, defaults and conversions as MapNumericalSet; it is used
            // for the children of SplitByteSet and SplitByteGroupSet, which LoopParseXml never
            // visits itself.
            string format = XmlHelper.GetElementAttr(element, "Format", string.Empty);
            string addr = XmlHelper.GetElementAttr(element, "Addr", string.Empty);
            string regNum = XmlHelper.GetElementAttr(element, "RegNum", string.Empty);
            string min = XmlHelper.GetElementAttr(element, "Min", string.Empty);
            string max = XmlHelper.GetElementAttr(element, "Max", string.Empty);
            string defaultValue = XmlHelper.GetElementAttr(element, "DefaultValue", string.Empty);
            string mag = XmlHelper.GetElementAttr(element, "Mag", string.Empty);
            string unit = XmlHelper.GetElementAttr(element, "Unit", string.Empty);
            string desc = XmlHelper.GetElementAttr(element, "Desc", string.Empty);
            string rw = XmlHelper.GetElementAttr(element, "RW", string.Empty);
            int highBitDirection = XmlHelper.GetElementAttrInt(element, "HighBitDirection", 0);
            int isBcd = XmlHelper.GetElementAttrInt(element, "IsBcd", 1);

            // Unlike MapNumericalSet, this method appends the element's own Name, because its
            // caller passes the parent split element's Uri.
            Uri pUri = uri.CreateUriBasedSelf(XmlHelper.GetElementAttr(element, "Name", string.Empty));
            AccessAuthority auth = MapAccess(rw);
            double magnification = 1 / Convert.ToDouble(mag);
            int keyId = string.IsNullOrEmpty(addr) ? -1 : Convert.ToInt32(addr, 16);
            var param = new NumericalDataParam(keyId, Convert.ToInt32(regNum), auth, Convert.ToInt32(magnification), isBcd != 0)
            {
                Min = Convert.ToDouble(min),
                Max = Convert.ToDouble(max),
                DefaultValue = defaultValue,
                DispValue = defaultValue,
                Format = format,
                GroupTypeName = _groupName,
                Unit = unit,
                Remark = desc,
                Uri = pUri,
                HighBitDirection = highBitDirection > 0
            };
            paramList.Add(param);
        }

        /// <summary>
        /// 映射枚举型取值
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="element"></param>
        /// <param name="paramList"></param>
        private void MapEnumerableSet(Uri uri, XElement element, ref List<DataParam> paramList)
        {
            string format = XmlHelper.GetElementAttr(element, "Format", string.Empty);
            string addr = XmlHelper.GetElementAttr(element, "Addr", string.Empty);
            string regNum = XmlHelper.GetElementAttr(element, "RegNum", string.Empty);
            string min = XmlHelper.GetElementAttr(element, "Min", string.Empty);
            string max = XmlHelper.GetElementAttr(element, "Max", string.Empty);
            // DefaultValue is read as an integer (default 0) because it serves as a key into the
            // option section, not as display text.
            long defaultValue = XmlHelper.GetElementAttrInt(element, "DefaultValue", 0);
            string desc = XmlHelper.GetElementAttr(element, "Desc", string.Empty);
            string rw = XmlHelper.GetElementAttr(element, "RW", string.Empty);
            Uri pUri = uri;
            AccessAuthority auth = MapAccess(rw);
            string rangeDict = XmlHelper.GetElementAttr(element, "RangeDict", "");
            
            // A missing or unknown RangeDict makes the method return without adding anything, so
            // the element quietly drops out of the list. If CreateOptions was never called,
            // Options is null and this line throws.
            if (!this.Options.ContainsKey(rangeDict))
            {
                return;
            }
            Dictionary<long, string> dict = this.Options[rangeDict];
            // Addr has no -1 fallback here, so it must be present and in hex.
            var param = new EnumerableDataParam(Convert.ToInt32(addr, 16), Convert.ToInt32(regNum), auth, true)
            {
                Candidates = dict,
                GroupTypeName = _groupName,
                Uri = pUri,
                DefaultValue = dict[defaultValue],
                DispValue = dict[defaultValue],
                Remark = desc
            };
            paramList.Add(param);
        }

        /// <summary>
        /// 映射SplitByteSet配置元素
        /// </summary>
        /// <param name="element"></param>
        /// <param name="paramList"></param>
        private void MapSplitByteSet(Uri uri, XElement element, ref List<DataParam> paramList)
        {
            //如果SplitByteSet为空，就直接返回
            if (!element.HasElements)
            {
                // An empty SplitByteSet adds no parameter at all, not even the container.
                return;
            }

            string addr = XmlHelper.GetElementAttr(element, "Addr", string.Empty);
            string regNum = XmlHelper.GetElementAttr(element, "RegNum", string.Empty);
            string defaultValue = XmlHelper.GetElementAttr(element, "DefaultValue", string.Empty);
            string desc = XmlHelper.GetElementAttr(element, "Desc", string.Empty);
            string rw = XmlHelper.GetElementAttr(element, "RW", string.Empty);
            Uri pUri = uri;
            AccessAuthority auth = MapAccess(rw);
            var param = new ByteGroupDataParam(Convert.ToInt32(addr, 16), Convert.ToInt32(regNum), auth, true)
            {
                GroupTypeName = _groupName,
                Uri = pUri,
                DefaultValue = defaultValue,
                Remark = desc
            };
            List<DataParam> splitParamList = new List<DataParam>();
            // Only NumericalSet children are accepted; any other name throws. Each child becomes a
            // parameter named under this element's Uri.
            foreach (var element2 in element.Elements())
            {
                if (element2.Name != "NumericalSet")
                {
                    throw new NotImplementedException("不支持的配置类型：" + element2.Name);
                }
                MapSplitNumericalSet(pUri, element2, ref splitParamList);
            }
            // Reversing before offsets are assigned gives the last XML child offset 0. For
            // example, children A (length 2), B (length 1) and C (length 1) reverse to C, B, A and
            // get offsets C=0, B=1, A=2.
            splitParamList.Reverse();
            var dict = new Dictionary<int, DataParam>();
            int startIndex = 0;
            foreach (DataParam splitParam in splitParamList)
            {
                // A child whose Length is 0 would share the next child's offset, and
                // Dictionary.Add would then throw ArgumentException.
                dict.Add(startIndex, splitParam);
                startIndex += splitParam.Length;
            }
            // Descending order adds the sub-parameters back in XML order. In the example, A goes
            // in at 2, then B at 1, then C at 0.
            var orderedDict = dict.OrderByDescending(dict1 => dict1.Key);
            foreach (KeyValuePair<int, DataParam> pair in orderedDict)
            {
                param.SubParams.Add(pair.Key, pair.Value);
            }
            paramList.Add(param);
        }

        /// <summary>
        /// 映射SplitByteGroupSet配置元素
        /// </summary>
        /// <param name="element"></param>
        /// <param name="paramList"></param>
        private void MapSplitByteGroupSet(Uri uri, XElement element, ref List<DataParam> paramList)
        {
            //如果SplitByteGroupSet为空，就直接返回
            if(!element.HasElements)
            {
                // An empty SplitByteGroupSet adds nothing.
                return;
            }
            string addr = XmlHelper.GetElementAttr(element, "Addr", string.Empty);
            string regNum = XmlHelper.GetElementAttr(element, "RegNum", string.Empty);
            string defaultValue = XmlHelper.GetElementAttr(element, "DefaultValue", string.Empty);
            string desc = XmlHelper.GetElementAttr(element, "Desc", string.Empty);
            string rw = XmlHelper.GetElementAttr(element, "RW", string.Empty);
            Uri pUri = uri;
            AccessAuthority auth = MapAccess(rw);
            var param = new ByteMultiGroupDataParam(Convert.ToInt32(addr, 16), Convert.ToInt32(regNum), auth, true)
            {
                GroupTypeName = _groupName,
                Uri = pUri,
                Remark = desc
            };
            List<DataParam> splitParamList = new List<DataParam>();
            // Children are visited in reverse, so splitParamList holds them from the last XML
            // child to the first.
            foreach (var element2 in element.Elements().Reverse())
            {
                if (element2.Name != "NumericalSet")
                {
                    throw new NotImplementedException("不支持的配置类型：" + element2.Name);
                }
                MapSplitNumericalSet(pUri, element2, ref splitParamList);
            }
            var dict = new Dictionary<int, DataParam>();
            // Offsets count down from the total length, which gives the opposite layout to
            // SplitByteSet. For example, A (2), B (1) and C (1) total 4; visiting C, B, A gives
            // C=3, B=2, A=0, so the first XML child sits at offset 0.
            int startIndex = splitParamList.Select(o => o.Length).ToList().Sum();
            foreach (DataParam splitParam in splitParamList)
            {
                dict.Add(startIndex -= splitParam.Length, splitParam);
            }
            var orderedDict = dict.OrderBy(dict1 => dict1.Key);
            foreach (KeyValuePair<int, DataParam> pair in orderedDict)
            {
                // Each sub-parameter is wrapped in its own one-entry dictionary under key 0, and
                // the entries go in by ascending offset.
                param.SubParams.Add(pair.Key,new Dictionary<int,DataParam>{{0,pair.Value}});
            }
            paramList.Add(param);
        }

        /// <summary>
        /// 映射状态型取值
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="element"></param>
        /// <param name="paramList"></param>
        private void MapStateSet(Uri uri, XElement element, ref List<DataParam> paramList)
        {
            string format = XmlHelper.GetElementAttr(element, "Format", string.Empty);
            string addr = XmlHelper.GetElementAttr(element, "Addr", string.Empty);
            string regNum = XmlHelper.GetElementAttr(element, "RegNum", string.Empty);
            string min = XmlHelper.GetElementAttr(element, "Min", string.Empty);
            string max = XmlHelper.GetElementAttr(element, "Max", string.Empty);
            string defaultValue = XmlHelper.GetElementAttr(element, "DefaultValue", string.Empty);
            string desc = XmlHelper.GetElementAttr(element, "Desc", string.Empty);
            string rw = XmlHelper.GetElementAttr(element, "RW", string.Empty);
            // LoopParseXml has already appended Name to uri, so this second append puts the bit
            // entries one level below a node with the element's own name.
            Uri pUri = uri.CreateUriBasedSelf(XmlHelper.GetElementAttr(element, "Name", string.Empty));
            AccessAuthority auth = MapAccess(rw);
            string stateDesc = XmlHelper.GetElementAttr(element, "StateDesc", string.Empty);

            string bitDict = XmlHelper.GetElementAttr(element, "BitDict", "");
            // A missing or unknown BitDict makes the method return without adding a parameter.
            if (!this.Options.ContainsKey(bitDict))
            {
                return;
            }
            Dictionary<long, string> dict = this.Options[bitDict];
            var param = new BitGroupDataParam(Convert.ToInt32(addr, 16), Convert.ToInt32(regNum), auth, false)
            {
                GroupTypeName = _groupName,
                Uri = pUri,
            };
            // States 0 and 1 default to the labels 退出 and 投入. StateDesc replaces them only when it
            // contains a comma; for example, "Off,On" gives ["Off", "On"], and any labels after
            // the second are never used.
            string[] sateDescArr = new[] { "退出", "投入" };
            if (stateDesc.Contains(","))
            {
                sateDescArr = stateDesc.Split(new char[] { ',' });
            }

            // Every bit starts at default 0. DefaultValue fills the array only when it contains a
            // comma, so a single value such as "1" is ignored. It must hold no more entries than
            // the section has bits, and each entry must be 0 or 1 to pick a label.
            long[] valueArr = new long[dict.Count];
            if (defaultValue.Contains(","))
            {
                string[] arr = defaultValue.Split(new char[] { ',' });
                for (int i = 0; i < arr.Length; i++)
                {
                    valueArr[i] = Convert.ToInt64(arr[i]);
                }
            }

            foreach (var pair in dict)
            {
                // bitIndex is the key's position in the section's enumeration order, and
                // dict[bitIndex] then reads that position back as a key. This works only when the
                // section's Values run 0, 1, 2… in order; for example, {0:"A", 1:"B"} gives bit 0
                // "A" and bit 1 "B", while a section without key 0 throws KeyNotFoundException.
                int bitIndex = dict.Keys.ToList().IndexOf(pair.Key);
                var stateParam = new EnumerableDataParam(-1, 1, auth, true)
                {
                    Candidates = new Dictionary<long, string>
                    {
                        {0, sateDescArr[0]},
                        {1, sateDescArr[1]},
                    },
                    GroupTypeName = _groupName,
                    Uri = pUri.CreateUriBasedSelf(dict[bitIndex]),
                    DefaultValue = sateDescArr[valueArr[bitIndex]],
                    DispValue = sateDescArr[valueArr[bitIndex]],
                };
                param.SubParams.Add(bitIndex, stateParam);
            }
            paramList.Add(param);
        }

        /// <summary>
        /// 映射字符串型取值
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="element"></param>
        /// <param name="paramList"></param>
        private void MapStringSet(Uri uri, XElement element, ref List<DataParam> paramList)
        {
            string addr = XmlHelper.GetElementAttr(element, "Addr", string.Empty);
            string regNum = XmlHelper.GetElementAttr(element, "RegNum", string.Empty);
            // MaxLen defaults to 0 and Encoding to "ASCII" when the attributes are absent.
            int maxLen = XmlHelper.GetElementAttrInt(element, "MaxLen", 0);
            string defaultValue = XmlHelper.GetElementAttr(element, "DefaultValue", string.Empty);
            string rw = XmlHelper.GetElementAttr(element, "RW", string.Empty);
            string encoding = XmlHelper.GetElementAttr(element, "Encoding", "ASCII");
            Uri pUri = uri;
            AccessAuthority auth = MapAccess(rw);
            var param = new StringDataParam(Convert.ToInt32(addr, 16), Convert.ToInt32(regNum), auth, false)
            {
                MaxLen = maxLen,
                DefaultValue = defaultValue,
                DispValue = defaultValue,
                Encoding = encoding,
                GroupTypeName = _groupName,
                Uri = pUri,
                ValidCharacters = new List<char>()
            };
            // The comparison is case-sensitive, so only "Hex" limits input to hex digits; every
            // other encoding keeps the empty ValidCharacters list.
            if (encoding == "Hex")
            {
                param.ValidCharacters = "1234567890ABCDEFabcdef".ToList();
            }
            paramList.Add(param);
        }

        /// <summary>
        /// 映射GroupSet取值
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="element"></param>
        /// <param name="paramList"></param>
        private void MapGroupSet(Uri uri, XElement element, ref List<DataParam> paramList)
        {
            // GroupSet accepts only SplitBitEnumerableSet children; any other child throws.
            var supportedTypes = new[] { "SplitBitEnumerableSet" };

            string addr = XmlHelper.GetElementAttr(element, "Addr", string.Empty);
            string regNum = XmlHelper.GetElementAttr(element, "RegNum", string.Empty);
            string desc = XmlHelper.GetElementAttr(element, "Desc", string.Empty);
            string rw = XmlHelper.GetElementAttr(element, "RW", string.Empty);
            AccessAuthority auth = MapAccess(rw);
            int keyId = string.IsNullOrEmpty(addr) ? -1 : Convert.ToInt32(addr, 16);
            // The container is built before the HasElements check, so an empty GroupSet returns
            // without adding it.
            var param = new BitGroupDataParam(Convert.ToInt32(keyId), Convert.ToInt32(regNum), auth, false)
            {
                GroupTypeName = _groupName,
                Uri = uri,
                Remark = desc
            };

            if (!element.HasElements)
            {
                return;
            }

            foreach (var subElement in element.Elements())
            {
                //检查类型是否支持
                if (!supportedTypes.Contains(subElement.Name.ToString()))
                {
                    throw new Exception(string.Format("GroupSet不支持类型{0}", subElement.Name));
                }

                // StartIndex and EndIndex mark an inclusive bit range; both default to 0. For
                // example, 4 and 7 give a width of 7-4+1=4, passed as the sub-parameter's second
                // constructor argument and stored under key 4.
                int startIndex = XmlHelper.GetElementAttrInt(subElement, "StartIndex", 0);
                int endIndex = XmlHelper.GetElementAttrInt(subElement, "EndIndex", 0);
                Uri pUri = param.Uri.CreateUriBasedSelf(XmlHelper.GetElementAttr(subElement, "Name", string.Empty));
                long defaultValue = XmlHelper.GetElementAttrInt(subElement, "DefaultValue", 0);
                string subDesc = XmlHelper.GetElementAttr(subElement, "Desc", string.Empty);
                string rangeDictStr = XmlHelper.GetElementAttr(subElement, "RangeDict", string.Empty);
                // Unlike EnumerableSet and StateSet, a missing dictionary here throws instead of
                // skipping the element.
                if (!this.Options.ContainsKey(rangeDictStr))
                {
                    throw new Exception(string.Format("RangeDict{0}不存在", rangeDictStr));
                }
                Dictionary<long, string> rangeDict = this.Options[rangeDictStr];
                int subkeyId = endIndex - startIndex + 1;
                var subparam = new EnumerableDataParam(-1, subkeyId, auth, true)
                {
                    Candidates = rangeDict,
                    GroupTypeName = _groupName,
                    Uri = pUri,
                    DefaultValue = rangeDict[defaultValue],
                    DispValue = rangeDict[defaultValue],
                    Remark = subDesc
                };
                param.SubParams.Add(startIndex, subparam);
            }
            paramList.Add(param);
        }

        /// <summary>
        /// 加载Xml并且声明参数
        /// </summary>
        /// <param name="configElement"></param>
        /// <returns></returns>
        private List<DataParam> ParseXmlAndCreateParam(XElement configElement, int phaseCount, int circuitCount)
        {
            List<DataParam> paramList = new List<DataParam>();
            // All recursion levels append to this one list, so parameters come out in depth-first
            // document order.
            LoopParseXml(configElement, phaseCount, circuitCount, ref paramList);
            return paramList;
        }

        private void LoopParseXml(XElement configElement, int phaseCount, int circuitCount, ref List<DataParam> paramList, Uri uri = null)
        {
            if (configElement.Name != "Config")
            {
                // Any non-Config element is a leaf; its Name, defaulting to Param_Setting, extends
                // the parent Uri.
                string name = XmlHelper.GetElementAttr(configElement, "Name", Resources.Param_Setting);
                Uri pUri = uri.CreateUriBasedSelf(name);
                string[] supportedTypes = new[] { "NumericalSet", "EnumerableSet", "StateSet", "StringSet", "SplitByteSet", "GroupSet", "SplitByteGroupSet" };
                // Names outside the supported list throw before dispatch, and each listed name has
                // its own branch below.
                if (!supportedTypes.Contains(configElement.Name.ToString()))
                {
                    throw new NotImplementedException(string.Format("不支持的测点类型：{0}", configElement.Name));
                }
                if (configElement.Name == "NumericalSet")
                {
                    MapNumericalSet(pUri, configElement, ref paramList);
                }
                else if (configElement.Name == "EnumerableSet")
                {
                    MapEnumerableSet(pUri, configElement, ref paramList);
                }
                else if (configElement.Name == "StateSet")
                {
                    MapStateSet(pUri, configElement, ref paramList);
                }
                else if (configElement.Name == "StringSet")
                {
                    MapStringSet(pUri, configElement, ref paramList);
                }
                else if (configElement.Name == "SplitByteGroupSet")
                {
                    MapSplitByteGroupSet(pUri, configElement, ref paramList);
                }
                else if (configElement.Name == "SplitByteSet")
                {
                    MapSplitByteSet(pUri, configElement, ref paramList);
                }
                else if (configElement.Name == "GroupSet")
                {
                    MapGroupSet(pUri, configElement, ref paramList);
                }
            }
            else
            {
                // The outermost Config starts a new Uri from its Name, and a nested Config extends
                // its parent's Uri. An unnamed Config falls back to Custom_Param here, while
                // LoopCreateNode names its tree node Param_Setting.
                Uri pUri = uri == null ? new Uri(XmlHelper.GetElementAttr(configElement, "Name", Resources.Custom_Param)) : uri.CreateUriBasedSelf(XmlHelper.GetElementAttr(configElement, "Name", Resources.Custom_Param));

                foreach (var node in configElement.Elements())
                {
                    // Children are visited in document order, each carrying this Config's Uri as
                    // its parent path.
                    LoopParseXml(node, phaseCount, circuitCount, ref paramList, pUri);
                }
            }
        }

        private void LoopCreateNode(XElement configElement, ref TNode node)
        {
            // Only Config elements that have children produce tree nodes; leaves and empty Configs
            // add nothing, so the tree mirrors only the grouping structure.
            if (configElement.HasElements)
            {
                if (configElement.Name == "Config")
                {
                    string name = XmlHelper.GetElementAttr(configElement, "Name", Resources.Param_Setting);
                    // An existing child with the same name is reused, so Configs sharing a Name
                    // merge into one node.
                    if (!node.ChildrenNodes.Exists(o => o.Name == name))
                    {
                        var cnode = new TNode(name, "", "", node.Level + 1);
                        // DispMode holds "Style:Type" and defaults to "Datagrid:Parameter", which
                        // also replaces any value without a colon. For example, "Tree:Foo:Bar"
                        // gives style "Tree" and type "Foo", and "Tree:" gives an empty type.
                        string dispMode = XmlHelper.GetElementAttr(configElement, "DispMode", "Datagrid:Parameter");
                        if (!dispMode.Contains(":"))
                        {
                            dispMode = "Datagrid:Parameter";
                        }

                        string[] ss = dispMode.Split(new char[] { ':' });
                        cnode.ConfigDispStyle = ss[0];
                        cnode.ConfigType = ss[1];
                        node.InsertNode(cnode);
                    }
                    var splitNode = node.ChildrenNodes.Find(o => o.Name == name);
                    foreach (var newChildNode in configElement.Elements())
                    {
                        // Each child recurses with the node just found as its parent, so nested
                        // Configs become nested tree nodes one level deeper.
                        LoopCreateNode(newChildNode, ref splitNode);
                    }
                }
            }
        }

        #region 映射辅助方法
        private AccessAuthority MapAccess(string rw)
        {
            AccessAuthority auth;
            // Matching ignores case: "rw" maps to ReadWrite and "wo" to Write. Anything else,
            // including an empty or missing RW attribute, falls back to Read.
            switch (rw.ToLowerInvariant())
            {
                case "rw":
                    {
                        auth = AccessAuthority.ReadWrite;
                        break;
                    }
                case "wo":
                    {
                        auth = AccessAuthority.Write;
                        break;
                    }
                default:
                    {
                        auth = AccessAuthority.Read;
                        break;
                    }
            }
            return auth;
        }
        #endregion
        #endregion
    }
}
