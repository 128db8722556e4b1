/*
 * Builds the power-control parameter list and its display tree for one configuration group,
 * through a single shared instance. CreateDeviceParams walks the group's child elements twice: the
 * first pass reads the meter, time and holiday counts, and the second dispatches on each element's
 * Type attribute to a builder that returns parameters under a Uri path. Builders compose four-byte
 * identifiers from fixed high bytes plus loop indices, and some attach sub-parameters with
 * identifier -1 through SubParams keyed by position. CreateTreeNode adds nodes whose names match
 * the Uri segments the builders use, so parameters and tree share the same paths.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

using GARDERA.DRALAVIA.SupportPackage.Interface;
using GARDERA.DRALAVIA.EasyConfig;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;
using GARDERA.DRALAVIA.DLT645Config.Properties;

namespace GARDERA.DRALAVIA.DLT645Config
{
  /// <summary>
  /// Generator for several data param backed parameter model of the global configuration file.
  /// The xml is in this format:
  /// <code>
  /// <![CDATA[
  /// <DataGroup>
  ///     <DataGroup Type="PowerRationParameterSettings" MeterCount ="2"(总加组个数) TimeCount="5" （控制时间段个数）/>
  ///     <DataGroup Type="PowerRationHolidayParameterSettings" HolidayCount="3"  />
  /// </DataGroup>
  /// ]]>
  /// </code>
  /// </summary>

  #region  总加组考核参数设置
  public class MalignantloadGeneralCreator : IDeviceCreator
  {
    #region 设备组创建
    // Singleton
    private static readonly MalignantloadGeneralCreator _instance = new MalignantloadGeneralCreator();

    public static string GroupName
    {
      get { return _groupName; }
    }
    /// <summary>
    /// Set as GroupTypeName on every parameter and sub-parameter this creator builds.
    /// </summary>
    private static string _groupName = "MalignantloadParameter";

    private MalignantloadGeneralCreator()
    {
    }

    public static MalignantloadGeneralCreator GetInstance()
    {
      return _instance;
    }



    // Interface member implementation
    public List<DataParam> CreateDeviceParams(XElement groupElement, int phaseCount, int circuitCount)
    {
      List<DataParam> paramList = new List<DataParam>();

      //根目录
      Uri universalParentUri = new Uri(Resources.Param_Setting).CreateUriBasedSelf(Resources.Mag_Power_Param);

      // All five group Uris hang off Param_Setting/Mag_Power_Param, and their last segments are
      // the same names CreateTreeNode gives its leaf nodes.
      Uri universalParentUri1 = universalParentUri.CreateUriBasedSelf(Resources.Mag_Basic_Param);
      Uri parentUri = universalParentUri.CreateUriBasedSelf(Resources.Limite_Basic_Param);

      Uri universalParentUri2 = universalParentUri.CreateUriBasedSelf(Resources.Logic_Param);

      Uri parentUrix = universalParentUri.CreateUriBasedSelf("限电时间表设置");
      Uri parentUriy = universalParentUri.CreateUriBasedSelf("公共假日限电参数");
     
      

      // A count stays 0 when its settings element is absent, and the builders that loop over it
      // then return empty lists.
      int holidayTableCount = 0,meterCount = 0, timeCount = 0;

      

      string str, str1;
      // The first pass only gathers counts, and it reads every element before anything is built.
      // This lets the holiday builder get meterCount even when the holiday element comes before
      // the power-ration element. With duplicate Types, the last element's counts win.
      foreach (XElement element in groupElement.Elements())
      {
        str = XmlHelper.GetElementAttr(element, "Type", "");

        switch (str)
        {
          case "PowerRationParameterSettings":

            meterCount = XmlHelper.GetElementAttrInt(element, "MeterCount", 0);
            timeCount = XmlHelper.GetElementAttrInt(element, "TimeCount", 0);

            break;

          case "PowerRationHolidayParameterSettings":

            holidayTableCount = XmlHelper.GetElementAttrInt(element, "HolidayCount", 0);
            break;

        }
      }
      //子目录

      foreach (XElement element in groupElement.Elements())
      {
        // In the second pass, each recognised Type adds its parameters once per occurrence, so a
        // repeated element duplicates them; unrecognised Types are ignored.
        str1 = XmlHelper.GetElementAttr(element, "Type", "");
        switch (str1)
        {
          case "AuthorizedLoad":
            {
              paramList.AddRange(CreateAuthorizedLoad(_groupName, universalParentUri1));
            }
            break;

          case "LoadControlFunction":
            {
              // A missing attribute yields 0, which selects the switch-only list; 1 selects the
              // full list.
              int loadPlulSetting = XmlHelper.GetElementAttrInt(element, "LoadPlusSetting", 0);
              paramList.AddRange(CreateLoadControlFunction(_groupName, universalParentUri1, circuitCount,loadPlulSetting));
            }
            break;

          case "PowerRationDailySettings":
            {
              paramList.AddRange(CreatePowerRationDailySettings(_groupName, parentUrix, circuitCount));
            }
            break;


          case "PowerRationParameterSettings":
            {
              // Every meter gets timeCount slots, so MeterCount 2 with TimeCount 5 yields ten
              // entries.
              paramList.AddRange(CreatePowerRationParameter(_groupName, parentUri, meterCount, timeCount));
            }
            break;

          case "PowerRationHolidayParameterSettings":
            {
              // meterCount is passed as the table count that caps the table-number sub-parameter,
              // while holidayTableCount sets how many holiday entries are made.
              paramList.AddRange(CreatePowerRationHolidayParameter(_groupName, parentUriy, meterCount, holidayTableCount));
            }
            break;


          case "LogicSettings":
            {
              // LogicCount defaults to 0, which gives no logic parameters; each unit of the count
              // adds eight.
              int logicCount = XmlHelper.GetElementAttrInt(element, "LogicCount", 0);
              paramList.AddRange(CreateLogicSettings(_groupName, universalParentUri2, logicCount));
            }

            break;

        }
      }

      return paramList;
    }

    public void CreateTreeNode(XElement groupElement, ref TNode rootNode)
    {


      // An existing Param_Setting node is reused so repeated calls do not add a second one, but
      // the Mag_Power_Param subtree below is built anew on each call.
      if (!rootNode.ChildrenNodes.Exists(o => { return o.Name == Resources.Param_Setting; }))//总目录
      {
        TNode peNode = new TNode(Resources.Param_Setting, "", "", rootNode.Level + 1, null, null, null, null, null, null, null, null, null);
        rootNode.InsertNode(peNode);
      }
      TNode peNodeApp = rootNode.ChildrenNodes.Find(o =>
      {
        return o.Name == Resources.Param_Setting;
      });
      TNode minorNode = new TNode(Resources.Mag_Power_Param, "", "",
        rootNode.Level + 1, null, null, null, null, null, null, null, null, null);

      TNode minorNode1 = new TNode(Resources.Mag_Basic_Param, "", "",
        minorNode.Level + 1, null, null, null, null, null, null, null, null, null);

      // The five leaf nodes get Datagrid display and Parameter type, while the Mag_Power_Param
      // node itself gets neither.
      minorNode1.ConfigDispStyle = "Datagrid";

      minorNode1.ConfigType = "Parameter";
      TNode minorNode2 = new TNode(Resources.Limite_Basic_Param, "", "",
        minorNode.Level + 1, null, null, null, null, null, null, null, null, null);
      minorNode2.ConfigDispStyle = "Datagrid";

      minorNode2.ConfigType = "Parameter";
      TNode minorNode3 = new TNode(Resources.Logic_Param, "", "", 
       minorNode.Level + 1, null, null, null, null, null, null, null, null, null);
      minorNode3.ConfigDispStyle = "Datagrid";

      minorNode3.ConfigType = "Parameter";


      TNode minorNode5 = new TNode("限电时间表设置", "", "",
               minorNode.Level + 1, null, null, null, null, null, null, null, null, null);
      minorNode5.ConfigDispStyle = "Datagrid";

      minorNode5.ConfigType = "Parameter";
      TNode minorNode4 = new TNode("公共假日限电参数", "", "",
        minorNode.Level + 1, null, null, null, null, null, null, null, null, null);
      minorNode4.ConfigDispStyle = "Datagrid";

      minorNode4.ConfigType = "Parameter";
      // Children are inserted as basic, timetable, limit, logic, holiday, which differs from the
      // order they are declared in.
      minorNode.InsertNode(minorNode1);
      minorNode.InsertNode(minorNode5);
      minorNode.InsertNode(minorNode2);
      minorNode.InsertNode(minorNode3);
      minorNode.InsertNode(minorNode4);
      peNodeApp.InsertNode(minorNode);

    }

    #endregion



    #region 创建一组group对应的参数列表
    /// <summary>
    /// 内部方法，用于创建最大允许功率参数列表
    /// </summary>
    private List<DataParam> CreateAuthorizedLoad(string groupName, Uri parentUri)
    {
      List<DataParam> paramList = new List<DataParam>();

      // Builds five fixed entries. i fills the low identifier byte, so i = 2 gives 0x04920302, and
      // the display name takes i + 1.
      for (int i = 0; i < 5; i++)
      {
        NumericalDataParam param = new NumericalDataParam((0x04 << 24 | 0x92 << 16 | 0x03 << 8) + i, 3, AccessAuthority.Class2)
        {

          Min = 0,
          Max = 65535,
          DefaultValue = "0",
          DispValue = "0",
          Format = "%d",
          Unit = "W",
          GroupTypeName = groupName,
          Uri = parentUri.CreateUriBasedSelf(string.Format(Resources.Permit_Power, i + 1))
        };

        paramList.Add(param);
      }
      return paramList;
    }

    /// <summary>
    /// 内部方法，用于为总加组负荷投切功能设置创建参数列表
    /// </summary>
    private List<DataParam> CreateLoadControlFunction(string groupName, Uri parentUri, int circuitCount, int? loadPlusSetting) {

      // Null or 1 builds the switches plus the four range and reclosing values; any other value
      // builds the switches only.
      if (loadPlusSetting == null || loadPlusSetting.Equals(1))
      {
        return CreateLoadControlFunction(groupName, parentUri, circuitCount);
      }
      else {

        return CreateSimpleLoadControlFunction(groupName, parentUri, circuitCount);
      }
    }


    /// <summary>
    /// 内部方法，用于为总加组负荷投切功能设置创建参数列表
    /// </summary>
    private List<DataParam> CreateLoadControlFunction(string groupName, Uri parentUri,int circuitCount)
    {
      List<DataParam> paramList = new List<DataParam>();

      // Builds one switch per circuit with i as the low byte: 0x04920000, 0x04920001 and so on.
      // With a single circuit, the unnumbered switch name is used. Key 0 is Out, key 1 is In, and
      // each switch starts at Out.
      for (int i = 0; i < circuitCount; i++)
      {
        //跳闸轴，合闸轴
        EnumerableDataParam param = new EnumerableDataParam((0x04 << 24 | 0x92 << 16 | 0x00 << 8) + i, 1, AccessAuthority.Class2) 
        {
          Candidates = new Dictionary<long, string>() { { 0, Resources.Out }, { 1, Resources.In } },
          GroupTypeName = groupName, 
          Uri = parentUri.CreateUriBasedSelf(circuitCount <= 1 ? string.Format(Resources.Power_Control_Switch) : string.Format(Resources.Power_Control_Switch_Multy, i + 1)),
          DefaultValue = Resources.Out,
          DispValue = Resources.Out
        };

        paramList.Add(param);
      }

      {
        // The four shared values that follow sit at 0x04920100 to 0x04920103 and are added once,
        // whatever the circuit count; the braces let names be reused.
        NumericalDataParam param1 = new NumericalDataParam(0x04 << 24 | 0x92 << 16 | 0x01 << 8 | 0x00, 3, AccessAuthority.Class2)
        {

          Min = 50,
          Max = 65535,
          DefaultValue = "50",
          DispValue = "50",
          Format = "%d",
          Unit = "W",
          GroupTypeName = groupName,

          Uri = parentUri.CreateUriBasedSelf(Resources.Mag_Range1)
        };

        paramList.Add(param1);
      }
      {
        // This is a two-byte value bounded to 800..1000, with its default at Min.
        NumericalDataParam param2 = new NumericalDataParam(0x04 << 24 | 0x92 << 16 | 0x01 << 8 | 0x01, 2, AccessAuthority.Class2)
        {

          Min = 800,
          Max = 1000,

          DefaultValue = "800",
          DispValue = "800",
          Format = "%d",
          GroupTypeName = groupName,

          Uri = parentUri.CreateUriBasedSelf(Resources.Mag_Range2)
        };

        paramList.Add(param2);
      }
      {
        //延时次数
        NumericalDataParam param3 = new NumericalDataParam(0x04 << 24 | 0x92 << 16 | 0x01 << 8 | 0x02, 1, AccessAuthority.Class2)
        {

          Min = 1,
          Max = 10,

          DefaultValue = "1",
          DispValue = "1",
          Format = "%d",
          GroupTypeName = groupName,
          Uri = parentUri.CreateUriBasedSelf(Resources.Auto_Reclosing_Count)
        };

        // The reclosing count and the interval added next are both one-byte values limited to
        // 1..10.
        paramList.Add(param3);
      }

      {
        //延时时间
        NumericalDataParam param = new NumericalDataParam(0x04 << 24 | 0x92 << 16 | 0x01 << 8 | 0x03 , 1, AccessAuthority.Class2)
        {

          Min =1,
          Max =10,

          DefaultValue = "1",
          DispValue = "1",
          Format = "%d",
          GroupTypeName = groupName,
          Uri = parentUri.CreateUriBasedSelf(Resources.Auto_Reclosing_Interval)
        };

        paramList.Add(param);
      }

      return paramList;
    }

    /// <summary>
    /// 内部方法，用于为总加组负荷投切功能设置创建参数列表 只有开关量情况
    /// </summary>
    private List<DataParam> CreateSimpleLoadControlFunction(string groupName, Uri parentUri, int circuitCount)
    {
      // Builds the same switch entries as the full builder, without the four shared values.
      List<DataParam> paramList = new List<DataParam>();

      for (int i = 0; i < circuitCount; i++)
      {
        //跳闸轴，合闸轴
        EnumerableDataParam param = new EnumerableDataParam((0x04 << 24 | 0x92 << 16 | 0x00 << 8) + i, 1, AccessAuthority.Class2)
        {
          Candidates = new Dictionary<long, string>() { { 0, Resources.Out }, { 1, Resources.In } },
          GroupTypeName = groupName,
          Uri = parentUri.CreateUriBasedSelf(circuitCount <= 1 ? string.Format(Resources.Power_Control_Switch) : string.Format(Resources.Power_Control_Switch_Multy, i + 1)),
          DefaultValue = Resources.Out,
          DispValue = Resources.Out
        };

        paramList.Add(param);
      }


      return paramList;
    }

    /// <summary>
    /// 内部方法，用于为总加组时段功控（厂休控）设置创建参数列表
    /// </summary>
    private List<DataParam> CreatePowerRationDailySettings(string groupName, Uri parentUri, int circuitCount)
    {
      List<DataParam> paramList = new List<DataParam>();

      // Builds one weekly entry per circuit at 0x04920104 + i, so the second circuit (i = 1) is
      // 0x04920105.
      for (int i = 0; i < circuitCount; i++)//支路数
      {
        BitGroupDataParam param = new BitGroupDataParam((0x04 << 24 | 0x92 << 16 | 0x01 << 8 | 0x04) + i, 4, AccessAuthority.Class2, false) 
        {
          GroupTypeName = groupName,

          Uri = parentUri.CreateUriBasedSelf(circuitCount <= 1 ? string.Format(Resources.Limit_Table_Week_Set) : string.Format(Resources.Limit_Table_Week_Set_Multy, i + 1)),
         
        };

        List<string> peSubNames = new List<string> { Resources.Limit_Table1 , Resources.Limit_Table2, Resources.Limit_Table3, Resources.Limit_Table4, Resources.Limit_Table5, Resources.Limit_Table6, Resources.Limit_Table7 };
        for (var j = 0; j < 7; j++)
        {
          // Each entry gets seven sub-values, each limited to 0..6 and keyed 0, 4, 8 ... 24 by j *
          // 4. Their names come from peSubNames in the same order.
          NumericalDataParam subParam = new NumericalDataParam(-1, 4, AccessAuthority.Class2,1, true)
          {

            Min = 0,
            Max = 6,

            DefaultValue = "0",
            DispValue = "0",
            Format = "%d",
            GroupTypeName = groupName,

            Uri = param.Uri.CreateUriBasedSelf(peSubNames[j])
          };

          param.SubParams.Add(j * 4, subParam);
        }

        paramList.Add(param);
      }

      return paramList;
    }
    /// <summary>
    /// 内部方法，用于为总加组跳闸功控（功控告警）设置创建参数列表
    /// </summary>
    private List<DataParam> CreatePowerRationParameter(string groupName, Uri parentUri, int meterCount, int timeCount)
    {
      List<DataParam> paramList = new List<DataParam>();
      // Time slot 0 defaults to 65535 with 0 hours and 0 minutes; later slots default to 65535
      // with 99 and 99.
      var peTimeDefaultValues = new string[3] { "65535", "0", "0" };
      var peTimeDefaultValues1 = new string[3] { "65535", "99", "99" };
      for (int i = 0; i < meterCount; i++)
      {
        for (int j = 0; j < timeCount; j++)
        {
          // i * 16 + j fills the low byte, so meter 2, slot 3 (i = 1, j = 2) gives 0x04920212.
          ByteGroupDataParam param = new ByteGroupDataParam((0x04 << 24 | 0x92 << 16 | 0x02 << 8) + i * 16 + j, 5, AccessAuthority.Class2)
          {
            GroupTypeName = groupName,
            Uri = parentUri.CreateUriBasedSelf(string.Format(Resources.Limit_Table_Time, i + 1, j + 1)),//总加组个数、时段表个数
          };
          NumericalDataParam subParam1 = new NumericalDataParam(-1, 3, AccessAuthority.Class2)
          {
            Min = 0,
            Max = 65535,
            DefaultValue = (j == 0 ? peTimeDefaultValues[0] : peTimeDefaultValues1[0]),
            DispValue = (j == 0 ? peTimeDefaultValues[0] : peTimeDefaultValues1[0]),
            Format = "%d",
            Unit = "W",
            GroupTypeName = groupName,
            Uri = param.Uri.CreateUriBasedSelf(Resources.Max_Power_rate)
          };
          // The keys place the 3-byte power at 0, minutes at 3 and hours at 4, which adds up to
          // the parent's five bytes.
          param.SubParams.Add(0, subParam1);

          NumericalDataParam subParam2 = new NumericalDataParam(-1, 1, AccessAuthority.Class2)
          {
            Min = 0,
            Max =99,
            DefaultValue = (j == 0 ? peTimeDefaultValues[1] : peTimeDefaultValues1[1]),
            DispValue = (j == 0 ? peTimeDefaultValues[1] : peTimeDefaultValues1[1]),
            Format = "%d",
             GroupTypeName = groupName,
            Uri = param.Uri.CreateUriBasedSelf(Resources.Hours)
          };
          param.SubParams.Add(4, subParam2);

          NumericalDataParam subParam3 = new NumericalDataParam(-1, 1, AccessAuthority.Class2)
          {
            Min = 0,
            Max = 99,
            DefaultValue = (j == 0 ? peTimeDefaultValues[2] : peTimeDefaultValues1[2]),
            DispValue = (j == 0 ? peTimeDefaultValues[2] : peTimeDefaultValues1[2]),

            Format = "%d",
             GroupTypeName = groupName,
            Uri = param.Uri.CreateUriBasedSelf(Resources.Minutes)
          };
          param.SubParams.Add(3, subParam3);

          paramList.Add(param);
        }

      }
      return paramList;
    }
    /// <summary>
    /// 内部方法，用于为公共假日限电参数设置创建参数列表
    /// </summary>
    private List<DataParam> CreatePowerRationHolidayParameter(string groupName, Uri parentUri, int tableCount, int timeCount )
    {
      List<DataParam> paramList = new List<DataParam>();


      // The loop count is the holiday count from the caller. Identifiers start at 0x04920401, so
      // the third holiday (i = 2) is 0x04920403.
      for (int i = 0; i < timeCount; i++)
      {
        // Key 1 of Candidates is also the EnableSubConfigKey value, and DispValue starts at the
        // key-0 text.
        EnumerableGroupDataParam param = new EnumerableGroupDataParam((0x04 << 24 | 0x92 << 16 | 0x04 << 8 | 0x01) + i, 4, AccessAuthority.Class2)
        {
          GroupTypeName = groupName,

          Uri = parentUri.CreateUriBasedSelf(string.Format( "公共假日{0}日期及限电时段表号" , (i + 1))),
          Candidates = new Dictionary<long, string>() { { 0, Resources.INVV }, { 1, Resources.In } },
          EnableSubConfigKey = 1,
          DispValue = Resources.INVV,
          Remark = "",
          OxFF0000Compacity = true,
        };

        // The table number ranges over 0..tableCount - 1, so with tableCount 2 only 0 and 1 are
        // allowed.
        NumericalDataParam subParam = new NumericalDataParam(-1, 1, AccessAuthority.Class2)
        {

          Min = 0,
          Max = tableCount-1,

          DefaultValue = "0",
          DispValue = "0",
          Format = "%d",
          Unit = "",
          GroupTypeName = groupName,
          Uri = param.Uri.CreateUriBasedSelf("限电时段表号")
        };

        // The sub-parameter keys are: table number 0, day 1, month 2, year 3. They are added out
        // of key order.
        param.SubParams.Add(0, subParam);

        NumericalDataParam subParam3 = new NumericalDataParam(-1, 1, AccessAuthority.Class2)
        {

          Min = 0,
          Max =99,

          DefaultValue = "0",
          DispValue = "0",
          Format = "%d",
          GroupTypeName = groupName,
          Uri = param.Uri.CreateUriBasedSelf(Resources.Date_Year)
        };

        param.SubParams.Add(3, subParam3);

        NumericalDataParam subParam2 = new NumericalDataParam(-1, 1, AccessAuthority.Class2)
        {

          Min = 0,
          Max = 12,

          DefaultValue = "0",
          DispValue = "0",
          Format = "%d",
          GroupTypeName = groupName,
          Uri = param.Uri.CreateUriBasedSelf(Resources.Date_Month)
        };

        param.SubParams.Add(2, subParam2);

        NumericalDataParam subParam1 = new NumericalDataParam(-1, 1, AccessAuthority.Class2)
        {

          Min = 0,
          Max = 30,

          DefaultValue = "0",
          DispValue = "0",
          Format = "%d",
          GroupTypeName = groupName,
          Uri = param.Uri.CreateUriBasedSelf(Resources.Date_Day)
        };
        param.SubParams.Add(1, subParam1);
        paramList.Add(param);
      }
      return paramList;
    }
    /// <summary>
    /// 内部方法，用于为总加组逻辑设置设置创建参数列表
    /// </summary>
    private List<DataParam> CreateLogicSettings(string groupName, Uri parentUri, int count)
    {
      List<DataParam> paramList = new List<DataParam>();

      // Each logic index i adds eight entries with i in the third identifier byte and 0..7 in the
      // low byte, so i = 1 gives 0x04930100 to 0x04930107. Numeric thresholds alternate with
      // comparison choices.
      for (int i = 0; i < count; i++)
      {
        // The first threshold is a 3-byte value in watts, with a minimum of 10 and a default of
        // 10.
        NumericalDataParam param = new NumericalDataParam((0x04 << 24 | 0x93 << 16) + (i << 8) + 0x00, 3, AccessAuthority.Class2, 1, true)
        {
          Min = 10,
          Max = 65535,

          DefaultValue = "10",
          DispValue = "10",
          Format = "%d",
          Unit = "W",
          GroupTypeName = groupName,
          Uri = parentUri.CreateUriBasedSelf(string.Format(Resources.Logic1, i + 1))
        };

        paramList.Add(param);

        // Comparison choice for the preceding threshold: 0 No_Judge, 1 Bigger, 2 Smaller, starting
        // at No_Judge.
        EnumerableDataParam param1 = new EnumerableDataParam((0x04 << 24 | 0x93 << 16) + (i << 8) + 0x01, 1, AccessAuthority.Class2)
        {
          Candidates = new Dictionary<long, string>() { { 0, Resources.No_Judge }, { 1, Resources.Bigger }, { 2, Resources.Smaller } },
          GroupTypeName = groupName,
          Uri = parentUri.CreateUriBasedSelf(string.Format(Resources.Logic_1, i + 1)),
          DefaultValue = Resources.No_Judge,
          DispValue = Resources.No_Judge
        };
        paramList.Add(param1);


        // The fourth constructor argument is 1000 here, against 1 for the first threshold. It is
        // paired with a three-decimal format and a 0.5 to 1 range whose default sits at Min.
        NumericalDataParam param2 = new NumericalDataParam((0x04 << 24 | 0x93 << 16) + (i << 8) + 0x02, 2, AccessAuthority.Class2, 1000, true)
        {
         
          Min = 0.5,
          Max = 1,
           DefaultValue = "0.500",
          DispValue = "0.500", 
          Format = "%.3f",
          Unit = "",
          GroupTypeName = groupName,
          Uri = parentUri.CreateUriBasedSelf(string.Format(Resources.Logic2, i + 1))
        }; 
        paramList.Add(param2);

        EnumerableDataParam param3 = new EnumerableDataParam((0x04 << 24 | 0x93 << 16) + (i << 8) + 0x03, 1,AccessAuthority.Class2)
        {
          Candidates = new Dictionary<long, string>() { { 0, Resources.No_Judge }, { 1, Resources.Bigger }, { 2, Resources.Smaller } },
          GroupTypeName = groupName,
          Uri = parentUri.CreateUriBasedSelf(string.Format(Resources.Logic_2, i + 1)),
          DefaultValue = Resources.No_Judge,
          DispValue = Resources.No_Judge
        };
        paramList.Add(param3);

        // The third and fourth thresholds are 2-byte percentages from 0 to 100, each followed by
        // its own comparison choice.
        NumericalDataParam param4 = new NumericalDataParam((0x04 << 24 | 0x93 << 16) + (i << 8) + 0x04, 2, AccessAuthority.Class2)
        {

          Min =0,
          Max = 100,
        DefaultValue = "0",
          DispValue = "0",
          Format = "%d",
          Unit = "%",
          GroupTypeName = groupName,
          Uri = parentUri.CreateUriBasedSelf(string.Format(Resources.Logic3, i + 1))
        };
        paramList.Add(param4);

        EnumerableDataParam param5 = new EnumerableDataParam((0x04 << 24 | 0x93 << 16) + (i << 8) + 0x05, 1, AccessAuthority.Class2)
        {
          Candidates = new Dictionary<long, string>() { { 0, Resources.No_Judge }, { 1, Resources.Bigger }, { 2, Resources.Smaller } },
          GroupTypeName = groupName,
          Uri = parentUri.CreateUriBasedSelf(string.Format(Resources.Logic_3, i + 1)),
          DefaultValue = Resources.No_Judge,
          DispValue = Resources.No_Judge
        };
        paramList.Add(param5);

        NumericalDataParam param6 = new NumericalDataParam((0x04 << 24 | 0x93 << 16) + (i << 8) + 0x06, 2, AccessAuthority.Class2)
        {

         
          Min =0,
          Max = 100,
          DefaultValue = "0",
          DispValue = "0",
          Format = "%d",
          Unit = "%",
          GroupTypeName = groupName,
          Uri = parentUri.CreateUriBasedSelf(string.Format(Resources.Logic4, i + 1))
        };
        paramList.Add(param6);

        EnumerableDataParam param7 = new EnumerableDataParam((0x04 << 24 | 0x93 << 16) + (i << 8) + 0x07, 1, AccessAuthority.Class2)
        {
          Candidates = new Dictionary<long, string>() { { 0, Resources.No_Judge}, { 1, Resources.Bigger }, { 2, Resources.Smaller } },
          GroupTypeName = groupName,
          Uri = parentUri.CreateUriBasedSelf(string.Format(Resources.Logic_4, i + 1)),
          DefaultValue = Resources.No_Judge,
          DispValue = Resources.No_Judge
        };
        paramList.Add(param7);
      }

      return paramList;
    }

    #endregion
  }
  #endregion
}
