/*
 * Builds the list of control-command parameters for one configuration group, and the matching
 * "control" tree node. The private constructor fills a lookup from XML type keys to a pair of
 * (display name, command) resources, and GetInstance hands out the one static instance.
 * CreateDeviceParams walks the group element's children and reads each one's Type attribute. It
 * then calls a private factory that returns a CommandDataParam, which usually wraps an input
 * parameter (an enumeration, a number or a byte group) as its CommandParameter. Every Uri it
 * creates is derived from the single Control_Command root Uri, and CreateTreeNode adds that root
 * under the tree's root node if it is not already there.
 */
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.SupportPackage.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.DLT645Config
{
    /// <summary>
    /// 控制组命令参数创建器
    /// </summary>
    public class CommandCreator : IDeviceCreator
    {
        /// <summary>
        /// Maps an XML Type value to a pair: Item1 is the display name, used as both CommandName
        /// and Uri leaf, and Item2 is the control command resource. It is filled once in the
        /// constructor and only read afterwards. Every key that a dictionary-indexing case in
        /// CreateDeviceParams uses is added here.
        /// </summary>
        private Dictionary<string, Tuple<string, string>> _commandDictionary;
        /// <summary>
        /// Stamped onto GroupTypeName of every command and input parameter that the factories below
        /// create, except the learning enum parameters.
        /// </summary>
        private static string _groupName = "CommandParameter";
        /// <summary>
        /// 获取分组名
        /// </summary>
        public static string GroupName { get { return _groupName; } }
        /// <summary>
        /// 构造函数
        /// </summary>
        private CommandCreator()
        {
            (_commandDictionary = new Dictionary<string, Tuple<string, string>>())
                  .Add("Trip", new Tuple<string, string>(Properties.Resources.DLT645_Name_Trip, Properties.Resources.DLT645_Cmd_Trip));
            // Dictionary.Add throws on a duplicate key, so each Type key can be registered only
            // once in this constructor.
            _commandDictionary.Add("PermitClosing", new Tuple<string, string>(Properties.Resources.DLT645_Name_PermitClosing, Properties.Resources.DLT645_Cmd_ClosingPermit));
            _commandDictionary.Add("Closing", new Tuple<string, string>(Properties.Resources.DLT645_Name_Closing, Properties.Resources.DLT645_Cmd_Closing));
            _commandDictionary.Add("PowerProtection", new Tuple<string, string>(Properties.Resources.DLT645_Name_PowerProtection, Properties.Resources.DLT645_Cmd_PowerProtection));
            _commandDictionary.Add("ReleasePowerProtection", new Tuple<string, string>(Properties.Resources.DLT645_Name_ReleasePowerProtection, Properties.Resources.DLT645_Cmd_ReleasePowerProtection));
            _commandDictionary.Add("MeterClear", new Tuple<string, string>(Properties.Resources.DLT645_Name_MeterClear, Properties.Resources.DLT645_Cmd_MeterClear));
            _commandDictionary.Add("DemandClear", new Tuple<string, string>(Properties.Resources.DLT645_Name_DemandClear, Properties.Resources.DLT645_Cmd_DemandClear));
            _commandDictionary.Add("ElectricityBillsClear", new Tuple<string, string>(Properties.Resources.DLT645_Name_ElectricityBillsClear, Properties.Resources.DLT645_Cmd_ElectricityBillsClear));
            _commandDictionary.Add("ElectricityRecordClear", new Tuple<string, string>(Properties.Resources.DLT645_Name_ElectricityRecordClear, Properties.Resources.DLT645_Cmd_ElectricityRecordClear));
            _commandDictionary.Add("ElectricityBillsFreeze", new Tuple<string, string>(Properties.Resources.DLT645_Name_ElectricityBillsFreeze, Properties.Resources.DLT645_Cmd_ElectricityBillsFreeze));
            _commandDictionary.Add("ClearRemainMoney", new Tuple<string, string>(Properties.Resources.DLT645_Name_ClearRemainMoney, Properties.Resources.DLT645_Cmd_ClearRemainMoney));
            _commandDictionary.Add("ClearSoe", new Tuple<string, string>(Properties.Resources.DLT645_Name_ClearSoe, Properties.Resources.DLT645_Cmd_ClearSoe));
            _commandDictionary.Add("MultiOutPut", new Tuple<string, string>(Properties.Resources.DLT645_Name_MultiOutPut, Properties.Resources.DLT645_Cmd_MultiOutPut));
            _commandDictionary.Add("BroadMultiOutPut", new Tuple<string, string>(Properties.Resources.DLT645_Name_BroadMultiOutPut, Properties.Resources.DLT645_Cmd_BroadMultiOutPut));
        }

        /// <summary>
        /// The static readonly initializer runs the private constructor once, when the type is
        /// initialized, so the lookup is built a single time and shared by every caller.
        /// </summary>
        private static readonly CommandCreator _instance = new CommandCreator();

        /// <summary>
        /// 获取实例对象
        /// </summary>
        /// <returns></returns>
        public static CommandCreator GetInstance()
        {
            // Always returns the same instance, so the lookup dictionary is shared by all callers.
            return _instance;
        }

        /// <summary>
        /// 创建数据项
        /// </summary>
        /// <param name="groupElement">所属分组对应的XML元素</param>
        /// <param name="phaseCount">相数目</param>
        /// <param name="circuitCount">回路数目</param>
        /// <returns></returns>
        public List<DataParam> CreateDeviceParams(XElement groupElement, int phaseCount, int circuitCount)
        {
            // One element is added per recognised child element, except LearningFunctionEnabled,
            // which can add several; an empty group element yields an empty list.
            List<DataParam> retCommandDataParamList = new List<DataParam>();
            // The single root Uri that each factory extends with CreateUriBasedSelf, so all
            // commands in this list sit under the same parent.
            Uri uCommandDataParamCommand = new Uri(Properties.Resources.Control_Command);
            foreach (XElement item in groupElement.Elements())
            {
                // A child without a Type attribute reads as "", which, like any unrecognised
                // value, matches no case, so that child is skipped silently.
                string layer2Name = XmlHelper.GetElementAttr(item, "Type", "");
                switch (layer2Name)
                {
                    // Circuit commands: circuitCount decides whether the command gets a circuit
                    // selector or stays parameterless (see CreateCircuitCommand).
                    case "Trip":
                    case "PowerProtection":
                    case "PermitClosing":
                    case "Closing":
                    case "ReleasePowerProtection":
                        retCommandDataParamList.Add(CreateCircuitCommand(_groupName, uCommandDataParamCommand, circuitCount, _commandDictionary[layer2Name]));
                        break;
                    // Plain commands with no input parameter, built from the lookup pair.
                    case "MeterClear":
                    case "DemandClear":
                    case "ElectricityBillsClear":
                    case "ElectricityRecordClear":
                    case "ElectricityBillsFreeze":
                    case "ClearRemainMoney":
                    case "ClearSoe":
                        retCommandDataParamList.Add(CreateCommandWithoutParameter(_groupName, uCommandDataParamCommand, _commandDictionary[layer2Name]));
                        break;
                    case "Freeze"://定点冻结
                        retCommandDataParamList.Add(CreateFreezeCommand(_groupName, uCommandDataParamCommand));
                        break;
                    case "BaudrateModified"://通信速率
                        retCommandDataParamList.Add(CreateBaudrateModifiedCommand(_groupName, uCommandDataParamCommand));
                        break;
                    case "Password2Modified"://修改02级密码

                        retCommandDataParamList.Add(Create02PasswordModifiedCommand(_groupName, uCommandDataParamCommand));
                        break;
                    case "Password4Modified"://修改04级密码
                        retCommandDataParamList.Add(Create04PasswordModifiedCommand(_groupName, uCommandDataParamCommand));
                        break;
                    case "LearningFunctionEnabled"://学习功能起动设置
                        // Defaults: a missing LearnCount gives 0, which selects a free numeric
                        // input; a missing LearnCircuitCount gives 1, which yields one command
                        // without an "Ln" prefix.
                        int count = XmlHelper.GetElementAttrInt(item, "LearnCount", 0);
                        int lCircuitCount = XmlHelper.GetElementAttrInt(item, "LearnCircuitCount", 1);
                        // AddRange because one learning command is produced per circuit.
                        retCommandDataParamList.AddRange(CreateLearningFunctionEnabledCommand(_groupName, uCommandDataParamCommand, count, lCircuitCount));
                        break;
                    case "CustomLearningFunctionEnabled"://自定义学习功能起动设置
                        int lcount = XmlHelper.GetElementAttrInt(item, "LearnCount", 0);
                        // Addr must be a hexadecimal string, because the factory parses it with
                        // Convert.ToInt32(addr, 16).
                        string addr = XmlHelper.GetElementAttr(item, "Addr", "");
                        string name = XmlHelper.GetElementAttr(item, "Desc", "");
                        retCommandDataParamList.Add(CreateCustomLearningFunctionEnabledCommand(_groupName, uCommandDataParamCommand, lcount, addr, name));
                        break;
                    case "Recharge"://电费充值
                        retCommandDataParamList.Add(CreateRechargeCommand(_groupName, uCommandDataParamCommand));
                        break;
                    case "Refund"://退费
                        retCommandDataParamList.Add(CreateRefundCommand(_groupName, uCommandDataParamCommand));
                        break;
                    // MultiOutPut and BroadMultiOutPut go through the same factory and differ only
                    // in the lookup pair they pass.
                    case "MultiOutPut":
                        retCommandDataParamList.Add(CreateMultiOutPutCommand(_groupName, uCommandDataParamCommand, circuitCount, _commandDictionary[layer2Name]));
                        break;
                    case "BroadMultiOutPut":
                        retCommandDataParamList.Add(CreateMultiOutPutCommand(_groupName, uCommandDataParamCommand, circuitCount, _commandDictionary[layer2Name]));
                        break;
                }
            }
            return retCommandDataParamList;
        }

        /// <summary>
        /// 创建树节点
        /// </summary>
        /// <param name="groupElement">XML元素</param>
        /// <param name="rootNode">根节点</param>
        public void CreateTreeNode(XElement groupElement, ref TNode rootNode)
        {
            // The existence check by name keeps repeated calls for several groups from inserting a
            // second Control_Command node.
            if (!rootNode.ChildrenNodes.Exists((TNode o) => { return (o.Name == Properties.Resources.Control_Command); }))
            {
                TNode newTreeNode = new TNode(Properties.Resources.Control_Command, "", "", rootNode.Level + 1);
                newTreeNode.ConfigDispStyle = "";
                // The node is created with ConfigType "control" and an empty display style.
                newTreeNode.ConfigType = "control";
                rootNode.InsertNode(newTreeNode);
            }
        }

        /// <summary>
        /// 创建无参数命令
        /// </summary>
        /// <param name="parentUri">父级Uri</param>
        /// <param name="commandTuple">命令属性</param>
        /// <returns>命令</returns>
        private DataParam CreateCommandWithoutParameter(string groupName, Uri parentUri, Tuple<string, string> commandTuple)
        {
            // Commands with no input parameter leave CommandParameter unset; the lookup pair
            // supplies both the shown name and the command.
            CommandDataParam ret = new CommandDataParam(-1, 1, AccessAuthority.OPERATOR, false);
            ret.CommandName = commandTuple.Item1;
            ret.ControlCommand = commandTuple.Item2;
            ret.GroupTypeName = groupName;
            // The leaf Uri is the display name under the shared parent.
            ret.Uri = parentUri.CreateUriBasedSelf(commandTuple.Item1);
            return ret;
        }


        /// <summary>
        /// 修改波特率命令
        /// </summary>
        /// <param name="parentUri">父节点Uri</param>
        /// <returns></returns>
        private DataParam CreateBaudrateModifiedCommand(string groupName, Uri parentUri)
        {
            // The stored keys 4, 8, 16, 32 and 64 double as the listed rate doubles, and the text
            // is what is shown; for example, choosing "9600" stores key 32.
            EnumerableDataParam baudrateEnum = new EnumerableDataParam(0x04000703, 1, AccessAuthority.NONE, false);
            baudrateEnum.Candidates = new Dictionary<long, string>()
            {
                { 4L,"1200"},
                { 8L,"2400"},
                { 16L,"4800"},
                { 32L,"9600"},
                { 64L,"19200"},
            };
            baudrateEnum.GroupTypeName = groupName;
            baudrateEnum.Uri = parentUri.CreateUriBasedSelf(Properties.Resources.Comm_Bps + "(bps)");
            // The default and the displayed value are given as candidate text, not as a key, so
            // they must match one of the texts above exactly.
            baudrateEnum.DefaultValue = "9600";
            baudrateEnum.DispValue = "9600";


            // The outer command carries the baud-rate enumeration as its CommandParameter, so the
            // chosen value travels with the write command.
            CommandDataParam ret = new CommandDataParam(-1, 1, AccessAuthority.OPERATOR, false);
            ret.CommandName = Properties.Resources.Modify_Bps;
            ret.ControlCommand = Properties.Resources.DLT645_Cmd_WriteBaudrate;
            ret.GroupTypeName = groupName;
            ret.Uri = parentUri.CreateUriBasedSelf(Properties.Resources.Modify_Bps);
            ret.CommandParameter = baudrateEnum;
            return ret;
        }

        /// <summary>
        /// 修改02级密码
        /// </summary>
        /// <param name="parentUri">父级Uri</param>
        /// <returns></returns>
        private DataParam Create02PasswordModifiedCommand(string groupName, Uri parentUri)
        {
            // A four-byte numeric input limited to 0..99999999, which is at most eight decimal
            // digits. Create04PasswordModifiedCommand builds the same shape and differs only in
            // the first argument, the default and the resource names.
            NumericalDataParam pwdNum = new NumericalDataParam(0x04000C03, 4, AccessAuthority.OPERATOR, 1, true);
            pwdNum.Min = 0;
            pwdNum.Max = 99999999;
            pwdNum.DefaultValue = "2020202";
            pwdNum.DispValue = "2020202";
            pwdNum.Format = "%d";
            pwdNum.GroupTypeName = groupName;
            pwdNum.Uri = parentUri.CreateUriBasedSelf(Properties.Resources.Code02);

            CommandDataParam ret = new CommandDataParam(-1, 1, AccessAuthority.OPERATOR, false);
            // The command name and Uri leaf are the Modify and Code02 resources concatenated.
            ret.CommandName = Properties.Resources.Modify + Properties.Resources.Code02;
            ret.ControlCommand = Properties.Resources.DLT645_Cmd_Write02Pwd;
            ret.GroupTypeName = groupName;
            ret.Uri = parentUri.CreateUriBasedSelf(Properties.Resources.Modify + Properties.Resources.Code02);
            ret.CommandParameter = pwdNum;
            return ret;
        }

        /// <summary>
        /// 修改04级密码
        /// </summary>
        /// <param name="parentUri">父级Uri</param>
        /// <returns></returns>
        private DataParam Create04PasswordModifiedCommand(string groupName, Uri parentUri)
        {
            // Same shape as the 02-level password input; see Create02PasswordModifiedCommand.
            NumericalDataParam pwdNum = new NumericalDataParam(0x04000C05, 4, AccessAuthority.OPERATOR, 1, true);
            pwdNum.Min = 0;
            pwdNum.Max = 99999999;
            pwdNum.DefaultValue = "4040404";
            pwdNum.DispValue = "4040404";
            pwdNum.Format = "%d";
            pwdNum.GroupTypeName = groupName;
            pwdNum.Uri = parentUri.CreateUriBasedSelf(Properties.Resources.Code04);

            CommandDataParam ret = new CommandDataParam(-1, 1, AccessAuthority.OPERATOR, false);
            ret.CommandName = Properties.Resources.Modify + Properties.Resources.Code04;
            ret.ControlCommand = Properties.Resources.DLT645_Cmd_Write04Pwd;
            ret.GroupTypeName = groupName;
            ret.Uri = parentUri.CreateUriBasedSelf(Properties.Resources.Modify + Properties.Resources.Code04);
            ret.CommandParameter = pwdNum;
            return ret;
        }

        /// <summary>
        /// 定点冻结时间设置
        /// </summary>
        /// <param name="groupName">分组名</param>
        /// <param name="parentUri">父级Uri</param>
        /// <returns></returns>
        private DataParam CreateFreezeCommand(string groupName, Uri parentUri)
        {
            // A four-byte group holding four one-byte numeric fields, each 0..99 with default 99.
            // The fields are added in the order month, day, hour, minute, but under keys 3, 2, 1,
            // 0, so minute has the lowest key.
            ByteGroupDataParam freezeTimeParam = new ByteGroupDataParam(-1, 4, AccessAuthority.OPERATOR, true);
            freezeTimeParam.GroupTypeName = groupName;
            // The field Uris below are built from this group's Uri, so they nest one level beneath
            // it.
            freezeTimeParam.Uri = parentUri.CreateUriBasedSelf(Properties.Resources.Frozen_TimeSet);
            NumericalDataParam temp = new NumericalDataParam(-1, 1, AccessAuthority.OPERATOR, 1, true);
            temp.Min = 0;
            temp.Max = 99;
            temp.DefaultValue = "99";
            temp.DispValue = "99";
            temp.Format = "%d";
            temp.GroupTypeName = groupName;
            temp.Uri = freezeTimeParam.Uri.CreateUriBasedSelf(Properties.Resources.Month);
            freezeTimeParam.SubParams.Add(3, temp);
            NumericalDataParam temp1 = new NumericalDataParam(-1, 1, AccessAuthority.OPERATOR, 1, true);
            temp1.Min = 0;
            temp1.Max = 99;
            temp1.DefaultValue = "99";
            temp1.DispValue = "99";
            temp1.Format = "%d";
            temp1.GroupTypeName = groupName;
            temp1.Uri = freezeTimeParam.Uri.CreateUriBasedSelf(Properties.Resources.Day);
            freezeTimeParam.SubParams.Add(2, temp1);
            NumericalDataParam temp2 = new NumericalDataParam(-1, 1, AccessAuthority.OPERATOR, 1, true);
            temp2.Min = 0;
            temp2.Max = 99;
            temp2.DefaultValue = "99";
            temp2.DispValue = "99";
            temp2.Format = "%d";
            temp2.GroupTypeName = groupName;
            temp2.Uri = freezeTimeParam.Uri.CreateUriBasedSelf(Properties.Resources.Hour);
            freezeTimeParam.SubParams.Add(1, temp2);
            NumericalDataParam temp3 = new NumericalDataParam(-1, 1, AccessAuthority.OPERATOR, 1, true);
            temp3.Min = 0;
            temp3.Max = 99;
            temp3.DefaultValue = "99";
            temp3.DispValue = "99";
            temp3.Format = "%d";
            temp3.GroupTypeName = groupName;
            temp3.Uri = freezeTimeParam.Uri.CreateUriBasedSelf(Properties.Resources.Min);
            freezeTimeParam.SubParams.Add(0, temp3);

            // The freeze command carries the whole byte group as its parameter.
            CommandDataParam freezeNowCommand = new CommandDataParam(-1, 1, AccessAuthority.OPERATOR, false);
            freezeNowCommand.CommandName = Properties.Resources.Frozen;
            freezeNowCommand.ControlCommand = Properties.Resources.DLT645_Cmd_DevFreeze;
            freezeNowCommand.GroupTypeName = groupName;
            freezeNowCommand.Uri = parentUri.CreateUriBasedSelf(Properties.Resources.Frozen);
            freezeNowCommand.CommandParameter = freezeTimeParam;

            return freezeNowCommand;
        }

        /// <summary>
        /// 学习功能起动设置
        /// </summary>
        /// <param name="parentUri"></param>
        /// <returns></returns>
        private List<DataParam> CreateLearningFunctionEnabledCommand(string groupName, Uri parentUri, int count, int circuit)
        {
            List<DataParam> returnList = new List<DataParam>();
            // One command per circuit. The first constructor argument steps by 256 per circuit: m
            // = 0 gives 0x049F0102, m = 1 gives 0x049F0202, and m = 2 gives 0x049F0302.
            for (int m = 0; m < circuit; m++)
            {
                DataParam learnParam;
                // With count < 1 the input is a free number in 0..9999 with default 9901.
                // Otherwise it is an enumeration with count entries keyed 9901 up to 9900 + count;
                // for example, count 3 gives keys 9901, 9902 and 9903, labelled PermitPower1 to
                // PermitPower3.
                if (count < 1)
                {
                    NumericalDataParam numParam = new NumericalDataParam(0x049F0102 + 256 * m, 2, AccessAuthority.OPERATOR, 1, true);
                    numParam.Min = 0;
                    numParam.Max = 9999;
                    numParam.DefaultValue = "9901";
                    numParam.DispValue = "9901";
                    numParam.Format = "%d";
                    numParam.GroupTypeName = groupName;
                    // With a single circuit the names carry no prefix; with more, circuit m is
                    // prefixed "L" plus m + 1, so m = 1 gives "L2" followed by LearnParam.
                    numParam.Uri = parentUri.CreateUriBasedSelf(circuit == 1 ? Properties.Resources.LearnParam : string.Format("L{0}{1}", m + 1, Properties.Resources.LearnParam));
                    learnParam = numParam;
                }
                else
                {
                    Dictionary<long, string> dic = new Dictionary<long, string>();
                    for (int i = 0; i < count; i++)
                    {
                        dic.Add(9900 + i + 1, Properties.Resources.PermitPower + string.Format("{0}", i + 1));
                    }
                    EnumerableDataParam enumParam = new EnumerableDataParam(0x049F0102 + 256 * m, 2, AccessAuthority.OPERATOR, true);
                    enumParam.Candidates = dic;
                    // The default text PermitPower1 is the label of key 9901, the same value the
                    // numeric branch uses as its default.
                    enumParam.DefaultValue = Properties.Resources.PermitPower + "1";
                    enumParam.DispValue = Properties.Resources.PermitPower + "1";
                    enumParam.Remark = Properties.Resources.PermitPower + Properties.Resources.No_;
                    enumParam.Uri = parentUri.CreateUriBasedSelf(circuit == 1 ? Properties.Resources.LearnParam : string.Format("L{0}{1}", m + 1, Properties.Resources.LearnParam));
                    learnParam = enumParam;
                }



                CommandDataParam learnControl = new CommandDataParam(-1, 1, AccessAuthority.OPERATOR, true);
                learnControl.CommandName = circuit == 1 ? Properties.Resources.Start_LearnFunc : string.Format("L{0}{1}", m + 1, Properties.Resources.Start_LearnFunc);
                // With more than one circuit, the control command string itself gets the "Ln"
                // prefix, not only the displayed name.
                learnControl.ControlCommand = circuit == 1 ? Properties.Resources.DLT645_Cmd_LearningFunctionEnabled : string.Format("L{0}{1}", m + 1, Properties.Resources.DLT645_Cmd_LearningFunctionEnabled);
                learnControl.GroupTypeName = groupName;
                learnControl.Uri = parentUri.CreateUriBasedSelf(circuit == 1 ? Properties.Resources.Start_LearnFunc : string.Format("L{0}{1}", m + 1, Properties.Resources.Start_LearnFunc));
                learnControl.CommandParameter = learnParam;
                returnList.Add(learnControl);
            }

            return returnList;
        }

        private DataParam CreateCustomLearningFunctionEnabledCommand(string groupName, Uri parentUri, int count, string addr, string name)
        {
            DataParam learnParam;
            // Parses Addr as base 16; for example, "1A" gives 26. A value that is not hexadecimal
            // makes Convert.ToInt32 throw, which ends the whole CreateDeviceParams call.
            var jaddr = Convert.ToInt32(addr, 16);
            // Builds the same two input shapes as CreateLearningFunctionEnabledCommand, but for
            // one caller-supplied address, and uses the caller's name for the command name and
            // both Uris.
            if (count < 1)
            {
                NumericalDataParam numParam = new NumericalDataParam(jaddr, 2, AccessAuthority.OPERATOR, 1, true);
                numParam.Min = 0;
                numParam.Max = 9999;
                numParam.DefaultValue = "9901";
                numParam.DispValue = "9901";
                numParam.Format = "%d";
                numParam.GroupTypeName = groupName;
                numParam.Uri = parentUri.CreateUriBasedSelf(name);
                learnParam = numParam;
            }
            else
            {
                Dictionary<long, string> dic = new Dictionary<long, string>();
                for (int i = 0; i < count; i++)
                {
                    dic.Add(9900 + i + 1, Properties.Resources.PermitPower + string.Format("{0}", i + 1));
                }
                EnumerableDataParam enumParam = new EnumerableDataParam(jaddr, 2, AccessAuthority.OPERATOR, true);
                enumParam.Candidates = dic;
                enumParam.DefaultValue = Properties.Resources.PermitPower + "1";
                enumParam.DispValue = Properties.Resources.PermitPower + "1";
                enumParam.Remark = Properties.Resources.PermitPower + Properties.Resources.No_;
                enumParam.Uri = parentUri.CreateUriBasedSelf(name);
                learnParam = enumParam;
            }



            CommandDataParam learnControl = new CommandDataParam(-1, 1, AccessAuthority.OPERATOR, true);
            learnControl.CommandName = name;
            learnControl.ControlCommand = Properties.Resources.DLT645_Cmd_CustomLearningFunctionEnabled;
            learnControl.GroupTypeName = groupName;
            learnControl.Uri = parentUri.CreateUriBasedSelf(name);
            learnControl.CommandParameter = learnParam;
            return learnControl;
        }

        /// <summary>
        /// 创建回路命令
        /// </summary>
        /// <param name="parentUri">父级Uri</param>
        /// <returns>回路命令</returns>
        private DataParam CreateCircuitCommand(string groupName, Uri parentUri, int circuitCount, Tuple<string, string> commandTuple)
        {
            // Zero or one circuit gives the plain parameterless command from
            // CreateCommandWithoutParameter.
            if (circuitCount <= 1)
            {
                return CreateCommandWithoutParameter(groupName, parentUri, commandTuple);
            }
            // Key 0 means all circuits and keys 1..n mean L1..Ln; for example, circuitCount 3
            // gives {0: All_Current, 1: L1, 2: L2, 3: L3}, each label followed by Current_.
            Dictionary<long, string> candidates = new Dictionary<long, string>();
            candidates.Add(0, Properties.Resources.All_Current);
            for (int i = 0; i < circuitCount; i++)
            {
                candidates.Add(i + 1, string.Format("L{0}", i + 1) + Properties.Resources.Current_);
            }

            EnumerableDataParam loop = new EnumerableDataParam(-1, 1, AccessAuthority.OPERATOR, true);
            loop.Candidates = candidates;
            loop.GroupTypeName = groupName;
            loop.Uri = parentUri.CreateUriBasedSelf(commandTuple.Item1);
            // The default selection is the all-circuits entry (key 0).
            loop.DefaultValue = Properties.Resources.All_Current;
            loop.DispValue = Properties.Resources.All_Current;
            loop.Remark = Properties.Resources.Operate_Current;


            CommandDataParam breakDev = new CommandDataParam(-1, 1, AccessAuthority.OPERATOR, false);
            breakDev.CommandName = commandTuple.Item1;
            breakDev.ControlCommand = commandTuple.Item2;
            breakDev.GroupTypeName = groupName;
            breakDev.Uri = parentUri.CreateUriBasedSelf(commandTuple.Item1);
            breakDev.CommandParameter = loop;
            return breakDev;
        }

        /// <summary>
        /// 充值
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="parentUri"></param>
        /// <returns></returns>
        private DataParam CreateRechargeCommand(string groupName, Uri parentUri)
        {
            // The amount is entered with two decimals, up to 999999.99, and starts at 0.
            // CreateRefundCommand builds the same input but passes a fixed first argument and true
            // as its last argument.
            NumericalDataParam inputMoney = new NumericalDataParam(-1, 4, AccessAuthority.OPERATOR, 100, false);
            inputMoney.Min = 0;
            inputMoney.Max = 999999.99;
            inputMoney.DefaultValue = "0";
            inputMoney.DispValue = "0";
            inputMoney.Format = "%.2f";
            inputMoney.GroupTypeName = groupName;
            inputMoney.Uri = parentUri.CreateUriBasedSelf(Properties.Resources.Recharge_Money);
            // Unlike the other commands, this uses the five-argument constructor with length 4.
            CommandDataParam breakDev = new CommandDataParam(-1, 4, AccessAuthority.OPERATOR, true, false);
            breakDev.CommandName = Properties.Resources.Recharge_Command;
            breakDev.ControlCommand = Properties.Resources.DLT645_Cmd_Recharge;
            breakDev.GroupTypeName = groupName;
            breakDev.Uri = parentUri.CreateUriBasedSelf(Properties.Resources.Recharge_Command);
            breakDev.CommandParameter = inputMoney;
            return breakDev;
        }

        /// <summary>
        /// 退费
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="parentUri"></param>
        /// <returns></returns>
        private DataParam CreateRefundCommand(string groupName, Uri parentUri)
        {
            // Same amount input as the recharge command, apart from the first and last constructor
            // arguments.
            NumericalDataParam inputMoney = new NumericalDataParam(0x04001006, 4, AccessAuthority.OPERATOR, 100, true);
            inputMoney.Min = 0;
            inputMoney.Max = 999999.99;
            inputMoney.DefaultValue = "0";
            inputMoney.DispValue = "0";
            inputMoney.Format = "%.2f";
            inputMoney.GroupTypeName = groupName;
            inputMoney.Uri = parentUri.CreateUriBasedSelf(Properties.Resources.Refund_Money);
            CommandDataParam breakDev = new CommandDataParam(-1, 4, AccessAuthority.OPERATOR, true, false);
            breakDev.CommandName = Properties.Resources.Refund_Command;
            breakDev.ControlCommand = Properties.Resources.DLT645_Cmd_Refund;
            breakDev.GroupTypeName = groupName;
            breakDev.Uri = parentUri.CreateUriBasedSelf(Properties.Resources.Refund_Command);
            breakDev.CommandParameter = inputMoney;
            return breakDev;
        }

        /// <summary>
        /// 万能输出
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="parentUri"></param>
        /// <returns></returns>
        private DataParam CreateMultiOutPutCommand(string groupName, Uri parentUri, int circuitCount, Tuple<string, string> commandTuple)
        {

            // Six literal signal labels; the label at index i gets key 80 + i + 1, so the first is
            // 81 and the last is 86.
            Dictionary<long, string> pulseDic = new Dictionary<long, string>();
            string[] arr = new string[] { "正向有功电能脉冲", "反向有功电能脉冲", "总有功电能脉冲", "正向无功电能脉冲", "反向无功电能脉冲", "总无功电能脉冲" };
            for (int i = 0; i < arr.Length; i++)
            {
                pulseDic.Add(80 + i + 1, arr[i]);
            }

            EnumerableDataParam data1 = new EnumerableDataParam(-1, 1, AccessAuthority.OPERATOR, true);
            data1.Candidates = pulseDic;
            data1.GroupTypeName = groupName;
            data1.Uri = parentUri.CreateUriBasedSelf(commandTuple.Item1);
            // The default is the third label's text, which corresponds to key 83.
            data1.DefaultValue = "总有功电能脉冲";
            data1.DispValue = "总有功电能脉冲";
            data1.Remark = "信号类别";


            CommandDataParam breakDev = new CommandDataParam(-1, 1, AccessAuthority.OPERATOR, false);
            breakDev.CommandName = commandTuple.Item1;
            breakDev.ControlCommand = commandTuple.Item2;
            breakDev.GroupTypeName = groupName;
            breakDev.Uri = parentUri.CreateUriBasedSelf(commandTuple.Item1);
            breakDev.CommandParameter = data1;
            return breakDev;
        }
    }
}
