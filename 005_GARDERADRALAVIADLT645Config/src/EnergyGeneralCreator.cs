/*
 * Turns the child elements of an XML group element into read-only meter parameters for active
 * energy, money amounts, per-circuit energy and maximum demand, then adds matching display tree
 * nodes. CreateDeviceParams dispatches on each child's Type attribute to a private builder.
 * Builders return either standalone numerical parameters or ByteMultiGroupDataParam groups whose
 * SubParams map a byte offset to a dictionary of fields. The shared instance records in two fields
 * whether energy or demand data was built, and CreateTreeNode reads them, so it must follow
 * CreateDeviceParams for the same group.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.SupportPackage.Interface;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.DLT645Config
{
    public class EnergyGeneralCreator : IDeviceCreator
    {
        private EnergyGeneralCreator() { }

        public static EnergyGeneralCreator GetInstance()
        {
            return _instance;
        }

        /// <summary>
        /// This name is passed as GroupTypeName to every builder, so every parameter created here
        /// carries it.
        /// </summary>
        public static string GroupName { get { return _groupName; } }

        private static string _groupName = "EnergyData";
        private static readonly EnergyGeneralCreator _instance = new EnergyGeneralCreator();

        /// <summary>
        /// Set by CreateDeviceParams and reset at the start of each call, so they reflect only the
        /// group most recently passed in.
        /// </summary>
        private bool _hasEnergy;
        private bool _hasDemand;

        /// <summary>
        /// Both flags are cleared first, so a group without energy or demand children does not
        /// inherit the previous call's flags. A child whose Type is missing or matches no case adds
        /// nothing.
        /// </summary>
        public List<DataParam> CreateDeviceParams(XElement groupElement, int phaseCount, int circuitCount)
        {
            _hasEnergy = false;
            _hasDemand = false;
            List<DataParam> res = new List<DataParam>();
            // ruri nests under the real-time resource name. euri and duri are top-level and use
            // the same names as the energy and demand nodes that CreateTreeNode adds under the
            // root.
            Uri ruri = new Uri(Properties.Resources.Real_Time_Data).CreateUriBasedSelf(Properties.Resources.Energy_Data);
            Uri euri = new Uri("电能数据");
            Uri duri = new Uri("需量数据");
            foreach (XElement node in groupElement.Elements())
            {
                string type = XmlHelper.GetElementAttr(node, "Type", "");
                switch (type)
                {
                    case "EnergyAmount":
                        // Enum is a digit mask decoded by CreateEnergyAmount. A missing attribute
                        // reads as 0, which selects every amount.
                        int amountEnum = XmlHelper.GetElementAttrInt(node, "Enum", 0, NumberStyles.Integer);
                        //金额
                        res.AddRange(CreateEnergyAmount(_groupName, ruri, amountEnum));
                        break;
                    case "PositiveActiveEnergy":
                        // Positive energy always adds one current-only group under the real-time
                        // root. It then adds Count groups under euri, with 0 or missing raised to
                        // 1. A Count of 3 gives the current group plus the first and second
                        // previous settlement days.
                        _hasEnergy = true;
                        res.AddRange(CreatePositiveActiveEnergy(_groupName, ruri, 1));
                        int peAmount = XmlHelper.GetElementAttrInt(node, "Count", 0, NumberStyles.Integer);
                        peAmount = peAmount <= 0 ? 1 : peAmount;
                        //当前正向有功总电能及4费率电能
                        res.AddRange(CreatePositiveActiveEnergy(_groupName, euri, peAmount));
                        break;
                    case "NegativeActiveEnergy":
                        // Mirrors the positive case: one current group under ruri, then Count
                        // groups (at least 1) under euri.
                        _hasEnergy = true;
                        res.AddRange(CreateNegativeActiveEnergy(_groupName, ruri, 1));
                        int neAmount = XmlHelper.GetElementAttrInt(node, "Count", 0, NumberStyles.Integer);
                        neAmount = neAmount <= 0 ? 1 : neAmount;
                        //反向有功电能总及费率
                        res.AddRange(CreateNegativeActiveEnergy(_groupName, euri, neAmount));
                        break;
                    case "CircuitPositiveActiveEnergy":
                        int cpeNum = XmlHelper.GetElementAttrInt(node, "Count", 0, NumberStyles.Integer);
                        // A missing or non-positive Count means three circuits. The builder also
                        // caps larger values at three.
                        cpeNum = cpeNum <= 0 ? 3 : cpeNum;
                        //当前A/B/C三相正向有功电能
                        res.AddRange(CreateCircuitPositiveActiveEnergy(_groupName, ruri, cpeNum));
                        break;
                    case "Demand":
                        Dictionary<int, string> demand = GetDemmandDict(node);
                        // Count is not clamped here. A value of 0 or a missing attribute yields no
                        // demand groups, which leaves _hasDemand false.
                        int num = XmlHelper.GetElementAttrInt(node, "Count", 0, NumberStyles.Integer);
                        res.AddRange(CreateDemandParam(_groupName, duri, num, demand));
                        break;

                }
            }
            return res;
        }

        /// <summary>
        /// Depends on the flags left by the last CreateDeviceParams call. The real-time node is
        /// created only when no child has that name; it is then looked up by name, so an existing
        /// node is reused. The energy-amount node is added beneath it on every call.
        /// </summary>
        public void CreateTreeNode(XElement groupElement, ref TNode rootNode)
        {
            TNode realtimeTNode;
            if (!rootNode.ChildrenNodes.Exists(o => o.Name == Properties.Resources.Real_Time_Data))
            {
                realtimeTNode = new TNode(Properties.Resources.Real_Time_Data, "", "", rootNode.Level + 1);
                rootNode.InsertNode(realtimeTNode);
            }
            TNode realtimeParentTNode = rootNode.ChildrenNodes.Find(o => o.Name == Properties.Resources.Real_Time_Data);
            TNode energydataNode = new TNode("电能量数据", "", "", realtimeParentTNode.Level + 1);
            energydataNode.ConfigDispStyle = "Datagrid";
            energydataNode.ConfigType = "Realtime";
            realtimeParentTNode.InsertNode(energydataNode);

            if (_hasEnergy)
            {
                // Energy and demand nodes sit beside the real-time node at root level + 1. Each is
                // added only when its flag is set.
                TNode powerdataNode = new TNode("电能数据", "", "", rootNode.Level + 1);
                powerdataNode.ConfigDispStyle = "Datagrid";
                powerdataNode.ConfigType = "Realtime";
                rootNode.InsertNode(powerdataNode);
            }

            if (_hasDemand)
            {
                TNode demandeddataNode = new TNode("需量数据", "", "", rootNode.Level + 1);
                demandeddataNode.ConfigDispStyle = "Datagrid";
                demandeddataNode.ConfigType = "Realtime";
                rootNode.InsertNode(demandeddataNode);
            }
        }

        /// <summary>
        /// 创建正向有功电能参数列表
        /// </summary>
        /// <param name="groupName">分组名称</param>
        /// <param name="parentUri">父级Uri</param>
        /// <param name="num">正向电能数量</param>
        /// <returns></returns>
        private List<DataParam> CreatePositiveActiveEnergy(string groupName, Uri parentUri, int num)
        {
            List<DataParam> res = new List<DataParam>();
            List<string> peNames = new List<string>
                                       {
                                           Properties.Resources.Positive_Active_Energy,
                                           Properties.Resources.Positive_Active_Fee1_Energy,
                                           Properties.Resources.Positive_Active_Fee2_Energy,
                                           Properties.Resources.Positive_Active_Fee3_Energy,
                                           Properties.Resources.Positive_Active_Fee4_Energy
                                       };

            // Each iteration builds one 20-byte group: the total and four rate values, 4 bytes
            // each at byte offsets 0, 4, 8, 12 and 16. The identifier grows by i. An i of 0 is
            // labelled as current, and an i of n is labelled as the nth previous settlement day.
            for (int i = 0; i < num; i++)
            {
                ByteMultiGroupDataParam dataGroup = new ByteMultiGroupDataParam(0x1FF00 + i, 20, AccessAuthority.ReadOnly, true)
                {
                    GroupTypeName = groupName,
                    Uri = parentUri.CreateUriBasedSelf((i < 1) ? "(当前)正向有功电能" : String.Format("(上{0}结算日)正向有功电能", i))
                };

                // Four BCD bytes hold 8 digits, and with the factor 100 the largest value 99999999
                // reads as 999999.99, matching Max and the two-decimal format. The field carries
                // identifier -1 and is placed only by its offset in the group.
                var peParam = new NumericalDataParam(-1, 4, AccessAuthority.ReadOnly, 100, true)
                {
                    Min = 0,
                    Max = 999999.99,
                    DefaultValue = "0.00",
                    DispValue = "0.00",
                    Format = "%.2f",
                    Unit = "kWh",
                    GroupTypeName = groupName,
                    Uri = dataGroup.Uri.CreateUriBasedSelf(peNames[0]),
                };
                // Every field is wrapped in a one-entry dictionary with inner key 0, stored under
                // its byte offset.
                dataGroup.SubParams.Add(0, new Dictionary<int, DataParam> { { 0, peParam } });

                var pe1Param = new NumericalDataParam(-1, 4, AccessAuthority.ReadOnly, 100, true)
                {
                    Min = 0,
                    Max = 999999.99,
                    DefaultValue = "0.00",
                    DispValue = "0.00",
                    Format = "%.2f",
                    Unit = "kWh",
                    GroupTypeName = groupName,
                    Uri = dataGroup.Uri.CreateUriBasedSelf(peNames[1]),
                };
                dataGroup.SubParams.Add(4, new Dictionary<int, DataParam> { { 0, pe1Param } });

                var pe2Param = new NumericalDataParam(-1, 4, AccessAuthority.ReadOnly, 100, true)
                {
                    Min = 0,
                    Max = 999999.99,
                    DefaultValue = "0.00",
                    DispValue = "0.00",
                    Format = "%.2f",
                    Unit = "kWh",
                    GroupTypeName = groupName,
                    Uri = dataGroup.Uri.CreateUriBasedSelf(peNames[2]),
                };
                dataGroup.SubParams.Add(8, new Dictionary<int, DataParam> { { 0, pe2Param } });

                var pe3Param = new NumericalDataParam(-1, 4, AccessAuthority.ReadOnly, 100, true)
                {
                    Min = 0,
                    Max = 999999.99,
                    DefaultValue = "0.00",
                    DispValue = "0.00",
                    Format = "%.2f",
                    Unit = "kWh",
                    GroupTypeName = groupName,
                    Uri = dataGroup.Uri.CreateUriBasedSelf(peNames[3]),
                };
                dataGroup.SubParams.Add(12, new Dictionary<int, DataParam> { { 0, pe3Param } });

                var pe4Param = new NumericalDataParam(-1, 4, AccessAuthority.ReadOnly, 100, true)
                {
                    Min = 0,
                    Max = 999999.99,
                    DefaultValue = "0.00",
                    DispValue = "0.00",
                    Format = "%.2f",
                    Unit = "kWh",
                    GroupTypeName = groupName,
                    Uri = dataGroup.Uri.CreateUriBasedSelf(peNames[4]),
                };
                dataGroup.SubParams.Add(16, new Dictionary<int, DataParam> { { 0, pe4Param } });

                res.Add(dataGroup);
            }

            return res;
        }

        /// <summary>
        /// 创建反向有功电能参数列表
        /// </summary>
        /// <param name="groupName">分组名称</param>
        /// <param name="parentUri">父级Uri</param>
        /// <param name="num">反向电能数量</param>
        /// <returns></returns>
        private List<DataParam> CreateNegativeActiveEnergy(string groupName, Uri parentUri, int num)
        {
            List<DataParam> res = new List<DataParam>();
            List<string> eneNames = new List<string>
                                             {
                                                 "反向有功总电能",
                                                 "反向有功费率1电能",
                                                 "反向有功费率2电能",
                                                 "反向有功费率3电能",
                                                 "反向有功费率4电能",
                                             };

            for (int i = 0; i < num; i++)
            {
                // Same layout as the positive builder: a 20-byte group of five 4-byte values under
                // an identifier base plus i. The field names are literal strings rather than
                // resources.
                ByteMultiGroupDataParam dataGroup = new ByteMultiGroupDataParam(0x2FF00 + i, 20, AccessAuthority.ReadOnly, true)
                {
                    GroupTypeName = groupName,
                    Uri = parentUri.CreateUriBasedSelf((i < 1) ? "(当前)反向有功电能" : String.Format("(上{0}结算日)反向有功电能", i))
                };

                var eneParam = new NumericalDataParam(-1, 4, AccessAuthority.ReadOnly, 100, true)
                {
                    Min = 0,
                    Max = 999999.99,
                    DefaultValue = "0.00",
                    DispValue = "0.00",
                    Format = "%.2f",
                    Unit = "kWh",
                    GroupTypeName = groupName,
                    Uri = dataGroup.Uri.CreateUriBasedSelf(eneNames[0]),
                };
                dataGroup.SubParams.Add(0, new Dictionary<int, DataParam> { { 0, eneParam } });

                var ene1Param = new NumericalDataParam(-1, 4, AccessAuthority.ReadOnly, 100, true)
                {
                    Min = 0,
                    Max = 999999.99,
                    DefaultValue = "0.00",
                    DispValue = "0.00",
                    Format = "%.2f",
                    Unit = "kWh",
                    GroupTypeName = groupName,
                    Uri = dataGroup.Uri.CreateUriBasedSelf(eneNames[1]),
                };
                dataGroup.SubParams.Add(4, new Dictionary<int, DataParam> { { 0, ene1Param } });

                var ene2Param = new NumericalDataParam(-1, 4, AccessAuthority.ReadOnly, 100, true)
                {
                    Min = 0,
                    Max = 999999.99,
                    DefaultValue = "0.00",
                    DispValue = "0.00",
                    Format = "%.2f",
                    Unit = "kWh",
                    GroupTypeName = groupName,
                    Uri = dataGroup.Uri.CreateUriBasedSelf(eneNames[2]),
                };
                dataGroup.SubParams.Add(8, new Dictionary<int, DataParam> { { 0, ene2Param } });

                var ene3Param = new NumericalDataParam(-1, 4, AccessAuthority.ReadOnly, 100, true)
                {
                    Min = 0,
                    Max = 999999.99,
                    DefaultValue = "0.00",
                    DispValue = "0.00",
                    Format = "%.2f",
                    Unit = "kWh",
                    GroupTypeName = groupName,
                    Uri = dataGroup.Uri.CreateUriBasedSelf(eneNames[3]),
                };
                dataGroup.SubParams.Add(12, new Dictionary<int, DataParam> { { 0, ene3Param } });

                var ene4Param = new NumericalDataParam(-1, 4, AccessAuthority.ReadOnly, 100, true)
                {
                    Min = 0,
                    Max = 999999.99,
                    DefaultValue = "0.00",
                    DispValue = "0.00",
                    Format = "%.2f",
                    Unit = "kWh",
                    GroupTypeName = groupName,
                    Uri = dataGroup.Uri.CreateUriBasedSelf(eneNames[4]),
                };
                dataGroup.SubParams.Add(16, new Dictionary<int, DataParam> { { 0, ene4Param } });

                res.Add(dataGroup);
            }

            return res;
        }

        /// <summary>
        /// 创建金额参数列表
        /// </summary>
        /// <param name="groupName">分组名称</param>
        /// <param name="parentUri">父级Uri</param>
        /// <param name="amountEnum">金额枚举</param>
        /// <returns></returns>
        private List<DataParam> CreateEnergyAmount(string groupName, Uri parentUri, int amountEnum)
        {
            // The enum is read as three decimal digits, one per amount in peNames order. A digit
            // of 1 keeps that amount, and an enum of 0 keeps all three. For example, 101 keeps the
            // first and third, and 11 pads to 011, keeping the second and third.
            string strExamount = amountEnum.ToString().PadLeft(3, '0');
            List<DataParam> res = new List<DataParam>();
            List<string> peNames = new List<string>
                                       {
                                           Properties.Resources.Remain_Fee,
                                            Properties.Resources.Overdraft_Fee,
                                            Properties.Resources.Rest_Free_Fee,
                                       };
          
            List<int> addrs = new List<int>() { 0x900200, 0x900201, 0x900220 };
            for (int i = 0; i < 3; i++)
            {
                // Each amount is a standalone 4-byte BCD parameter with its own identifier from
                // addrs rather than a group member. Its unit is the currency resource.
                var peParam = new NumericalDataParam(addrs[i], 4, AccessAuthority.ReadOnly, 100, true)
                {
                    Min = 0,
                    Max = 999999.99,
                    DefaultValue = "0.00",
                    DispValue = "0.00",
                    Format = "%.2f",
                    Unit = Properties.Resources.YUAN,
                    GroupTypeName = groupName,
                    Uri = parentUri.CreateUriBasedSelf(peNames[i]),
                };

                // Only the first three characters are checked, so an enum of 1000 pads to nothing
                // and keeps just the first amount.
                if (amountEnum == 0 || strExamount.Substring(i, 1).Equals("1"))
                {
                    res.Add(peParam);
                }
            }

            return res;
        }

        /// <summary>
        /// 当前A/B/C三相电能参数列表
        /// </summary>
        /// <param name="groupName">分组名称</param>
        /// <param name="parentUri">父级Uri</param>
        /// <returns></returns>
        private List<DataParam> CreateCircuitPositiveActiveEnergy(string groupName, Uri parentUri, int circuitCount = 3)
        {
            List<DataParam> res = new List<DataParam>();
            // The cap keeps i within peNames and addrs, which hold three entries each. A count of
            // 2 gives only the L1 and L2 parameters.
            if (circuitCount > 3)
                circuitCount = 3;
            List<string> peNames = new List<string>
                                       {
                                           "(当前)L1回路正向有功电能",
                                           "(当前)L2回路正向有功电能",
                                           "(当前)L3回路正向有功电能",
                                       };

            //各自的数据标识符
            List<int> addrs = new List<int> { 0x150000, 0x290000, 0x3D0000 };
            // Each circuit is a standalone 4-byte BCD parameter with the same range and scale as
            // the total energy values.
            for (int i = 0; i < circuitCount; i++)
            {
                var peParam = new NumericalDataParam(addrs[i], 4, AccessAuthority.ReadOnly, 100, true)
                {
                    Min = 0,
                    Max = 999999.99,
                    DefaultValue = "0.00",
                    DispValue = "0.00",
                    Format = "%.2f",
                    Unit = "kWh",
                    GroupTypeName = groupName,
                    Uri = parentUri.CreateUriBasedSelf(peNames[i]),
                };
                res.Add(peParam);
            }
            return res;
        }

        /// <summary>
        /// 创建需量参数列表
        /// </summary>
        /// <param name="groupName">分组名称</param>
        /// <param name="parentUri">父级uri</param>
        /// <param name="num">数量</param>
        /// <param name="demand">需量字典集合</param>
        /// <returns>需量参数列表</returns>
        private List<DataParam> CreateDemandParam(string groupName, Uri parentUri, int num, Dictionary<int, string> demand)
        {
            List<DataParam> res = new List<DataParam>();
            List<string> peNames = new List<string>
                                       {
                                           "最大需量",       //0
                                           "最大需量发生时间(年)", //1
                                           "最大需量发生时间(月)", //2
                                           "最大需量发生时间(日)", //3
                                           "最大需量发生时间(时)", //4
                                           "最大需量发生时间(分)"}; //5

            string[] ratenum = new string[] { "总", "费率1", "费率2", "费率3", "费率4" };
            string[] demandSuffix = new string[] { "(当前){0}需量数据", "(上{0}结算日){1}需量数据" };

            // 0x28 is 40 bytes: five rates (total plus four fee rates) times 8 bytes each. Each
            // rate uses 3 bytes for the demand value and 5 bytes for its timestamp.
            int span = 0x28;
            // The outer loop is the settlement index and the inner loop is the demand kinds from
            // the XML. Each pair makes one group whose identifier is the kind's Addr plus i, so a
            // Count of 2 with two kinds gives four groups, ordered by index first.
            for (int i = 0; i < num; i++)
            {
                foreach (var kvp in demand)
                {
                    int indentifier = kvp.Key;
                    string name = kvp.Value;
                    //需量数据组名称，仿照：“（当前）组合无功1需量数据”
                    string demandGroupName = (i > 0) ? String.Format(demandSuffix[1], i, name) : String.Format(demandSuffix[0], name);
                    var dataGroup = new ByteMultiGroupDataParam(indentifier + i, span, AccessAuthority.ReadOnly, true)
                    {
                        GroupTypeName = groupName,
                        Uri = parentUri.CreateUriBasedSelf(demandGroupName)
                    };

                    int pos = 0;

                    //需量名称，仿照：“（当前）组合无功1总最大需量”
                    name = (i == 0) ? String.Format("(当前){0}", name) : String.Format("(上{0}结算日){1}", i, name);

                    for (int j = 0; j < ratenum.Length; j++)
                    {
                        // k restarts at 0 for each rate and steps through peNames. The six fields
                        // therefore take the value, year, month, day, hour and minute names in
                        // that order.
                        int k = 0;
                        string demandName = String.Format("{0}{1}{2}", name, ratenum[j], peNames[k++]);
                        //param-0 最大需量
                        var peParam = new NumericalDataParam(-1, 3, AccessAuthority.ReadOnly, 10000, true)
                        {
                            Min = 0,
                            Max = 99.9999,
                            DefaultValue = "0",
                            DispValue = "0",
                            Format = "%4f",
                            Unit = "kW",
                            GroupTypeName = groupName,
                            Uri = dataGroup.Uri.CreateUriBasedSelf(demandName),
                            HighBitDirection = true,
                        };
                        dataGroup.SubParams.Add(pos, new Dictionary<int, DataParam> { { 0, peParam } });
                        //这里注意次序
                        pos += 3;

                        //下一层，存放最大需量的时间
                        var times = new Dictionary<int, DataParam>();

                        demandName = String.Format("{0}{1}{2}", name, ratenum[j], peNames[k++]);
                        // The timestamp runs from the minute at pos up to the year at pos + 4. For
                        // rate 0 the value fills bytes 0 to 2, then minute 3, hour 4, day 5, month
                        // 6 and year 7.
                        times.Add(pos + 4, new NumericalDataParam(-1, 1, AccessAuthority.ReadOnly, 1, true)
                        {
                            Min = 0,
                            Max = 99,
                            DefaultValue = "0",
                            DispValue = "0",
                            Format = "%d",
                            GroupTypeName = groupName,
                            Uri = dataGroup.Uri.CreateUriBasedSelf(demandName),
                        });

                        demandName = String.Format("{0}{1}{2}", name, ratenum[j], peNames[k++]);
                        times.Add(pos + 3, new NumericalDataParam(-1, 1, AccessAuthority.ReadOnly, 1, true)
                        {
                            Min = 0,
                            Max = 12,
                            DefaultValue = "0",
                            DispValue = "0",
                            Format = "%d",
                            GroupTypeName = groupName,
                            Uri = dataGroup.Uri.CreateUriBasedSelf(demandName),
                        });

                        demandName = String.Format("{0}{1}{2}", name, ratenum[j], peNames[k++]);
                        times.Add(pos + 2, new NumericalDataParam(-1, 1, AccessAuthority.ReadOnly, 1, true)
                        {
                            Min = 0,
                            Max = 31,
                            DefaultValue = "0",
                            DispValue = "0",
                            Format = "%d",
                            GroupTypeName = groupName,
                            Uri = dataGroup.Uri.CreateUriBasedSelf(demandName),
                        });

                        demandName = String.Format("{0}{1}{2}", name, ratenum[j], peNames[k++]);
                        times.Add(pos + 1, new NumericalDataParam(-1, 1, AccessAuthority.ReadOnly, 1, true)
                        {
                            Min = 0,
                            Max = 23,
                            DefaultValue = "0",
                            DispValue = "0",
                            Format = "%d",
                            GroupTypeName = groupName,
                            Uri = dataGroup.Uri.CreateUriBasedSelf(demandName),
                        });

                        demandName = String.Format("{0}{1}{2}", name, ratenum[j], peNames[k++]);
                        times.Add(pos, new NumericalDataParam(-1, 1, AccessAuthority.ReadOnly, 1, true)
                        {
                            Min = 0,
                            Max = 59,
                            DefaultValue = "0",
                            DispValue = "0",
                            Format = "%d",
                            GroupTypeName = groupName,
                            Uri = dataGroup.Uri.CreateUriBasedSelf(demandName),
                        });

                        // The five time fields share one SubParams entry stored at the minute
                        // offset. Their inner keys are the offsets pos to pos + 4, while the value
                        // entry above uses inner key 0.
                        dataGroup.SubParams.Add(pos, times);

                        //最大需量大小及发生时间都要占位
                        //这里注意次序
                        pos += 5;
                    }

                    res.Add(dataGroup);
                }
            }
            // The flag is set only when at least one group was built. A Count of 0, or a Demand
            // element with no children, leaves it false.
            if (res.Count > 0)
                _hasDemand = true;
            return res;
        }

        /// <summary>
        /// 需量字典，标识符到名称
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private Dictionary<int, string> GetDemmandDict(XElement node)
        {
            // Maps each child's Addr, parsed as hexadecimal, to its Name. Dictionary.Add throws
            // ArgumentException on a repeated Addr, and Convert.ToInt32 throws FormatException
            // when Addr is not valid hexadecimal.
            Dictionary<int, string> res = new Dictionary<int, string>();

            foreach (XElement subnode in node.Elements())
            {
                string addr = XmlHelper.GetElementAttr(subnode, "Addr", "");
                string name = XmlHelper.GetElementAttr(subnode, "Name", "");
                res.Add(Convert.ToInt32(addr, 16), name);
            }
            return res;
        }
    }
}
