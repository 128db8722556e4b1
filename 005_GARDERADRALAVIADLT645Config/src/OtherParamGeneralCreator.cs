/*
 * Turns the child elements of an XML group into a flat list of meter data parameters, and adds the
 * matching branch of a settings tree. CreateDeviceParams reads each child's "Type" attribute and
 * hands it to one private builder. Each builder sets the parameter's fields, its candidate labels
 * and any keyed sub-parameters, and places it under one of six URI sections. CreateTreeNode builds
 * a tree whose section nodes mirror those URIs. Both methods take their section names from the
 * same resources and the three string fields, so the parameter paths and the tree nodes line up.
 */
using System;
using System.Collections.Generic;
using System.Text;
using GARDERA.DRALAVIA.DLT645Config.Properties;
using System.Xml.Linq;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.SupportPackage.Interface;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.DLT645Config
{
	/// <summary>
	/// Stateless singleton. Every builder creates new objects on each call, so the single shared
	/// instance holds no state between calls apart from the fixed name strings.
	/// </summary>
	public class OtherParamGeneralCreator : IDeviceCreator
	{
		#region Self Define

		/// <summary>
		/// Built once, the first time the type is used. The constructor is private, so GetInstance
		/// is the only way to reach a creator.
		/// </summary>
		private static readonly OtherParamGeneralCreator _instance = new OtherParamGeneralCreator();

		public static OtherParamGeneralCreator GetInstance()
		{
			return _instance;
		}

		/// <summary>
		/// Every parameter built here gets this value as its GroupTypeName, because
		/// CreateDeviceParams passes it into each builder.
		/// </summary>
		private static string _groupName = "OtherParameter";

		public static string GroupName { get { return _groupName; } }

		private OtherParamGeneralCreator()
		{
		}
		#endregion

		/// <summary>
		/// These three section names are used twice: as URI segments in CreateDeviceParams and as
		/// node names in CreateTreeNode. Changing one of them renames both the path and the node
		/// together.
		/// </summary>
		private static string SoftConfigUri = "软件配置参数";
		private static string CommUri = "通信参数";
		private string TimeUri = "时间参数";

		/// <summary>
		/// Returns the parameters in the same order as the group's child elements. An element whose
		/// Type matches no case adds nothing, and a Type that appears twice adds its parameters
		/// twice. phaseCount is passed only to the current reverse flags and circuitCount only to
		/// status word 2.
		/// </summary>
		public List<DataParam> CreateDeviceParams(XElement groupElement, int phaseCount, int circuitCount)
		{
			List<DataParam> list = new List<DataParam>();

			// The root path is Param_Setting then Other_Param. The six section URIs below hang
			// directly off it, matching the six child nodes that CreateTreeNode puts under the
			// Other_Param node.
			Uri parentUri = new Uri(Resources.Param_Setting).CreateUriBasedSelf(Resources.Other_Param);

			Uri currentUri = parentUri.CreateUriBasedSelf(Resources.Other_Dev_Param);
			Uri devSetUri = parentUri.CreateUriBasedSelf(Resources.Dev_Info_Param);
			Uri _4GSetUri = parentUri.CreateUriBasedSelf(Resources.G4_Comm_Param);
			Uri softConfigUri = parentUri.CreateUriBasedSelf(SoftConfigUri);
			Uri timeUri = parentUri.CreateUriBasedSelf(TimeUri);
			Uri commUri = parentUri.CreateUriBasedSelf(CommUri);

			string elementType;
			// elementType is read again for every element. An element without a "Type" attribute
			// gets no special handling beyond what XmlHelper returns, and simply falls through to
			// default if that value matches no case.
			foreach (var tmpEle in groupElement.Elements())
			{
				elementType = XmlHelper.GetElementAttr(tmpEle, "Type");
				switch (elementType)
				{
					case "DeviceDate":
						list.AddRange(CreateDeviceDate(_groupName, timeUri));
						break;
					case "CommunicateAddress":
						// One element gives two parameters with the same identifier: one in the
						// device info section and one in the communication section.
						list.Add(CreateCommunicateAddress(_groupName, devSetUri));
						list.Add(CreateCommunicateAddress(_groupName, commUri));
						break;
					case "MeterNumber":
						list.Add(CreateMeterNumber(_groupName, devSetUri));
						break;
					case "ClientCode":
						list.Add(CreateClientCode(_groupName, devSetUri));
						break;
					case "MeterStatus3":
						// Identity authentication is kept unless the attribute is exactly "False".
						// A missing attribute, an empty value, "false" or any other text all leave
						// it on.
						string hasIdentityAuthentication = XmlHelper.GetElementAttr(tmpEle, "hasIdentityAuthentication");
						var hasIdentity = true;
						if (!String.IsNullOrEmpty(hasIdentityAuthentication))
						{
							hasIdentity = hasIdentityAuthentication.Equals("False") ? false : true;
						}
						list.Add(CreateMeterStatus3(_groupName, currentUri, hasIdentity));
						break;
					case "MeterStatus2":
						list.Add(CreateMeterStatus2(_groupName, currentUri, circuitCount));
						break;
					case "CommunicateRate":
						list.Add(CreateCommunicateRate(_groupName, commUri));
						break;
					case "FirstSettlementDayMonthly":
						list.Add(CreateFirstSettlementDayMonthly(_groupName, currentUri));
						break;
					case "CurrentFee":
						list.Add(CreateCurrentFee(_groupName, currentUri));
						break;
					case "SoftwareConfiguration":
						// The integer picks the layout in CreateSoftwareConfiguration: 0 gives the
						// two-field version, and any other value adds the protocol field.
						Int32 softwareProtocol = XmlHelper.GetElementAttrInt(tmpEle, "SoftwareProtocol");
						list.Add(CreateSoftwareConfiguration(_groupName, softConfigUri, softwareProtocol));
						break;
					case "MeterModel":
						list.Add(CreateMeterModel(_groupName, currentUri));
						break;
					case "SoftwareVersion":
						list.Add(CreateSoftwareVersion(_groupName, currentUri));
						break;
					case "SystemUserCount":
						list.Add(CreateSystemUserCount(_groupName, currentUri));
						break;
					case "LoadType":
						list.Add(CreateLoadType(_groupName, currentUri));
						break;
					case "CellularParam":
						list.AddRange(CreateCellularParam(_groupName, _4GSetUri));
						break;
					case "CurrentReverseFlag":
						// May return between zero and three parameters, one per phase, depending
						// on phaseCount.
						list.AddRange(CreateCurrentReverseFlag(_groupName, currentUri, phaseCount));
						break;
					case "DOActionMode":
						list.Add(CreateDoActionMode(_groupName, currentUri));
						break;
					case "FronzenEigenvalue":
						// 0 builds the full eight-bit freeze words; any other value builds one-bit
						// words. See CreateFrozenEigenvalue.
						int hasOneParam = XmlHelper.GetElementAttrInt(tmpEle, "hasOneParam"); ;
						list.AddRange(CreateFrozenEigenvalue(_groupName, currentUri, hasOneParam));
						break;
					case "CtRatioSetting":
						// Only the value 1 makes the CT ratio writable; every other value,
						// including 0, builds it read-only.
						Int32 canWriteCt = XmlHelper.GetElementAttrInt(tmpEle, "canWrite");
						var isCanWriteCt = canWriteCt == 1;
						list.Add(CreatePtCtParam(_groupName, currentUri, 1, isCanWriteCt));
						break;
					case "PtRatioSetting":
						Int32 canWritePt = XmlHelper.GetElementAttrInt(tmpEle, "canWrite");
						var isCanWritePt = canWritePt == 1;

						// The literal 2 selects the PT branch of CreatePtCtParam. Any value other
						// than 1 would select the same branch.
						list.Add(CreatePtCtParam(_groupName, currentUri, 2, isCanWritePt));
						break;
					case "AparentPowerMethod":
						list.Add(CreateAparentPowerMethod(_groupName, currentUri));
						break;
					case "DeviceSelfCheckState":
						// Bit mask that selects which self-check conditions become sub-parameters.
						// Out-of-range values are widened inside CreateDeviceSelfCheckState.
						Int32 stateFlag = XmlHelper.GetElementAttrInt(tmpEle, "stateFlag");
						list.Add(CreateDeviceSelfCheckState(_groupName, currentUri, stateFlag));
						break;
					// Unknown types are skipped without error, so new XML types add nothing until
					// a case is written for them here.
					default:
						break;
				}
			}

			return list;
		}

		/// <summary>
		/// Adds the Param_Setting node only if the root has no child with that name, so repeated
		/// calls share one settings node. The Other_Param group itself is not looked up first, so
		/// each call inserts another group with its six sections.
		/// </summary>
		public void CreateTreeNode(XElement groupElement, ref TNode rootNode)
		{
			//增加参数设置总节点
			if (!rootNode.ChildrenNodes.Exists(o => o.Name == Resources.Param_Setting))
			{
				// The new node sits one level below the root. Find on the next line then always
				// succeeds, whether the node was just inserted or already existed.
				TNode newNode = new TNode(Resources.Param_Setting, "", "", rootNode.Level + 1);
				rootNode.InsertNode(newNode);
			}

			//找到参数设置总节点
			TNode settingParentNode = rootNode.ChildrenNodes.Find(o => o.Name == Resources.Param_Setting);

			// Levels are counted from the parent, so the group is settings level + 1 and its six
			// sections are one level deeper again.
			TNode paramGroupNode = new TNode(Resources.Other_Param, "", "", settingParentNode.Level + 1);

			TNode nodeType13 = new TNode(Resources.Other_Dev_Param, "", "", paramGroupNode.Level + 1);
			nodeType13.ConfigDispStyle = "Datagrid";
			nodeType13.ConfigType = "Parameter";

			TNode nodeType14 = new TNode(Resources.Dev_Info_Param, "", "", paramGroupNode.Level + 1);
			// Only the device info, time and communication sections carry the "commparam"
			// attribute; the other three leave it unset.
			nodeType14.Attribute = "commparam";
			nodeType14.ConfigDispStyle = "Datagrid";
			nodeType14.ConfigType = "Parameter";

			TNode nodeType17 = new TNode(Resources.G4_Comm_Param, "", "", paramGroupNode.Level + 1);
			nodeType17.ConfigDispStyle = "Datagrid";
			nodeType17.ConfigType = "Parameter";

			TNode softConfigNode = new TNode(SoftConfigUri, "", "", paramGroupNode.Level + 1);
			softConfigNode.ConfigDispStyle = "Datagrid";
			softConfigNode.ConfigType = "Parameter";

			TNode timeParamNode = new TNode(TimeUri, "", "", paramGroupNode.Level + 1);
			timeParamNode.ConfigDispStyle = "Datagrid";
			timeParamNode.ConfigType = "Parameter";
			timeParamNode.Attribute = "commparam";

			TNode communParamNode = new TNode(CommUri, "", "", paramGroupNode.Level + 1);
			communParamNode.ConfigDispStyle = "Datagrid";
			communParamNode.ConfigType = "Parameter";
			communParamNode.Attribute = "commparam";

			// Insertion order fixes the order of the sections under the group: device, device
			// info, 4G, software config, time, communication.
			paramGroupNode.InsertNode(nodeType13);
			paramGroupNode.InsertNode(nodeType14);
			paramGroupNode.InsertNode(nodeType17);
			paramGroupNode.InsertNode(softConfigNode);
			paramGroupNode.InsertNode(timeParamNode);
			paramGroupNode.InsertNode(communParamNode);

			// The group is attached to the settings node only after all six children are in place.
			settingParentNode.InsertNode(paramGroupNode);
		}

		/// <summary>
		/// Returns two grouped parameters, date then time. Each one is split into numeric fields
		/// keyed by their slot in the group.
		/// </summary>
		private List<DataParam> CreateDeviceDate(string groupName, Uri parentUri)
		{
			List<DataParam> list = new List<DataParam>();

			//设备日期
			ByteGroupDataParam devDateGDP = new ByteGroupDataParam(0x04000101, 4, AccessAuthority.ReadWrite, true);
			devDateGDP.GroupTypeName = groupName;
			devDateGDP.Uri = parentUri.CreateUriBasedSelf(Resources.Dev_Date);

			// Year is a 0–37 offset and not a full year, shown with "%d". All fields here use -1
			// as the first constructor argument, while the enclosing group carries the real
			// identifier.
			NumericalDataParam yearNDP = new NumericalDataParam(-1, 1, 0, 1, true);
			yearNDP.Min = 0;
			yearNDP.Max = 37;
			yearNDP.DefaultValue = "0";
			yearNDP.DispValue = "0";
			yearNDP.Format = "%d";
			yearNDP.GroupTypeName = groupName;
			yearNDP.Uri = devDateGDP.Uri.CreateUriBasedSelf(Resources.Date_Year);
			// Date keys run week 0, day 1, month 2, year 3. The week is added further down, after
			// the group is already in the list.
			devDateGDP.SubParams.Add(3, yearNDP);

			NumericalDataParam monthNDP = new NumericalDataParam(-1, 1, 0, 1, true);
			monthNDP.Min = 1;
			monthNDP.Max = 12;
			monthNDP.DefaultValue = "1";
			monthNDP.DispValue = "1";
			monthNDP.Format = "%d";
			monthNDP.GroupTypeName = groupName;
			monthNDP.Uri = devDateGDP.Uri.CreateUriBasedSelf(Resources.Date_Month);
			devDateGDP.SubParams.Add(2, monthNDP);

			NumericalDataParam dayNDP = new NumericalDataParam(-1, 1, 0, 1, true);
			dayNDP.Min = 1;
			dayNDP.Max = 31;
			dayNDP.DefaultValue = "1";
			dayNDP.DispValue = "1";
			dayNDP.Format = "%d";
			dayNDP.GroupTypeName = groupName;
			dayNDP.Uri = devDateGDP.Uri.CreateUriBasedSelf(Resources.Date_Day);
			devDateGDP.SubParams.Add(1, dayNDP);

			list.Add(devDateGDP);

			NumericalDataParam weekNDP = new NumericalDataParam(-1, 1, 0, 1, true);
			weekNDP.Min = 0;
			weekNDP.Max = 6;
			weekNDP.DefaultValue = "0";
			weekNDP.DispValue = "0";
			weekNDP.Format = "%d";
			weekNDP.GroupTypeName = groupName;
			weekNDP.Uri = devDateGDP.Uri.CreateUriBasedSelf(Resources.Date_Week);
			// Completes the date group at key 0 with a weekday value from 0 to 6.
			devDateGDP.SubParams.Add(0, weekNDP);

			//设备时间
			ByteGroupDataParam devTimeGDP = new ByteGroupDataParam(0x04000102, 3, AccessAuthority.ReadWrite, true);
			// The time group has three slots: second 0, minute 1, hour 2.
			devTimeGDP.GroupTypeName = groupName;
			devTimeGDP.Uri = parentUri.CreateUriBasedSelf(Resources.Dev_Time);

			// Hour range 0–23 and minute and second 0–59 are enforced only through Min/Max.
			NumericalDataParam hourNDP = new NumericalDataParam(-1, 1, 0, 1, true);
			hourNDP.Min = 0;
			hourNDP.Max = 23;
			hourNDP.DefaultValue = "0";
			hourNDP.DispValue = "0";
			hourNDP.Format = "%d";
			hourNDP.GroupTypeName = groupName;
			hourNDP.Uri = devTimeGDP.Uri.CreateUriBasedSelf(Resources.Date_Hour);
			devTimeGDP.SubParams.Add(2, hourNDP);

			NumericalDataParam minuteNDP = new NumericalDataParam(-1, 1, 0, 1, true);
			minuteNDP.Min = 0;
			minuteNDP.Max = 59;
			minuteNDP.DefaultValue = "0";
			minuteNDP.DispValue = "0";
			minuteNDP.Format = "%d";
			minuteNDP.GroupTypeName = groupName;
			minuteNDP.Uri = devTimeGDP.Uri.CreateUriBasedSelf(Resources.Date_Min);
			devTimeGDP.SubParams.Add(1, minuteNDP);

			NumericalDataParam secondNDP = new NumericalDataParam(-1, 1, 0, 1, true);
			secondNDP.Min = 0;
			secondNDP.Max = 59;
			secondNDP.DefaultValue = "0";
			secondNDP.DispValue = "0";
			secondNDP.Format = "%d";
			secondNDP.GroupTypeName = groupName;
			secondNDP.Uri = devTimeGDP.Uri.CreateUriBasedSelf(Resources.Date_Sec);
			devTimeGDP.SubParams.Add(0, secondNDP);

			list.Add(devTimeGDP);

			return list;
		}

		/// <summary>
		/// Shared by the device info and communication sections, so both entries have the same
		/// identifier, range and default.
		/// </summary>
		private DataParam CreateCommunicateAddress(string groupName, Uri parentUri)
		{
			//通信地址
			NumericalDataParam addressNDP = new NumericalDataParam(0x04000401, 6, 0, 1, true);
			addressNDP.Min = 0;
			// Twelve nines, so twelve decimal digits fit. The default 1505250001 is well inside
			// this range.
			addressNDP.Max = 999999999999;
			addressNDP.DefaultValue = "1505250001";
			addressNDP.DispValue = "1505250001";
			addressNDP.Format = "%d";
			addressNDP.GroupTypeName = groupName;
			addressNDP.Uri = parentUri.CreateUriBasedSelf(Resources.Comm_Addr);
			return addressNDP;
		}

		/// <summary>
		/// Same shape as the communication address (width 6, 0–999999999999, same default), but
		/// with its own identifier and name.
		/// </summary>
		private DataParam CreateMeterNumber(string groupName, Uri parentUri)
		{
			NumericalDataParam addressNDP = new NumericalDataParam(0x04000402, 6, 0, 1, true);
			addressNDP.Min = 0;
			addressNDP.Max = 999999999999;
			addressNDP.DefaultValue = "1505250001";
			addressNDP.DispValue = "1505250001";
			addressNDP.Format = "%d";
			addressNDP.GroupTypeName = groupName;
			addressNDP.Uri = parentUri.CreateUriBasedSelf(Resources.Dev_T_ID);
			return addressNDP;
		}

		/// <summary>
		/// Same numeric shape again, with its own identifier 0x0400040E and the Client_Code name.
		/// </summary>
		private DataParam CreateClientCode(string groupName, Uri parentUri)
		{
			NumericalDataParam addressNDP = new NumericalDataParam(0x0400040E, 6, 0, 1, true);
			addressNDP.Min = 0;
			addressNDP.Max = 999999999999;
			addressNDP.DefaultValue = "1505250001";
			addressNDP.DispValue = "1505250001";
			addressNDP.Format = "%d";
			addressNDP.GroupTypeName = groupName;
			addressNDP.Uri = parentUri.CreateUriBasedSelf(Resources.Client_Code);
			return addressNDP;
		}

		/// <summary>
		/// Read-only bit group. Each status field is a sub-parameter keyed by bit position: 0, 4,
		/// 5, 6, 7, 8, 10 and 12, plus 13 when identity authentication is enabled. Bits not listed
		/// get no sub-parameter.
		/// </summary>
		private DataParam CreateMeterStatus3(string groupName, Uri parentUri, bool hasIdentityAuthentication = true)
		{
			BitGroupDataParam keySwitchStateBGDP = new BitGroupDataParam(0x04000503, 2, AccessAuthority.ReadOnly, false);
			keySwitchStateBGDP.GroupTypeName = groupName;
			keySwitchStateBGDP.Uri = parentUri.CreateUriBasedSelf(Resources.Dev_Run_State3);

			//巡检第1套/第2套费率方案
			EnumerableDataParam currentKeySwitchStateEDP = new EnumerableDataParam(-1, 1, AccessAuthority.ReadOnly, true);
			// Two-state fields map 0 and 1 to resource labels. The default shown is the 0 label
			// unless DispValue is set to something else below.
			currentKeySwitchStateEDP.Candidates.Add(0x0, Resources.First_Kit);
			currentKeySwitchStateEDP.Candidates.Add(0x1, Resources.Sec_Kit);

			currentKeySwitchStateEDP.GroupTypeName = groupName;
			currentKeySwitchStateEDP.Uri = keySwitchStateBGDP.Uri.CreateUriBasedSelf(Resources.Current_Hour_Range);
			currentKeySwitchStateEDP.DefaultValue = Resources.First_Kit;
			currentKeySwitchStateEDP.DispValue = Resources.First_Kit;
			keySwitchStateBGDP.SubParams.Add(0, currentKeySwitchStateEDP);

			//巡检继电器状态,可通/断
			EnumerableDataParam relayStatusEDP = new EnumerableDataParam(-1, 1, AccessAuthority.ReadOnly, true);
			relayStatusEDP.Candidates.Add(0x0, Resources.CanGo);
			relayStatusEDP.Candidates.Add(0x1, Resources.CantGo);

			relayStatusEDP.GroupTypeName = groupName;
			relayStatusEDP.Uri = keySwitchStateBGDP.Uri.CreateUriBasedSelf(Resources.Relay_Status);
			relayStatusEDP.DefaultValue = Resources.CanGo;
			relayStatusEDP.DispValue = Resources.CantGo;
			keySwitchStateBGDP.SubParams.Add(4, relayStatusEDP);

			//巡检第1套/第2套阶梯表切换状态
			EnumerableDataParam currentRunTimeEDP = new EnumerableDataParam(-1, 1, AccessAuthority.ReadOnly, true);
			currentRunTimeEDP.Candidates.Add(0x0, Resources.First_Kit);
			currentRunTimeEDP.Candidates.Add(0x1, Resources.Sec_Kit);

			currentRunTimeEDP.GroupTypeName = groupName;
			currentRunTimeEDP.Uri = keySwitchStateBGDP.Uri.CreateUriBasedSelf(Resources.Current_RunTime);
			currentRunTimeEDP.DefaultValue = Resources.First_Kit;
			currentRunTimeEDP.DispValue = Resources.First_Kit;
			keySwitchStateBGDP.SubParams.Add(5, currentRunTimeEDP);

			//巡检继电器命令,可通/断
			EnumerableDataParam relayStatusCommandEDP = new EnumerableDataParam(-1, 1, AccessAuthority.ReadOnly, true);
			relayStatusCommandEDP.Candidates.Add(0x0, Resources.CanGo);
			relayStatusCommandEDP.Candidates.Add(0x1, Resources.CantGo);

			relayStatusCommandEDP.GroupTypeName = groupName;
			relayStatusCommandEDP.Uri = keySwitchStateBGDP.Uri.CreateUriBasedSelf(Resources.Relay_Command);
			relayStatusCommandEDP.DefaultValue = Resources.CanGo;
			relayStatusCommandEDP.DispValue = Resources.CanGo;
			keySwitchStateBGDP.SubParams.Add(6, relayStatusCommandEDP);

			//巡检预跳闸告警,有/无
			EnumerableDataParam preLockAlarmEDP = new EnumerableDataParam(-1, 1, AccessAuthority.ReadOnly, true);
			preLockAlarmEDP.Candidates.Add(0x0, Resources.HasNot);
			preLockAlarmEDP.Candidates.Add(0x1, Resources.Has);

			preLockAlarmEDP.GroupTypeName = groupName;
			preLockAlarmEDP.Uri = keySwitchStateBGDP.Uri.CreateUriBasedSelf(Resources.Pre_Lock_Alarm);
			preLockAlarmEDP.DefaultValue = Resources.HasNot;
			preLockAlarmEDP.DispValue = Resources.HasNot;
			keySwitchStateBGDP.SubParams.Add(7, preLockAlarmEDP);

			//巡检预付费器件使用状态,无/预1/预2
			EnumerableDataParam preDevCmdEDP = new EnumerableDataParam(-1, 2, AccessAuthority.ReadOnly, true);
			// This field alone uses 2 as its second constructor argument and has three candidates
			// (0, 1, 2). The next key used is 10, not 9.
			preDevCmdEDP.Candidates.Add(0x0, Resources.No_Pre_Dev);
			preDevCmdEDP.Candidates.Add(0x1, Resources.Pre1_Dev);
			preDevCmdEDP.Candidates.Add(0x2, Resources.Pre2_Dev);

			preDevCmdEDP.GroupTypeName = groupName;
			preDevCmdEDP.Uri = keySwitchStateBGDP.Uri.CreateUriBasedSelf(Resources.En_Dev_Type);
			preDevCmdEDP.DefaultValue = Resources.No_Pre_Dev;
			preDevCmdEDP.DispValue = Resources.No_Pre_Dev;
			keySwitchStateBGDP.SubParams.Add(8, preDevCmdEDP);

			//巡检当前套电价切换状态,费率1/费率2
			EnumerableDataParam nowPriceSwitchStatusEDP = new EnumerableDataParam(-1, 1, AccessAuthority.ReadOnly, true);
			nowPriceSwitchStatusEDP.Candidates.Add(0x0, Resources.First_Kit);
			nowPriceSwitchStatusEDP.Candidates.Add(0x1, Resources.Sec_Kit);

			nowPriceSwitchStatusEDP.GroupTypeName = groupName;
			nowPriceSwitchStatusEDP.Uri = keySwitchStateBGDP.Uri.CreateUriBasedSelf(Resources.Now_Price_Code);
			nowPriceSwitchStatusEDP.DefaultValue = Resources.First_Kit;
			nowPriceSwitchStatusEDP.DispValue = Resources.Sec_Kit;
			// Display starts at the second set even though the default is the first set.
			keySwitchStateBGDP.SubParams.Add(10, nowPriceSwitchStatusEDP);

			//巡检电控剩余电量有无,无剩余金额/有剩余金额
			EnumerableDataParam leftoverStatusEDP = new EnumerableDataParam(-1, 1, AccessAuthority.ReadOnly, true);
			leftoverStatusEDP.Candidates.Add(0x0, Resources.No_Power_Remain);
			leftoverStatusEDP.Candidates.Add(0x1, Resources.Power_Remain);

			leftoverStatusEDP.GroupTypeName = groupName;
			leftoverStatusEDP.Uri = keySwitchStateBGDP.Uri.CreateUriBasedSelf(Resources.Power_Remain_Status);
			leftoverStatusEDP.DefaultValue = Resources.No_Power_Remain;
			leftoverStatusEDP.DispValue = Resources.No_Power_Remain;
			keySwitchStateBGDP.SubParams.Add(12, leftoverStatusEDP);

			// When false, bit 13 gets no sub-parameter at all, so the group ends at key 12.
			if (hasIdentityAuthentication)
			{
				//身份认证状态
				EnumerableDataParam identityAuthenticationStatusEDP = new EnumerableDataParam(-1, 1, AccessAuthority.ReadOnly, true);
				identityAuthenticationStatusEDP.Candidates.Add(0x0, Resources.Invalid);
				identityAuthenticationStatusEDP.Candidates.Add(0x1, Resources.Valid);
				identityAuthenticationStatusEDP.GroupTypeName = groupName;
				identityAuthenticationStatusEDP.Uri = keySwitchStateBGDP.Uri.CreateUriBasedSelf(Resources.ID_Auth_State);
				identityAuthenticationStatusEDP.DefaultValue = Resources.Invalid;
				identityAuthenticationStatusEDP.DispValue = Resources.Invalid;
				keySwitchStateBGDP.SubParams.Add(13, identityAuthenticationStatusEDP);
			}


			return keySwitchStateBGDP;
		}

		/// <summary>
		/// Builds the per-circuit relay and power-protection bits of status word 2. Relay states
		/// start at key 8 and protection states at key 11.
		/// </summary>
		private DataParam CreateMeterStatus2(string groupName, Uri parentUri, int circuitCount = 3)
		{
			BitGroupDataParam keySwitchStateBGDP = new BitGroupDataParam(0x04000502, 2, AccessAuthority.ReadOnly, false);
			keySwitchStateBGDP.GroupTypeName = groupName;
			keySwitchStateBGDP.Uri = parentUri.CreateUriBasedSelf("电表运行状态字2");
			// Any count outside 1–3, including 0 from a missing attribute, is treated as three
			// circuits.
			if (circuitCount < 1 || circuitCount > 3)//没有值或者设备有问题
			{
				circuitCount = 3;//那就是三回路
			}
			
			// With at most three circuits the relay keys (8–10) never reach the protection keys
			// (11–13). For two circuits the keys used are 8, 9, 11 and 12.
			int subParamsKey = 8;
			int baodianKey = 11;
			for (int i = 0; i < circuitCount; i++)
			{
				//继电器状态,可通/断
				EnumerableDataParam relayStatusEDP = new EnumerableDataParam(-1, 1, AccessAuthority.ReadOnly, true);
				relayStatusEDP.Candidates.Add(0x0, "通");
				relayStatusEDP.Candidates.Add(0x1, "断");

				relayStatusEDP.GroupTypeName = groupName;
				// Names are numbered from 1, so i = 0 gives "L1…". Each name is unique within the
				// group.
				relayStatusEDP.Uri = keySwitchStateBGDP.Uri.CreateUriBasedSelf($"L{i + 1}回路继电器状态");
				relayStatusEDP.DefaultValue = "通";
				relayStatusEDP.DispValue = "通";
				keySwitchStateBGDP.SubParams.Add(subParamsKey++, relayStatusEDP);

				//保电状态,非保电/保电
				EnumerableDataParam baodianEDP = new EnumerableDataParam(-1, 1, AccessAuthority.ReadOnly, true);
				baodianEDP.Candidates.Add(0x0, "非保电");
				baodianEDP.Candidates.Add(0x1, "保电");

				baodianEDP.GroupTypeName = groupName;
				baodianEDP.Uri = keySwitchStateBGDP.Uri.CreateUriBasedSelf($"L{i + 1}回路保电状态");
				baodianEDP.DefaultValue = "非保电";
				baodianEDP.DispValue = "非保电";
				keySwitchStateBGDP.SubParams.Add(baodianKey++, baodianEDP);
			}

			return keySwitchStateBGDP;
		}

		/// <summary>
		/// Single-byte rate code. Each candidate key doubles as the rate doubles: 0x04 is 1200 and
		/// 0x40 is 19200. The default is 9600, key 0x20.
		/// </summary>
		private DataParam CreateCommunicateRate(string groupName, Uri parentUri)
		{
			EnumerableDataParam addressEDP = new EnumerableDataParam(0x04000703, 1, 0, false);
			addressEDP.Candidates.Add(0x04, "1200");
			addressEDP.Candidates.Add(0x08, "2400");
			addressEDP.Candidates.Add(0x10, "4800");
			addressEDP.Candidates.Add(0x20, "9600");
			addressEDP.Candidates.Add(0x40, "19200");
			addressEDP.GroupTypeName = groupName;
			addressEDP.Uri = parentUri.CreateUriBasedSelf(Resources.BPSS);
			addressEDP.DefaultValue = "9600";
			addressEDP.DispValue = "9600";
			return addressEDP;
		}

		/// <summary>
		/// Option group whose candidates choose between "not set" and "set". The day and hour
		/// sub-fields live under their own keys.
		/// </summary>
		private DataParam CreateFirstSettlementDayMonthly(string groupName, Uri parentUri)
		{
			//月结日
			EnumerableGroupDataParam daysMonthEGDP = new EnumerableGroupDataParam(0x04000B01, 2, AccessAuthority.ReadWrite, true);
			daysMonthEGDP.GroupTypeName = groupName;
			daysMonthEGDP.Uri = parentUri.CreateUriBasedSelf(Resources.Mon_First_Day);
			// 9999 is a candidate key for the "not set" label. The display starts on it, and no
			// DefaultValue is assigned.
			daysMonthEGDP.Candidates.Add(9999, Resources.No_Set);
			daysMonthEGDP.Candidates.Add(0x01, Resources.Set_Time);
			// Equals the key of the Set_Time candidate above.
			daysMonthEGDP.EnableSubConfigKey = 0x01;
			daysMonthEGDP.DispValue = Resources.No_Set;
			daysMonthEGDP.Remark = "";

			// Day range is 0–28, stored under key 0x01; the hour (0–23) is stored under key 0x00.
			NumericalDataParam monthDayDSDP = new NumericalDataParam(-1, 1, 0, 1, true);
			monthDayDSDP.Min = 0;
			monthDayDSDP.Max = 28;
			monthDayDSDP.DefaultValue = "0";
			monthDayDSDP.DispValue = "0";
			monthDayDSDP.Format = "%d";
			monthDayDSDP.GroupTypeName = groupName;
			monthDayDSDP.Uri = daysMonthEGDP.Uri.CreateUriBasedSelf(Resources.Date_Day);
			daysMonthEGDP.SubParams.Add(0x01, monthDayDSDP);

			NumericalDataParam monthHourDSDP = new NumericalDataParam(-1, 1, 0, 1, true);
			monthHourDSDP.Min = 0;
			monthHourDSDP.Max = 23;
			monthHourDSDP.DefaultValue = "0";
			monthHourDSDP.DispValue = "0";
			monthHourDSDP.Format = "%d";
			monthHourDSDP.GroupTypeName = groupName;
			monthHourDSDP.Uri = daysMonthEGDP.Uri.CreateUriBasedSelf(Resources.Date_Hour);
			daysMonthEGDP.SubParams.Add(0x00, monthHourDSDP);

			return daysMonthEGDP;
		}

		/// <summary>
		/// Read-only rate selector with labels for keys 1–4. There is no candidate for 0.
		/// </summary>
		private DataParam CreateCurrentFee(string groupName, Uri parentUri)
		{
			EnumerableDataParam addressEDP = new EnumerableDataParam(0x04950003, 2, AccessAuthority.ReadOnly, true);
			addressEDP.Candidates.Add(0x01, Resources.Fes1);
			addressEDP.Candidates.Add(0x02, Resources.Fes2);
			addressEDP.Candidates.Add(0x03, Resources.Fes3);
			addressEDP.Candidates.Add(0x04, Resources.Fes4);
			addressEDP.GroupTypeName = groupName;
			addressEDP.Uri = parentUri.CreateUriBasedSelf(Resources.Current_Fee);
			addressEDP.DefaultValue = Resources.Fes1;
			addressEDP.DispValue = Resources.Fes1;
			return addressEDP;
		}

		/// <summary>
		/// int? only so that both a missing value and 0 give the basic layout. Any other number
		/// gives the version with the protocol field. Both versions use the same identifier
		/// 0x049F0000.
		/// </summary>
		private DataParam CreateSoftwareConfiguration(string groupName, Uri parentUri, int? softwareProtocol)
		{
			if (!softwareProtocol.HasValue || softwareProtocol.Equals(0))
			{
				// The call without the protocol argument picks the two-parameter overload below,
				// not this method, so there is no recursion.
				return CreateSoftwareConfiguration(groupName, parentUri);
			}
			else
			{
				return CreateSoftwareConfigurationWithProtocol(groupName, parentUri);
			}
		}

		/// <summary>
		/// Writable bit group. Bit 0 is fee control (local or remote) and bit 1 is security
		/// authentication (out or in). Both default to their 0 label.
		/// </summary>
		private DataParam CreateSoftwareConfiguration(string groupName, Uri parentUri)
		{
			BitGroupDataParam e2promBGDP = new BitGroupDataParam(0x049F0000, 2, AccessAuthority.ReadWrite, false);

			e2promBGDP.GroupTypeName = groupName;
			e2promBGDP.Uri = parentUri.CreateUriBasedSelf(Resources.Soft_Param);

			EnumerableDataParam e2promInvalidEDP = new EnumerableDataParam(-1, 1, AccessAuthority.ReadWrite, true);
			e2promInvalidEDP.Candidates.Add(0x0, Resources.Local);
			e2promInvalidEDP.Candidates.Add(0x1, Resources.Remote);
			e2promInvalidEDP.GroupTypeName = groupName;
			e2promInvalidEDP.Uri = e2promBGDP.Uri.CreateUriBasedSelf(Resources.FeeCtr);
			e2promInvalidEDP.DefaultValue = Resources.Local;
			e2promInvalidEDP.DispValue = Resources.Local;
			e2promBGDP.SubParams.Add(0, e2promInvalidEDP);


			EnumerableDataParam e2promEDP = new EnumerableDataParam(-1, 1, AccessAuthority.ReadWrite, true);
			e2promEDP.Candidates.Add(0x0, Resources.Out);
			e2promEDP.Candidates.Add(0x1, Resources.In);
			e2promEDP.GroupTypeName = groupName;
			e2promEDP.Uri = e2promBGDP.Uri.CreateUriBasedSelf(Resources.Safe_Auth);
			e2promEDP.DefaultValue = Resources.Out;
			e2promEDP.DispValue = Resources.Out;
			e2promBGDP.SubParams.Add(1, e2promEDP);

			return e2promBGDP;
		}

		/// <summary>
		/// Same bits 0 and 1 as the basic layout, plus the device protocol at bit 2.
		/// </summary>
		private DataParam CreateSoftwareConfigurationWithProtocol(string groupName, Uri parentUri)
		{
			BitGroupDataParam e2promBGDP = new BitGroupDataParam(0x049F0000, 2, AccessAuthority.ReadWrite, false);

			e2promBGDP.GroupTypeName = groupName;
			e2promBGDP.Uri = parentUri.CreateUriBasedSelf(Resources.Soft_Param);

			EnumerableDataParam e2promInvalidEDP = new EnumerableDataParam(-1, 1, AccessAuthority.ReadWrite, true);
			e2promInvalidEDP.Candidates.Add(0x0, Resources.Local);
			e2promInvalidEDP.Candidates.Add(0x1, Resources.Remote);
			e2promInvalidEDP.GroupTypeName = groupName;
			e2promInvalidEDP.Uri = e2promBGDP.Uri.CreateUriBasedSelf(Resources.FeeCtr);
			e2promInvalidEDP.DefaultValue = Resources.Local;
			e2promInvalidEDP.DispValue = Resources.Local;
			e2promBGDP.SubParams.Add(0, e2promInvalidEDP);


			EnumerableDataParam e2promEDP = new EnumerableDataParam(-1, 1, AccessAuthority.ReadWrite, true);
			e2promEDP.Candidates.Add(0x0, Resources.Out);
			e2promEDP.Candidates.Add(0x1, Resources.In);
			e2promEDP.GroupTypeName = groupName;
			e2promEDP.Uri = e2promBGDP.Uri.CreateUriBasedSelf(Resources.Safe_Auth);
			e2promEDP.DefaultValue = Resources.Out;
			e2promEDP.DispValue = Resources.Out;
			e2promBGDP.SubParams.Add(1, e2promEDP);

			// 0 selects Modbus and 1 selects 645. The default and the display both start on 645,
			// so a fresh value selects key 1.
			EnumerableDataParam invalidEDP = new EnumerableDataParam(-1, 1, AccessAuthority.ReadWrite, true);
			invalidEDP.Candidates.Add(0x0, Resources.Modbus_Protocol);
			invalidEDP.Candidates.Add(0x1, Resources.Protocol_645);
			invalidEDP.GroupTypeName = groupName;
			invalidEDP.Uri = e2promBGDP.Uri.CreateUriBasedSelf(Resources.Dev_Protocol);
			invalidEDP.DefaultValue = Resources.Protocol_645;
			invalidEDP.DispValue = Resources.Protocol_645;
			e2promBGDP.SubParams.Add(2, invalidEDP);

			return e2promBGDP;
		}

		/// <summary>
		/// Read-only ASCII string. MaxLen matches the 0x0A width of 10, and it starts empty.
		/// </summary>
		private DataParam CreateMeterModel(string groupName, Uri parentUri)
		{
			//电表类型
			StringDataParam meterModelSDP = new StringDataParam(0x0400040B, 0x0A, AccessAuthority.ReadOnly, false);
			meterModelSDP.MaxLen = 10;
			meterModelSDP.DefaultValue = "";
			meterModelSDP.DispValue = "";
			meterModelSDP.Encoding = "ASCII";
			meterModelSDP.GroupTypeName = groupName;
			meterModelSDP.Uri = parentUri.CreateUriBasedSelf(Resources.Dev_Type);
			return meterModelSDP;
		}

		/// <summary>
		/// Read-only ASCII string of up to 32 characters, matching the 0x20 width.
		/// </summary>
		private DataParam CreateSoftwareVersion(string groupName, Uri parentUri)
		{
			//软件版本
			StringDataParam idSDP = new StringDataParam(0x04800001, 0x20, AccessAuthority.ReadOnly, false);
			idSDP.MaxLen = 32;
			idSDP.DefaultValue = "";
			idSDP.DispValue = "";
			idSDP.Encoding = "ASCII";
			idSDP.GroupTypeName = groupName;
			idSDP.Uri = parentUri.CreateUriBasedSelf(Resources.Manufac_Ver);
			return idSDP;
		}

		/// <summary>
		/// Read-only single-byte count of 0–36, starting at 0.
		/// </summary>
		private DataParam CreateSystemUserCount(string groupName, Uri parentUri)
		{
			NumericalDataParam devAddressNDP = new NumericalDataParam(0x04A00100, 0x01, AccessAuthority.ReadOnly, 1, true);
			devAddressNDP.Min = 0;
            //1-L*L最大不能超过36路
			devAddressNDP.Max = 36;
			devAddressNDP.DefaultValue = "0";
			devAddressNDP.DispValue = "0";
			devAddressNDP.Format = "%d";
			devAddressNDP.GroupTypeName = groupName;
			devAddressNDP.Uri = parentUri.CreateUriBasedSelf(Resources.Sys_User);
			return devAddressNDP;
		}

		/// <summary>
		/// Read-only selector: 0 for single phase and 1 for three phase, with single phase as the
		/// default.
		/// </summary>
		private DataParam CreateLoadType(string groupName, Uri parentUri)
		{
			EnumerableDataParam addressEDP = new EnumerableDataParam(0x04A00101, 1, AccessAuthority.ReadOnly, true);
			addressEDP.Candidates.Add(0x00, Resources.Single_Phase);
			addressEDP.Candidates.Add(0x01, Resources.Tripple_phase);
			addressEDP.GroupTypeName = groupName;
			addressEDP.Uri = parentUri.CreateUriBasedSelf(Resources.Power_Type);
			addressEDP.DefaultValue = Resources.Single_Phase;
			addressEDP.DispValue = Resources.Single_Phase;
			return addressEDP;
		}

		/// <summary>
		/// Returns ten separate parameters for the 4G section, each with its own consecutive
		/// identifier from 0x04A00000 to 0x04A00009. Each text field is followed by a numeric
		/// length field whose Max matches the text's MaxLen (50, 16 or 50). The registration pair
		/// is the exception, where the text allows 32 and its length field allows 16.
		/// </summary>
		private List<DataParam> CreateCellularParam(string groupName, Uri parentUri)
		{
			var list = new List<DataParam>();

			// ASCII server name or IP address, up to 50 characters, which matches the 0x32 width.
			StringDataParam idSDP = new StringDataParam(0x04A00000, 0x32, AccessAuthority.ReadWrite, false);
			idSDP.MaxLen = 50;
			idSDP.DefaultValue = "";
			idSDP.DispValue = "";
			idSDP.Encoding = "ASCII";
			idSDP.GroupTypeName = groupName;
			idSDP.Uri = parentUri.CreateUriBasedSelf(Resources.ServerOrIP);
			list.Add(idSDP);

			NumericalDataParam dataItemNDP31_23 = new NumericalDataParam(0x04A00001, 0x01, AccessAuthority.ReadWrite, 1, true);
			dataItemNDP31_23.Min = 0;
			dataItemNDP31_23.Max = 50;
			dataItemNDP31_23.DefaultValue = "0";
			dataItemNDP31_23.DispValue = "0";
			dataItemNDP31_23.Format = "%d";
			dataItemNDP31_23.GroupTypeName = groupName;
			dataItemNDP31_23.Uri = parentUri.CreateUriBasedSelf(Resources.ServerOrIPLength);
			list.Add(dataItemNDP31_23);

			// Port takes width 3 and a range of 0–65535.
			NumericalDataParam dataItemNDP31_24 = new NumericalDataParam(0x04A00002, 0x03, AccessAuthority.ReadWrite, 1, true);
			dataItemNDP31_24.Min = 0;
			dataItemNDP31_24.Max = 65535;
			dataItemNDP31_24.DefaultValue = "0";
			dataItemNDP31_24.DispValue = "0";
			dataItemNDP31_24.Format = "%d";
			dataItemNDP31_24.GroupTypeName = groupName;
			dataItemNDP31_24.Uri = parentUri.CreateUriBasedSelf(Resources.ServerPort);
			list.Add(dataItemNDP31_24);

			// Heartbeat interval in seconds, 0–300, defaulting to 10.
			NumericalDataParam dataItemNDP30_17 = new NumericalDataParam(0x04A00003, 0x02, AccessAuthority.ReadWrite, 1, true);
			dataItemNDP30_17.Min = 0;
			dataItemNDP30_17.Max = 300;
			dataItemNDP30_17.DefaultValue = "10";
			dataItemNDP30_17.DispValue = "10";
			dataItemNDP30_17.Format = "%d";
			dataItemNDP30_17.Unit = "s";
			dataItemNDP30_17.GroupTypeName = groupName;
			dataItemNDP30_17.Uri = parentUri.CreateUriBasedSelf(Resources.BeatInterval);
			list.Add(dataItemNDP30_17);

			StringDataParam BeatContent30_18 = new StringDataParam(0x04A00004, 0x10, AccessAuthority.ReadWrite, false);
			BeatContent30_18.MaxLen = 16;
			BeatContent30_18.DefaultValue = "";
			BeatContent30_18.DispValue = "";
			BeatContent30_18.Encoding = "ASCII";
			BeatContent30_18.GroupTypeName = groupName;
			BeatContent30_18.Uri = parentUri.CreateUriBasedSelf(Resources.BeatContent);
			list.Add(BeatContent30_18);

			NumericalDataParam dataItemNDP30_19 = new NumericalDataParam(0x04A00005, 0x01, AccessAuthority.ReadWrite, 1, true);
			dataItemNDP30_19.Min = 0;
			dataItemNDP30_19.Max = 16;
			dataItemNDP30_19.DefaultValue = "0";
			dataItemNDP30_19.DispValue = "0";
			dataItemNDP30_19.Format = "%d";
			dataItemNDP30_19.GroupTypeName = groupName;
			dataItemNDP30_19.Uri = parentUri.CreateUriBasedSelf(Resources.BeatLength);
			list.Add(dataItemNDP30_19);

			// Hex text is read-only. Its MaxLen of 32 is twice the 0x10 width, while the ASCII
			// fields have MaxLen equal to their width.
			StringDataParam RegContent30_20 = new StringDataParam(0x04A00006, 0x10, AccessAuthority.ReadOnly, false);
			RegContent30_20.MaxLen = 32;
			RegContent30_20.DefaultValue = "";
			RegContent30_20.DispValue = "";
			RegContent30_20.Encoding = "Hex";
			RegContent30_20.GroupTypeName = groupName;
			RegContent30_20.Uri = parentUri.CreateUriBasedSelf(Resources.RegContent);
			list.Add(RegContent30_20);

			NumericalDataParam dataItemNDP30_21 = new NumericalDataParam(0x04A00007, 0x01, AccessAuthority.ReadOnly, 1, true);
			dataItemNDP30_21.Min = 0;
			dataItemNDP30_21.Max = 16;
			dataItemNDP30_21.DefaultValue = "0";
			dataItemNDP30_21.DispValue = "0";
			dataItemNDP30_21.Format = "%d";
			dataItemNDP30_21.GroupTypeName = groupName;
			dataItemNDP30_21.Uri = parentUri.CreateUriBasedSelf(Resources.RegLength);
			list.Add(dataItemNDP30_21);

			// APN text, up to 50 ASCII characters, followed by its 0–50 length at 0x04A00009.
			StringDataParam APN_Content = new StringDataParam(0x04A00008, 0x32, AccessAuthority.ReadWrite, false);
			APN_Content.MaxLen = 50;
			APN_Content.DefaultValue = "";
			APN_Content.DispValue = "";
			APN_Content.Encoding = "ASCII";
			APN_Content.GroupTypeName = groupName;
			APN_Content.Uri = parentUri.CreateUriBasedSelf(Resources.APN_Content);
			list.Add(APN_Content);

			NumericalDataParam dataItemNDP30_23 = new NumericalDataParam(0x04A00009, 0x01, AccessAuthority.ReadWrite, 1, true);
			dataItemNDP30_23.Min = 0;
			dataItemNDP30_23.Max = 50;
			dataItemNDP30_23.DefaultValue = "0";
			dataItemNDP30_23.DispValue = "0";
			dataItemNDP30_23.Format = "%d";
			dataItemNDP30_23.GroupTypeName = groupName;
			dataItemNDP30_23.Uri = parentUri.CreateUriBasedSelf(Resources.APN_Length);
			list.Add(dataItemNDP30_23);

			return list;
		}

		/// <summary>
		/// One direction flag per phase, with identifiers 0x04940003 + i. For count 2 that gives
		/// 0x04940003 and 0x04940004.
		/// </summary>
		private List<DataParam> CreateCurrentReverseFlag(string groupName, Uri parentUri, int count)
		{
			// Counts above 3 are capped. Zero or negative counts match no case, leave the name
			// list empty and skip the loop, which gives an empty list.
			if (count > 3)
				count = 3;

			List<DataParam> list = new List<DataParam>();

			List<string> currentReverseFlagNames = new List<string>();

			// Single phase gets one unprefixed name; two or three phases get names prefixed A, B
			// and C.
			switch (count)
			{
				case 1:
					currentReverseFlagNames = new List<string> { "电流反向标志" };
					break;
				case 2:
					currentReverseFlagNames = new List<string> { "A相电流反向标志", "B相电流反向标志" };
					break;
				case 3:
					currentReverseFlagNames = new List<string> { "A相电流反向标志", "B相电流反向标志", "C相电流反向标志" };
					break;

				default:
					break;
			}

			// count is at most 3 here and equals the length of the chosen name list, so names[i]
			// stays in range.
			for (int i = 0; i < count; i++)
			{
				//电表电流反向标志
				EnumerableDataParam currentReverseFlagEDP = new EnumerableDataParam(0x04940003 + i, 2, 0, true);
				currentReverseFlagEDP.Candidates.Add(0x0, "正向");
				currentReverseFlagEDP.Candidates.Add(0x1, "反向");
				currentReverseFlagEDP.GroupTypeName = groupName;
				currentReverseFlagEDP.Uri = parentUri.CreateUriBasedSelf(currentReverseFlagNames[i]);
				currentReverseFlagEDP.DefaultValue = "正向";
				currentReverseFlagEDP.DispValue = "正向";
				list.Add(currentReverseFlagEDP);
			}

			return list;
		}

		/// <summary>
		/// Selector: 0 for pulse signal and 1 for level signal, with pulse as the default.
		/// </summary>
		private DataParam CreateDoActionMode(string groupName, Uri parentUri)
		{
			//DO动作模式
			EnumerableDataParam doActionModeEDP = new EnumerableDataParam(0x04940103, 2, 0, true);
			doActionModeEDP.Candidates.Add(0x0, "脉冲信号");
			doActionModeEDP.Candidates.Add(0x1, "电平信号");
			doActionModeEDP.GroupTypeName = groupName;
			doActionModeEDP.Uri = parentUri.CreateUriBasedSelf("DO动作模式"); ;
			doActionModeEDP.DefaultValue = "脉冲信号";
			doActionModeEDP.DispValue = "脉冲信号";
			return doActionModeEDP;
		}

		/// <summary>
		/// Always returns four freeze words (timed, instant, hourly, daily). type chooses between
		/// eight bit labels for each word and only the first label.
		/// </summary>
		private List<DataParam> CreateFrozenEigenvalue(string groupName, Uri parentUri, int type = 0)
		{
			List<string> names = new List<string>() { "定时冻结特征字", "瞬时冻结特征字", "整点冻结特征字", "日冻结特征字" };
			// Matched with names by index. Both lists must keep the same length and order, or a
			// word gets the wrong identifier.
			List<int> dataItems = new List<int>() { 0x04000902, 0x04000903, 0x04000905, 0x04000906 };

			string[] itemNames = new string[] {"正向有功电能","反向有功电能","组合无功1电能","组合无功2电能","四象限无功电能","正向有功最大需量及发生时间",
				"反向有功最大需量及发生时间","变量"};
			List<DataParam> list = new List<DataParam>();
			//定时冻结特征字，瞬时冻结特征字，整点冻结特征字，日冻结特征字

			if (type == 0)
			{
				for (int k = 0; k < names.Count; k++)
				{
                    // One byte per word, with bit i labelled itemNames[i] through BitFunction in
                    // the loop below.
                    StatDataParam frozenEigenvalueSDP = new StatDataParam(dataItems[k], 1, AccessAuthority.ReadWrite, false);
                    
                    
                    //01H 	正向有功电能,02H 	反向有功电能,03H 	组合无功1电能,04H 	组合无功2电能,05H 	四象限无功电能,06H 	正向有功最大需量及发生时间,07H 	反向有功最大需量及发生时间,FFH 	变量
					frozenEigenvalueSDP.GroupTypeName = groupName;
					frozenEigenvalueSDP.Uri = parentUri.CreateUriBasedSelf(names[k]);
					frozenEigenvalueSDP.StateOffDesc = "记录";
					frozenEigenvalueSDP.StateOnDesc = "不记录";
					// Only bit 0 starts set. The display is a bit string and the default is a
					// comma list.
					frozenEigenvalueSDP.DispValue = "10000000";
					frozenEigenvalueSDP.DefaultValue = "1,0,0,0,0,0,0,0";
					frozenEigenvalueSDP.Remark = "勾选表示记录数据";
					for (int i = 0; i < 8; i++)
					{
						frozenEigenvalueSDP.BitFunction.Add(i, itemNames[i]);
					}
					list.Add(frozenEigenvalueSDP);
				}
			}
			else
			{
				for (int k = 0; k < names.Count; k++)
				{
					// One-bit variant: only bit 0 with its first label is exposed, and both the
					// display and the default are "1".
					StatDataParam frozenEigenvalueSDP = new StatDataParam(dataItems[k], 1, AccessAuthority.ReadWrite, false);

					frozenEigenvalueSDP.GroupTypeName = groupName;
					frozenEigenvalueSDP.Uri = parentUri.CreateUriBasedSelf(names[k]);
					frozenEigenvalueSDP.StateOffDesc = "记录";
					frozenEigenvalueSDP.StateOnDesc = "不记录";
					frozenEigenvalueSDP.DispValue = "1";
					frozenEigenvalueSDP.DefaultValue = "1";
					frozenEigenvalueSDP.Remark = "勾选表示记录数据";
					for (int i = 0; i < 1; i++)
					{
						frozenEigenvalueSDP.BitFunction.Add(i, itemNames[i]);
					}
					list.Add(frozenEigenvalueSDP);
				}
			}


			return list;
		}

		/// <summary>
		/// type 1 builds the current-transformer ratio at 0x04000306. Any other type builds the
		/// voltage-transformer ratio at 0x04000307. canWrite alone decides the access.
		/// </summary>
		private DataParam CreatePtCtParam(string groupName, Uri parentUri, int type, bool canWrite = true)
		{
			string ct = "电流互感器变比";
			string pt = "电压互感器变比";

			// The caller passes true only when the XML attribute is 1.
			AccessAuthority authority = canWrite ? AccessAuthority.ReadWrite : AccessAuthority.ReadOnly;

			int dataitem;
			if (type == 1)
			{
				dataitem = 0x04000306;
			}
			else
			{
				dataitem = 0x04000307;
			}

			// Width 3 with a range of 0–999999 and a default ratio of 1.
			NumericalDataParam ptCtNDP = new NumericalDataParam(dataitem, 3, authority, 1, true);
			ptCtNDP.Min = 0;
			ptCtNDP.Max = 999999;
			ptCtNDP.DefaultValue = "1";
			ptCtNDP.DispValue = "1";
			ptCtNDP.Format = "%d";
			ptCtNDP.GroupTypeName = groupName;
			// The name follows the same type test as the identifier, so an identifier and its name
			// are always chosen together.
			ptCtNDP.Uri = parentUri.CreateUriBasedSelf(String.Format((type == 1 ? ct : pt)));
			return ptCtNDP;
		}

		/// <summary>
		/// Selector: 0 for the vector method and 1 for the scalar method, with vector as the
		/// default.
		/// </summary>
		private DataParam CreateAparentPowerMethod(string groupName, Uri parentUri)
		{
			string vector = "矢量法";
			string mator = "标量法";

			string aparentName = "视在功率计算方式";

			//视在功率计算方式
			EnumerableDataParam aparentPowerMethod = new EnumerableDataParam(0x04940001, 2, 0, true);
			aparentPowerMethod.Candidates.Add(0x00, vector);
			aparentPowerMethod.Candidates.Add(0x01, mator);
			aparentPowerMethod.GroupTypeName = groupName;
			aparentPowerMethod.Uri = parentUri.CreateUriBasedSelf(aparentName); ;
			aparentPowerMethod.DefaultValue = vector;
			aparentPowerMethod.DispValue = vector;
			return aparentPowerMethod;
		}

		/// <summary>
		/// Read-only 16-bit status word. Each set bit in stateFlag becomes a normal/abnormal
		/// sub-parameter under the key of that bit, except the bits labelled as reserved.
		/// </summary>
		private DataParam CreateDeviceSelfCheckState(string groupName, Uri parentUri, int stateFlag)
		{
			string normal = "正常";
			string abnormal = "异常";

			string deviceSelfCheckStateName = "装置自检状态";

			// Zero, negative or too-large masks become 65535, which turns on every non-reserved
			// bit.
			if (stateFlag <= 0 || stateFlag > 65535)
				stateFlag = 65535;
			// Index i is the bit position, so there are 16 entries. The reserved entries at 4, 5
			// and 15 are never emitted.
			string[] stateFlags = new string[]{"其它任意状态异常时","测频超出45～65Hz范围",
				"任意一相电压值<10%额定\u00A0","任意一相电流值<1%额定\u00A0","预留","预留","电压相序与设定相序不同\u00A0","电流相序与设定相序不同\u00A0",
				"总有功功率为负\u00A0","A相有功功率为负\u00A0","B相有功功率为负\u00A0","C相有功功率为负\u00A0","CTa反极性\u00A0","CTb反极性\u00A0","CTc反极性\u00A0","预留"};

			//装置自检状态
			BitGroupDataParam deviceSelfCheckStateBGDP = new BitGroupDataParam(0x04950001, 2, AccessAuthority.ReadOnly, false);
			deviceSelfCheckStateBGDP.GroupTypeName = groupName;
			deviceSelfCheckStateBGDP.Uri = parentUri.CreateUriBasedSelf(deviceSelfCheckStateName);
			for (int i = 0; i < stateFlags.Length; i++)
			{
				// Example: stateFlag 5 is binary 101, so bits 0 and 2 pass. The group gets "other
				// state abnormal" at key 0 and the voltage-below-10% entry at key 2.
				if (!stateFlags[i].Equals("预留") && (stateFlag >> i & 1) == 1)
				{
					//装置自检状态,正常/异常
					EnumerableDataParam deviceSelfCheckStateEDP = new EnumerableDataParam(-1, 1, AccessAuthority.ReadOnly, true);
					deviceSelfCheckStateEDP.Candidates.Add(0x0, normal);
					deviceSelfCheckStateEDP.Candidates.Add(0x1, abnormal);
					deviceSelfCheckStateEDP.GroupTypeName = groupName;
					deviceSelfCheckStateEDP.Uri = deviceSelfCheckStateBGDP.Uri.CreateUriBasedSelf(stateFlags[i]);
					deviceSelfCheckStateEDP.DefaultValue = normal;
					deviceSelfCheckStateEDP.DispValue = normal;
					deviceSelfCheckStateBGDP.SubParams.Add(i, deviceSelfCheckStateEDP);
				}

			}

			return deviceSelfCheckStateBGDP;
		}

		/// <summary>
		/// Builds the same ten parameters, with the same identifiers and limits, as
		/// CreateCellularParam, placed under the URI it is given.
		/// </summary>
		private List<DataParam> CreateTimingForwardParam(string groupName, Uri parentUri, int count, Dictionary<int, string> keyMap)
		{
			List<DataParam> list = new List<DataParam>();

			StringDataParam idSDP = new StringDataParam(0x04A00000, 0x32, AccessAuthority.ReadWrite, false);
			idSDP.MaxLen = 50;
			idSDP.DefaultValue = "";
			idSDP.DispValue = "";
			idSDP.Encoding = "ASCII";
			idSDP.GroupTypeName = groupName;
			idSDP.Uri = parentUri.CreateUriBasedSelf(Resources.ServerOrIP);
			list.Add(idSDP);

			NumericalDataParam dataItemNDP31_23 = new NumericalDataParam(0x04A00001, 0x01, AccessAuthority.ReadWrite, 1, true);
			dataItemNDP31_23.Min = 0;
			dataItemNDP31_23.Max = 50;
			dataItemNDP31_23.DefaultValue = "0";
			dataItemNDP31_23.DispValue = "0";
			dataItemNDP31_23.Format = "%d";
			dataItemNDP31_23.GroupTypeName = groupName;
			dataItemNDP31_23.Uri = parentUri.CreateUriBasedSelf(Resources.ServerOrIPLength);
			list.Add(dataItemNDP31_23);

			NumericalDataParam dataItemNDP31_24 = new NumericalDataParam(0x04A00002, 0x03, AccessAuthority.ReadWrite, 1, true);
			dataItemNDP31_24.Min = 0;
			dataItemNDP31_24.Max = 65535;
			dataItemNDP31_24.DefaultValue = "0";
			dataItemNDP31_24.DispValue = "0";
			dataItemNDP31_24.Format = "%d";
			dataItemNDP31_24.GroupTypeName = groupName;
			dataItemNDP31_24.Uri = parentUri.CreateUriBasedSelf(Resources.ServerPort);
			list.Add(dataItemNDP31_24);

			NumericalDataParam dataItemNDP30_17 = new NumericalDataParam(0x04A00003, 0x02, AccessAuthority.ReadWrite, 1, true);
			dataItemNDP30_17.Min = 0;
			dataItemNDP30_17.Max = 300;
			dataItemNDP30_17.DefaultValue = "10";
			dataItemNDP30_17.DispValue = "10";
			dataItemNDP30_17.Format = "%d";
			dataItemNDP30_17.Unit = "s";
			dataItemNDP30_17.GroupTypeName = groupName;
			dataItemNDP30_17.Uri = parentUri.CreateUriBasedSelf(Resources.BeatInterval);
			list.Add(dataItemNDP30_17);

			StringDataParam BeatContent30_18 = new StringDataParam(0x04A00004, 0x10, AccessAuthority.ReadWrite, false);
			BeatContent30_18.MaxLen = 16;
			BeatContent30_18.DefaultValue = "";
			BeatContent30_18.DispValue = "";
			BeatContent30_18.Encoding = "ASCII";
			BeatContent30_18.GroupTypeName = groupName;
			BeatContent30_18.Uri = parentUri.CreateUriBasedSelf(Resources.BeatContent);
			list.Add(BeatContent30_18);

			NumericalDataParam dataItemNDP30_19 = new NumericalDataParam(0x04A00005, 0x01, AccessAuthority.ReadWrite, 1, true);
			dataItemNDP30_19.Min = 0;
			dataItemNDP30_19.Max = 16;
			dataItemNDP30_19.DefaultValue = "0";
			dataItemNDP30_19.DispValue = "0";
			dataItemNDP30_19.Format = "%d";
			dataItemNDP30_19.GroupTypeName = groupName;
			dataItemNDP30_19.Uri = parentUri.CreateUriBasedSelf(Resources.BeatLength);
			list.Add(dataItemNDP30_19);

			StringDataParam RegContent30_20 = new StringDataParam(0x04A00006, 0x10, AccessAuthority.ReadOnly, false);
			RegContent30_20.MaxLen = 32;
			RegContent30_20.DefaultValue = "";
			RegContent30_20.DispValue = "";
			RegContent30_20.Encoding = "Hex";
			RegContent30_20.GroupTypeName = groupName;
			RegContent30_20.Uri = parentUri.CreateUriBasedSelf(Resources.RegContent);
			list.Add(RegContent30_20);

			NumericalDataParam dataItemNDP30_21 = new NumericalDataParam(0x04A00007, 0x01, AccessAuthority.ReadOnly, 1, true);
			dataItemNDP30_21.Min = 0;
			dataItemNDP30_21.Max = 16;
			dataItemNDP30_21.DefaultValue = "0";
			dataItemNDP30_21.DispValue = "0";
			dataItemNDP30_21.Format = "%d";
			dataItemNDP30_21.GroupTypeName = groupName;
			dataItemNDP30_21.Uri = parentUri.CreateUriBasedSelf(Resources.RegLength);
			list.Add(dataItemNDP30_21);

			StringDataParam APN_Content = new StringDataParam(0x04A00008, 0x32, AccessAuthority.ReadWrite, false);
			APN_Content.MaxLen = 50;
			APN_Content.DefaultValue = "";
			APN_Content.DispValue = "";
			APN_Content.Encoding = "ASCII";
			APN_Content.GroupTypeName = groupName;
			APN_Content.Uri = parentUri.CreateUriBasedSelf(Resources.APN_Content);
			list.Add(APN_Content);

			NumericalDataParam dataItemNDP30_23 = new NumericalDataParam(0x04A00009, 0x01, AccessAuthority.ReadWrite, 1, true);
			dataItemNDP30_23.Min = 0;
			dataItemNDP30_23.Max = 50;
			dataItemNDP30_23.DefaultValue = "0";
			dataItemNDP30_23.DispValue = "0";
			dataItemNDP30_23.Format = "%d";
			dataItemNDP30_23.GroupTypeName = groupName;
			dataItemNDP30_23.Uri = parentUri.CreateUriBasedSelf(Resources.APN_Length);
			list.Add(dataItemNDP30_23);

			return list;
		}
	}
}
