/*
 * Builds a meter's time-of-use configuration parameters from one XML group element, and adds the
 * matching branch to the configuration tree. CreateDeviceParams walks the group's children twice.
 * The first pass only reads table sizes: daily tables, intervals per day and time zones. The
 * second pass turns each recognized child Type into one or more DataParam objects, whose ranges
 * and table dimensions depend on those sizes. Every parameter gets the shared group name and a Uri
 * under Param_Setting, TP and one of TBP, LTP, DTP or CHP, the same resource names CreateTreeNode
 * nests under the root node.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.SupportPackage.Interface;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.DLT645Config
{
    /// <summary>
    /// Holds no instance fields, so one shared object serves every caller; the private constructor
    /// leaves GetInstance as the only way to obtain it.
    /// </summary>
    public class TouGeneralCreator : IDeviceCreator
    {
        #region 字段

        /// <summary>
        /// Tag copied into GroupTypeName of every parameter this class creates; CreateDeviceParams
        /// passes it to each private builder as an argument rather than letting the builders read
        /// the field.
        /// </summary>
        private static string _groupName = "TouParameter";
        /// <summary>
        /// Created by the static initializer before first use, so GetInstance never returns null
        /// and needs no locking.
        /// </summary>
        private static readonly TouGeneralCreator _instance = new TouGeneralCreator();
        /// <summary>
        /// Read-only view of the tag; nothing in this class assigns _groupName after
        /// initialization, so every call sees the same value.
        /// </summary>
        public static string GroupName
        {
            get { return TouGeneralCreator._groupName; }
        }

        #endregion

        #region 构造器

        /// <summary>
        /// Private so that _instance is the only object of this type.
        /// </summary>
        private TouGeneralCreator()
        {

        }

        #endregion

        #region 公共方法

        /// <summary>
        /// Returns the same object on every call.
        /// </summary>
        public static TouGeneralCreator GetInstance()
        {
            return _instance;
        }

        #endregion

        #region 实现IDeviceCreator接口

        /// <summary>
        /// Returns an empty list when the group has no children or none with a recognized Type.
        /// Otherwise parameters come out in the document order of the child elements, because the
        /// second pass appends as it goes.
        /// </summary>
        public List<DataParam> CreateDeviceParams(XElement groupElement, int phaseCount, int circuitCount)
        {
            // Fallback sizes, used only when the first pass finds no element that supplies the
            // matching size.
            int defaultDailyCount = 8;
            int defaultIntervalCount = 4;
            int defaultZoneCount = 4;
            List<DataParam> paramList = new List<DataParam>();
            // The Uri chain uses the same resource names and nesting as the nodes CreateTreeNode
            // builds: Param_Setting, then TP, then the four leaf groups below it.
            Uri parentUri = new Uri(Properties.Resources.Param_Setting).CreateUriBasedSelf(Properties.Resources.TP);
            // Each builder receives one of these four parents and derives its own Uri from it with
            // CreateUriBasedSelf.
            Uri timeParentUri = parentUri.CreateUriBasedSelf(Properties.Resources.TBP);
            Uri annualParentUri = parentUri.CreateUriBasedSelf(Properties.Resources.LTP);
            Uri dailyParentUri = parentUri.CreateUriBasedSelf(Properties.Resources.DTP);
            Uri holidayParentUri = parentUri.CreateUriBasedSelf(Properties.Resources.CHP);

            // Nullable so that "not configured" can be told apart from any value read from XML,
            // including 0.
            int? dailyCountFromConfig = null;
            int? intervalCountFromConfig = null;
            int? zoneCountFromConfig = null;
            // Starts at 0, so HolidayParamNum produces nothing unless a HolidayParamData element
            // has already been handled in the second pass.
            int holidayCount = 0;
            // First pass only collects sizes, so the second pass has them whatever order the
            // elements appear in. For example, an AnnualTimeZoneCount element listed before
            // TimeZoneTableData still gets the Count read from TimeZoneTableData.
            foreach (var element in groupElement.Elements())
            {
                // Type is read with an empty fallback, so an element lacking it matches no case.
                switch (XmlHelper.GetElementAttr(element, "Type", ""))
                {
                    case "DailyIntervalTableData":
                        // Both day and interval counts are written here. A
                        // RestdayDailyIntervalTableNumber element also writes the day count, and
                        // whichever of the two comes last in the document wins.
                        dailyCountFromConfig = XmlHelper.GetElementAttrInt(element, "DayCount", 0, System.Globalization.NumberStyles.Integer);
                        intervalCountFromConfig = XmlHelper.GetElementAttrInt(element, "TimeCount", 0, System.Globalization.NumberStyles.Integer);
                        break;
                    case "TimeZoneTableData":
                        zoneCountFromConfig = XmlHelper.GetElementAttrInt(element, "Count", 0, System.Globalization.NumberStyles.Integer);
                        break;
                    case "RestdayDailyIntervalTableNumber":
                        // Unlike the other size reads, this one passes 8 rather than 0 as the
                        // fallback when MaxCount is absent.
                        dailyCountFromConfig = XmlHelper.GetElementAttrInt(element, "MaxCount", 8, System.Globalization.NumberStyles.Integer);
                        break;
                    default:
                        break;
                }
            }

            // Once an element supplied a value, even 0, the nullable is non-null and the hardcoded
            // default is skipped. TimeZoneTableData with Count=0 gives zoneCount 0, and the time
            // zone tables then get no entries.
            int dayCount = dailyCountFromConfig ?? defaultDailyCount;
            int timeCount = intervalCountFromConfig ?? defaultIntervalCount;
            int zoneCount = zoneCountFromConfig ?? defaultZoneCount;

            // Second pass builds parameters in child order; unknown Types are ignored.
            // TimeZoneTableData, DailyIntervalTableData and RestdayDailyIntervalTableNumber are
            // handled by both passes: once for their sizes, once to build parameters.
            foreach (var element in groupElement.Elements())
            {
                switch (XmlHelper.GetElementAttr(element, "Type", ""))
                {
                    case "TimeZoneTableSwitchingTime":
                    {
                        // InvalidType 1 makes the "invalid" candidate a fixed large key instead of
                        // 0; MaxYear caps the year field and falls back to 99.
                        int invalidType = XmlHelper.GetElementAttrInt(element, "InvalidType", 0, System.Globalization.NumberStyles.Integer);
                        int maxYear = XmlHelper.GetElementAttrInt(element, "MaxYear", 99, System.Globalization.NumberStyles.Integer);
                        // Switch times, counts, freeze settings and the holiday count all hang
                        // under the TBP parent; only the three table builders use the LTP, DTP and
                        // CHP parents.
                        paramList.Add(CreateTimeZoneTableSwitchSettings(_groupName, timeParentUri, invalidType, maxYear));
                    }
                        break;
                    case "DailyIntervalTableSwitchingTime":
                        {
                            // Same attributes and fallbacks as the time zone switch case above,
                            // read again from this element.
                            int invalidType = XmlHelper.GetElementAttrInt(element, "InvalidType", 0, System.Globalization.NumberStyles.Integer);
                            int maxYear = XmlHelper.GetElementAttrInt(element, "MaxYear", 99, System.Globalization.NumberStyles.Integer);
                            paramList.Add(CreateDailyTableSwitch(_groupName, timeParentUri, invalidType, maxYear));
                        }
                        break;
                    case "TariffPriceSwitchingTime":
                        // Takes no XML attributes; every range of this parameter is fixed inside
                        // its builder.
                        paramList.Add(CreateTariffPriceSwitch(_groupName, timeParentUri));
                        break;
                    // One element yields four parameters, always in this order: interval, start
                    // time, daily freeze time, timing freeze time.
                    case "FreezeTimeSettings":
                        paramList.Add(CreateTimingFreezeIntervalParam(_groupName, timeParentUri));
                        paramList.Add(CreateTimingFreezeStartTimeParam(_groupName, timeParentUri));
                        paramList.Add(CreateDailyFreezeTimeParam(_groupName, timeParentUri));
                        paramList.Add(CreateTimingFreezeTimeParam(_groupName, timeParentUri));
                        break;
                    case "AnnualTimeZoneCount":
                        // The zone, day and interval counts come from the first pass and become
                        // the Max of each count parameter.
                        paramList.Add(CreateAnnualTimeZoneCount(_groupName, timeParentUri, zoneCount));
                        break;
                    case "DailyIntervalTableCount":
                        paramList.Add(CreateDailyTableCount(_groupName, timeParentUri, dayCount));
                        break;
                    case "DailyIntervalNumber":
                        paramList.Add(CreateDailyIntervalNumber(_groupName, timeParentUri, timeCount));
                        break;
                    case "FeeCount":
                        paramList.Add(CreateFeeCount(_groupName, timeParentUri));
                        break;
                    case "RestdayEigenvalue":
                        paramList.Add(CreateRestdayEigenvalue(_groupName, timeParentUri));
                        break;
                    case "RestdayDailyIntervalTableNumber":
                        // dayCount also bounds this table number, so it matches the number of
                        // daily tables generated per set.
                        paramList.Add(CreateRestdayDailyIntervalTableNumber(_groupName, timeParentUri, dayCount));
                        break;
                    case "TimeZoneTableData":
                        {
                            int invalidType = XmlHelper.GetElementAttrInt(element, "InvalidType", 0, System.Globalization.NumberStyles.Integer);
                            // Produces two tables, each holding zoneCount entries, whose daily
                            // table number fields are capped by dayCount.
                            paramList.AddRange(CreateTimeZoneTable(_groupName, annualParentUri, zoneCount, dayCount, invalidType));
                        }
                        break;
                    case "DailyIntervalTableData":
                        {
                            int invalidType = XmlHelper.GetElementAttrInt(element, "InvalidType", 0, System.Globalization.NumberStyles.Integer);
                            // Produces 2 × dayCount tables; with the defaults 8 and 4 that is 16
                            // tables of 4 intervals each.
                            paramList.AddRange(CreateDailyIntervalTableData(_groupName, dailyParentUri, dayCount, timeCount, invalidType));
                        }
                        break;
                    case "HolidayParamData":
                        // Set only here and kept across loop iterations. HolidayParamNum reads it
                        // afterwards, so HolidayParamData must come first in the document for
                        // HolidayParamNum to produce anything.
                        holidayCount = XmlHelper.GetElementAttrInt(element, "HolidayCount", 0, System.Globalization.NumberStyles.Integer);
                        {
                            int invalidType = XmlHelper.GetElementAttrInt(element, "InvalidType", 0, System.Globalization.NumberStyles.Integer);
                            // TableCount caps each holiday's daily table number and falls back to
                            // 8.
                            int tableCount = XmlHelper.GetElementAttrInt(element, "TableCount", 8, System.Globalization.NumberStyles.Integer);
                            // holidayCount sets how many holiday groups are created here, and the
                            // same value later bounds the HolidayParamNum parameter.
                            paramList.AddRange(CreateHolidayParamTable(_groupName, holidayParentUri, holidayCount, invalidType, tableCount));
                        }
                        break;
                    case "HolidayParamNum":
                        // Skipped when no earlier HolidayParamData set a positive HolidayCount.
                        // This includes a HolidayParamData element that appears later in the
                        // document.
                        if (holidayCount >= 1)
                        {
                            paramList.Add(CreateHolidayNumParam(_groupName, timeParentUri, holidayCount));
                        }
                        break;
                    default:
                        break;
                }
            }
            // Elements repeating the same Type are not merged; each one appends its parameters
            // again.
            return paramList;
        }


        /// <summary>
        /// Ensures the root has a Param_Setting child, then adds a TP node holding four leaves:
        /// TBP, LTP, DTP and CHP. No check is made for an existing TP child, so each call adds
        /// another TP node.
        /// </summary>
        public void CreateTreeNode(XElement groupElement, ref TNode rootNode)
        {
            // The Param_Setting node is created only when absent, so repeated calls share one
            // Param_Setting node.
            if (!rootNode.ChildrenNodes.Exists(o => { return o.Name == Properties.Resources.Param_Setting; }))
            {
                // Level is one below the root; the remaining constructor arguments are passed as
                // null.
                TNode politicsParamNode = new TNode(Properties.Resources.Param_Setting, "", "", rootNode.Level + 1, null, null, null, null, null, null, null, null, null);
                rootNode.InsertNode(politicsParamNode);
            }
            // Looked up by name so that the same variable covers both the existing node and the
            // one created above.
            TNode paramSet = rootNode.ChildrenNodes.Find(o => { return o.Name == Properties.Resources.Param_Setting; });

            // Levels count down from the root: Param_Setting is root+1, TP is root+2 and each leaf
            // is root+3. A root at level 0 gives leaves at level 3.
            TNode parentNode = new TNode(Properties.Resources.TP, "", "", paramSet.Level + 1, null, null, null, null, null, null, null, null, null);
            TNode timeParentNode = new TNode(Properties.Resources.TBP, "", "", parentNode.Level + 1, null, null, null, null, null, null, null, null, null);
            // Only the four leaf nodes are marked Datagrid and Parameter; the TP node keeps
            // whatever the constructor sets.
            timeParentNode.ConfigDispStyle = "Datagrid";
            timeParentNode.ConfigType = "Parameter";
            TNode annualParentNode = new TNode(Properties.Resources.LTP, "", "", parentNode.Level + 1, null, null, null, null, null, null, null, null, null);
            annualParentNode.ConfigDispStyle = "Datagrid";
            annualParentNode.ConfigType = "Parameter";
            TNode dailyParentNode = new TNode(Properties.Resources.DTP, "", "", parentNode.Level + 1, null, null, null, null, null, null, null, null, null);
            dailyParentNode.ConfigDispStyle = "Datagrid";
            dailyParentNode.ConfigType = "Parameter";
            TNode holidayParentNode = new TNode(Properties.Resources.CHP, "", "", parentNode.Level + 1, null, null, null, null, null, null, null, null, null);
            holidayParentNode.ConfigDispStyle = "Datagrid";
            holidayParentNode.ConfigType = "Parameter";
            // Leaves are inserted into TP, in the order TBP, LTP, DTP, CHP, before TP itself is
            // inserted under Param_Setting.
            parentNode.InsertNode(timeParentNode);
            parentNode.InsertNode(annualParentNode);
            parentNode.InsertNode(dailyParentNode);
            parentNode.InsertNode(holidayParentNode);
            paramSet.InsertNode(parentNode);
        }

        #endregion

        #region 私有方法

        #region 通用. 时区表切换时间、日时段表切换时间、时段费率切换时间，中文里面全部是时间切换

        /// <summary>
        /// Builds a five-position switch-time group whose enumerated head chooses between the INVV
        /// and In candidates. EnableSubConfigKey 1 equals the key of the In candidate.
        /// </summary>
        private DataParam CreateTimeZoneTableSwitchSettings(string groupName, Uri parentUri, int special, int maxYear)
        {
            // special 1 gives the large fixed key; any other value, such as 2, gives 0. The key is
            // never 1, so the two candidate keys cannot collide in the dictionary initializer.
            long specialValue = (special == 1) ? 9999999999L : 0l;
            // Length 5 matches the five date-time sub-params added below.
            EnumerableGroupDataParam timeZoneTableSwitching = new EnumerableGroupDataParam(67109126, 5, AccessAuthority.APP_1, true)
            {
                GroupTypeName = groupName,
                Uri = parentUri.CreateUriBasedSelf(Properties.Resources.TTTT),
                Candidates = new Dictionary<long, string> { 
                { specialValue, Properties.Resources.INVV }, 
                { 1, Properties.Resources.In } 
            },
                EnableSubConfigKey = (int)1,
                DispValue = Properties.Resources.INVV,
                Remark = "",
            };
            {
                // Sub-param keys run from 4 for the year down to 0 for the minute, covering all
                // five positions; the year range 0..maxYear comes from the XML.
                NumericalDataParam temp2 = new NumericalDataParam(-1, 1, AccessAuthority.APP_1, 1, true)
                {
                    Min = 0,
                    Max = maxYear,
                    DefaultValue = "0",
                    DispValue = "0",
                    Format = "%d",
                    GroupTypeName = groupName,
                    Uri = timeZoneTableSwitching.Uri.CreateUriBasedSelf(Properties.Resources.Date_Year),
                };
                timeZoneTableSwitching.SubParams.Add(4, temp2);
            }
            {
                NumericalDataParam temp2 = new NumericalDataParam(-1, 1, AccessAuthority.APP_1, 1, true)
                {
                    Min = 1,
                    Max = 12,
                    DefaultValue = "0",
                    DispValue = "0",
                    Format = "%d",
                    GroupTypeName = groupName,
                    Uri = timeZoneTableSwitching.Uri.CreateUriBasedSelf(Properties.Resources.Date_Month),
                };
                timeZoneTableSwitching.SubParams.Add(3, temp2);
            }
            {
                NumericalDataParam temp2 = new NumericalDataParam(-1, 1, AccessAuthority.APP_1, 1, true)
                {
                    Min = 1,
                    Max = 31,
                    DefaultValue = "0",
                    DispValue = "0",
                    Format = "%d",
                    GroupTypeName = groupName,
                    Uri = timeZoneTableSwitching.Uri.CreateUriBasedSelf(Properties.Resources.Date_Day),
                };
                timeZoneTableSwitching.SubParams.Add(2, temp2);
            }
            {
                NumericalDataParam temp2 = new NumericalDataParam(-1, 1, AccessAuthority.APP_1, 1, true)
                {
                    Min = 0,
                    Max = 23,
                    DefaultValue = "0",
                    DispValue = "0",
                    Format = "%d",
                    GroupTypeName = groupName,
                    Uri = timeZoneTableSwitching.Uri.CreateUriBasedSelf(Properties.Resources.Date_Hour),
                };
                timeZoneTableSwitching.SubParams.Add(1, temp2);
            }
            {
                NumericalDataParam temp2 = new NumericalDataParam(-1, 1, AccessAuthority.APP_1, 1, true)
                {
                    Min = 0,
                    Max = 59,
                    DefaultValue = "0",
                    DispValue = "0",
                    Format = "%d",
                    GroupTypeName = groupName,
                    Uri = timeZoneTableSwitching.Uri.CreateUriBasedSelf(Properties.Resources.Date_Min),
                };
                timeZoneTableSwitching.SubParams.Add(0, temp2);
            }
            return timeZoneTableSwitching;
        }

        /// <summary>
        /// Same layout as CreateTimeZoneTableSwitchSettings, minute at key 0 through year at key 4,
        /// but with its own identifier and the TDTT Uri leaf.
        /// </summary>
        private DataParam CreateDailyTableSwitch(string groupName, Uri parentUri, int special, int maxYear)
        {
            // Same rule as above: special 1 selects the large fixed key, anything else 0, never
            // clashing with the In key 1.
            long specialValue = (special == 1) ? 9999999999L : 0l;
            EnumerableGroupDataParam dailyIntervalTableSwitching = new EnumerableGroupDataParam(67109127, 5, AccessAuthority.APP_1, true)
            {
                GroupTypeName = groupName,
                Uri = parentUri.CreateUriBasedSelf(Properties.Resources.TDTT),
                Candidates = new Dictionary<long, string> { 
                 { specialValue, Properties.Resources.INVV }, 
                 { 1, Properties.Resources.In } 
             },
                EnableSubConfigKey = (int)1,
                DispValue = Properties.Resources.INVV,
                Remark = "",
            };
            {
                NumericalDataParam temp2 = new NumericalDataParam(-1, 1, AccessAuthority.APP_1, 1, true)
                {
                    Min = 0,
                    Max = maxYear,
                    DefaultValue = "0",
                    DispValue = "0",
                    Format = "%d",
                    GroupTypeName = groupName,
                    Uri = dailyIntervalTableSwitching.Uri.CreateUriBasedSelf(Properties.Resources.Date_Year),
                };
                dailyIntervalTableSwitching.SubParams.Add(4, temp2);
            }
            {
                NumericalDataParam temp2 = new NumericalDataParam(-1, 1, AccessAuthority.APP_1, 1, true)
                {
                    Min = 1,
                    Max = 12,
                    DefaultValue = "0",
                    DispValue = "0",
                    Format = "%d",
                    GroupTypeName = groupName,
                    Uri = dailyIntervalTableSwitching.Uri.CreateUriBasedSelf(Properties.Resources.Date_Month),
                };
                dailyIntervalTableSwitching.SubParams.Add(3, temp2);
            }
            {
                NumericalDataParam temp2 = new NumericalDataParam(-1, 1, AccessAuthority.APP_1, 1, true)
                {
                    Min = 1,
                    Max = 31,
                    DefaultValue = "0",
                    DispValue = "0",
                    Format = "%d",
                    GroupTypeName = groupName,
                    Uri = dailyIntervalTableSwitching.Uri.CreateUriBasedSelf(Properties.Resources.Date_Day),
                };
                dailyIntervalTableSwitching.SubParams.Add(2, temp2);
            }
            {
                NumericalDataParam temp2 = new NumericalDataParam(-1, 1, AccessAuthority.APP_1, 1, true)
                {
                    Min = 0,
                    Max = 23,
                    DefaultValue = "0",
                    DispValue = "0",
                    Format = "%d",
                    GroupTypeName = groupName,
                    Uri = dailyIntervalTableSwitching.Uri.CreateUriBasedSelf(Properties.Resources.Date_Hour),
                };
                dailyIntervalTableSwitching.SubParams.Add(1, temp2);
            }
            {
                NumericalDataParam temp2 = new NumericalDataParam(-1, 1, AccessAuthority.APP_1, 1, true)
                {
                    Min = 0,
                    Max = 59,
                    DefaultValue = "0",
                    DispValue = "0",
                    Format = "%d",
                    GroupTypeName = groupName,
                    Uri = dailyIntervalTableSwitching.Uri.CreateUriBasedSelf(Properties.Resources.Date_Min),
                };
                dailyIntervalTableSwitching.SubParams.Add(0, temp2);
            }
            return dailyIntervalTableSwitching;
        }

        /// <summary>
        /// Unlike the two switch times above, this is a ByteGroupDataParam with no INVV/In
        /// selector. It has NeedAuthority set, a fixed year maximum of 99, and month and day ranges
        /// starting at 0 instead of 1.
        /// </summary>
        private DataParam CreateTariffPriceSwitch(string groupName, Uri parentUri)
        {
            ByteGroupDataParam tariffPriceTableSwitching = new ByteGroupDataParam(67109128, 5, AccessAuthority.APP_1, true)
            {
                GroupTypeName = groupName,
                Uri = parentUri.CreateUriBasedSelf(Properties.Resources.DPTT),
                NeedAuthority = true,
            };
            {
                NumericalDataParam temp2 = new NumericalDataParam(-1, 1, AccessAuthority.APP_1, 1, true)
                {
                    Min = 0,
                    Max = 99,
                    DefaultValue = "0",
                    DispValue = "0",
                    Format = "%d",
                    GroupTypeName = groupName,
                    Uri = tariffPriceTableSwitching.Uri.CreateUriBasedSelf(Properties.Resources.Date_Year),
                };
                tariffPriceTableSwitching.SubParams.Add(4, temp2);
            }
            {
                NumericalDataParam temp2 = new NumericalDataParam(-1, 1, AccessAuthority.APP_1, 1, true)
                {
                    Min = 0,
                    Max = 12,
                    DefaultValue = "0",
                    DispValue = "0",
                    Format = "%d",
                    GroupTypeName = groupName,
                    Uri = tariffPriceTableSwitching.Uri.CreateUriBasedSelf(Properties.Resources.Date_Month),
                };
                tariffPriceTableSwitching.SubParams.Add(3, temp2);
            }
            {
                NumericalDataParam temp2 = new NumericalDataParam(-1, 1, AccessAuthority.APP_1, 1, true)
                {
                    Min = 0,
                    Max = 31,
                    DefaultValue = "0",
                    DispValue = "0",
                    Format = "%d",
                    GroupTypeName = groupName,
                    Uri = tariffPriceTableSwitching.Uri.CreateUriBasedSelf(Properties.Resources.Date_Day),
                };
                tariffPriceTableSwitching.SubParams.Add(2, temp2);
            }
            {
                NumericalDataParam temp2 = new NumericalDataParam(-1, 1, AccessAuthority.APP_1, 1, true)
                {
                    Min = 0,
                    Max = 23,
                    DefaultValue = "0",
                    DispValue = "0",
                    Format = "%d",
                    GroupTypeName = groupName,
                    Uri = tariffPriceTableSwitching.Uri.CreateUriBasedSelf(Properties.Resources.Date_Hour),
                };
                tariffPriceTableSwitching.SubParams.Add(1, temp2);
            }
            {
                NumericalDataParam temp2 = new NumericalDataParam(-1, 1, AccessAuthority.APP_1, 1, true)
                {
                    Min = 0,
                    Max = 59,
                    DefaultValue = "0",
                    DispValue = "0",
                    Format = "%d",
                    GroupTypeName = groupName,
                    Uri = tariffPriceTableSwitching.Uri.CreateUriBasedSelf(Properties.Resources.Date_Min),
                };
                tariffPriceTableSwitching.SubParams.Add(0, temp2);
            }
            return tariffPriceTableSwitching;
        }

        #endregion

        #region 通用. 年时区数、日时段表数、日时段数、费率数、公共假日日时段表数

        /// <summary>
        /// Single-value count bounded 1..zoneCount, where zoneCount is the Count from
        /// TimeZoneTableData or the default 4.
        /// </summary>
        private DataParam CreateAnnualTimeZoneCount(string groupName, Uri parentUri, int zoneCount)
        {
            NumericalDataParam annualTimezoneCount = new NumericalDataParam(67109377, 1, AccessAuthority.APP_1, 1, true)
            {
                Min = 1,
                Max = zoneCount,
                DefaultValue = "1",
                DispValue = "1",
                Format = "%d",
                GroupTypeName = groupName,
                Uri = parentUri.CreateUriBasedSelf(Properties.Resources.YTZ),
            };
            return annualTimezoneCount;
        }

        /// <summary>
        /// Bounded 1..dayCount, the same value that sets how many daily interval tables each of the
        /// two sets holds.
        /// </summary>
        private DataParam CreateDailyTableCount(string groupName, Uri parentUri, int dayCount)
        {
            NumericalDataParam dailyIntervalTableCount = new NumericalDataParam(67109378, 1, AccessAuthority.APP_1, 1, true)
            {
                Min = 1,
                Max = dayCount,
                DefaultValue = "1",
                DispValue = "1",
                Format = "%d",
                GroupTypeName = groupName,
                Uri = parentUri.CreateUriBasedSelf(Properties.Resources.DTZ),
            };
            return dailyIntervalTableCount;
        }

        /// <summary>
        /// Bounded 1..timeCount, the same value that sets how many interval entries each daily
        /// interval table holds.
        /// </summary>
        private DataParam CreateDailyIntervalNumber(string groupName, Uri parentUri, int timeCount)
        {
            NumericalDataParam dailyNumber = new NumericalDataParam(67109379, 1, AccessAuthority.APP_1, 1, true)
            {
                Min = 1,
                Max = timeCount,
                DefaultValue = "1",
                DispValue = "1",
                Format = "%d",
                GroupTypeName = groupName,
                Uri = parentUri.CreateUriBasedSelf(Properties.Resources.DZ),
            };
            return dailyNumber;
        }

        /// <summary>
        /// Fixed range 1..4 with default 4; the tariff field of every daily interval entry uses the
        /// same 1..4 range.
        /// </summary>
        private DataParam CreateFeeCount(string groupName, Uri parentUri)
        {
            NumericalDataParam feeCount = new NumericalDataParam(67109380, 1, AccessAuthority.APP_1, 1, true)
            {
                Min = 1,
                Max = 4,
                DefaultValue = "4",
                DispValue = "4",
                Format = "%d",
                GroupTypeName = groupName,
                Uri = parentUri.CreateUriBasedSelf(Properties.Resources.FC),
            };
            return feeCount;
        }

        #endregion

        #region 通用. 周休日特征字、周休日采用的日时段表号

        /// <summary>
        /// Bit-state parameter. DispValue and DefaultValue encode the same eight flags, one as a
        /// digit string and one comma-separated.
        /// </summary>
        private DataParam CreateRestdayEigenvalue(string groupName, Uri parentUri)
        {
            StatDataParam restdayEigenvalue = new StatDataParam(67110913, 1, AccessAuthority.APP_1, false)
            {
                GroupTypeName = groupName,
                Uri = parentUri.CreateUriBasedSelf(Properties.Resources.WKZ),
                StateOffDesc = Properties.Resources.WK,
                StateOnDesc = Properties.Resources.RK,
                DispValue = "11111110",
                DefaultValue = "1,1,1,1,1,1,1,0",
                Remark = Properties.Resources.WKK,
            };
            // Bit 0 maps to D7 and bits 1..6 to D1..D6, so the array order decides which bit each
            // description labels.
            string[] activeDescs = { Properties.Resources.D7, Properties.Resources.D1, Properties.Resources.D2, Properties.Resources.D3, Properties.Resources.D4, Properties.Resources.D5, Properties.Resources.D6 };
            for (int i = 0; i < 7; ++i)
            {
                // Exactly seven bits get a description.
                restdayEigenvalue.BitFunction.Add(i, activeDescs[i]);
            }
            return restdayEigenvalue;
        }

        /// <summary>
        /// The maximum is the dayCount from the first pass, which the MaxCount of a
        /// RestdayDailyIntervalTableNumber element may itself have set.
        /// </summary>
        private DataParam CreateRestdayDailyIntervalTableNumber(string groupName, Uri parentUri, int maxCount)
        {
            NumericalDataParam dailyIntervalTableNumber = new NumericalDataParam(67110914, 1, AccessAuthority.APP_1, 1, true)
            {
                Min = 1,
                Max = maxCount,
                DefaultValue = "1",
                DispValue = "1",
                Format = "%d",
                GroupTypeName = groupName,
                Uri = parentUri.CreateUriBasedSelf(Properties.Resources.DTC),
            };
            return dailyIntervalTableNumber;
        }
        #endregion

        #region 通用. 时区时段费率数据表、日时段表数据表

        /// <summary>
        /// Builds two tables, one per entry of tTableTypes, each holding zoneCount three-field
        /// entries. invalidType changes only remark text here, not any range.
        /// </summary>
        private List<DataParam> CreateTimeZoneTable(string groupName, Uri parentUri, int zoneCount, int dayCount, int invalidType)
        {
            // invalidType 1 puts 99 into the month remark; any other nonzero value puts 0;
            // invalidType 0 leaves both remarks empty.
            int invalidValue = (invalidType == 1) ? 99 : 0;
            string dateInvalidDesc = invalidType == 0 ? "" : string.Format("范围:1~12 ,月，日均为{0}表示不启用", invalidValue);

            string dateDayInvalidDesc = invalidType == 0 ? "" : "范围:1~31";

            List<DataParam> ret = new List<DataParam>();
            // Two table types mean two complete tables are built, indexed by i.
            List<string> tTableTypes = new List<string>(2) { Properties.Resources.FTD, Properties.Resources.STD };

            for (int i = 0; i < 2; ++i)
            {
                // Identifiers step by 0x10000 per table: i=0 gives 0x04010000 and i=1 gives
                // 0x04020000. Length is three per zone, so zoneCount 4 gives 12.
                ByteMultiGroupDataParam timeZoneTable = new ByteMultiGroupDataParam(0x04010000 + i * 0x10000, 3 * zoneCount, AccessAuthority.APP_1, true)
                {
                    GroupTypeName = groupName,
                    Uri = parentUri.CreateUriBasedSelf(tTableTypes[i]),
                    Remark = "",
                };
                // zoneCount 0 leaves the table with length 0 and no entries.
                for (int j = 0; j < zoneCount; ++j)
                {
                    // Each entry is a dictionary of three fields keyed 0, 2 and 1, stored under
                    // base key j*3, so zone j=2 sits at key 6.
                    Dictionary<int, DataParam> Dic = new Dictionary<int, DataParam>();

                    // Field 0 is a daily table number limited to 1..dayCount. Uri labels use j+1,
                    // so zone numbering shown to users starts at 1.
                    NumericalDataParam dateDataNumericalDataParam = new NumericalDataParam(-1, 1, AccessAuthority.APP_1, 1, true)
                    {
                        Min = 1,
                        Max = dayCount,
                        DefaultValue = "1",
                        DispValue = "1",
                        Format = "%d",
                        GroupTypeName = groupName,
                        Uri = timeZoneTable.Uri.CreateUriBasedSelf(string.Format(Properties.Resources.TTD, j + 1)),
                    };
                    Dic.Add(0, dateDataNumericalDataParam);
                    // Range 0..99 admits 99, the value the remark names when invalidType is 1.
                    NumericalDataParam dateMaxNumericalDataParam = new NumericalDataParam(-1, 1, AccessAuthority.APP_1, 1, true)
                    {
                        Min = 0,
                        Max = 99,
                        DefaultValue = "1",
                        DispValue = "1",
                        Format = "%d",
                        GroupTypeName = groupName,
                        Uri = timeZoneTable.Uri.CreateUriBasedSelf(string.Format(Properties.Resources.TTFM, j + 1)),
                        Remark = dateInvalidDesc,
                    };
                    Dic.Add(2, dateMaxNumericalDataParam);
                    NumericalDataParam dateDayNumericalDataParam = new NumericalDataParam(-1, 1, AccessAuthority.APP_1, 1, true)
                    {
                        Min = 0,
                        Max = 99,
                        DefaultValue = "1",
                        DispValue = "1",
                        Format = "%d",
                        GroupTypeName = groupName,
                        Uri = timeZoneTable.Uri.CreateUriBasedSelf(string.Format(Properties.Resources.TTFD, j + 1)),
                        Remark = dateDayInvalidDesc,
                    };
                    Dic.Add(1, dateDayNumericalDataParam);

                    // Base key j*3 leaves room for the entry's three fields before the next entry
                    // starts.
                    timeZoneTable.SubParams.Add(j * 3, Dic);
                }
                ret.Add(timeZoneTable);
            }
            return ret;
        }

        /// <summary>
        /// Builds 2 × dayCount tables, with i choosing the First_Kit or Sec_Kit set and j the table
        /// within it, each holding intervalCount three-field entries. With dayCount 8 and
        /// intervalCount 4 that is 16 tables, each of length 12 with entries at keys 0, 3, 6 and 9.
        /// </summary>
        private List<DataParam> CreateDailyIntervalTableData(string groupName, Uri parentUri, int dayCount, int intervalCount, int invalidType)
        {
            // As in CreateTimeZoneTable, invalidType only shapes the remarks: 1 embeds 99, other
            // nonzero values embed 0, and 0 leaves both remarks empty.
            int invalidValue = (invalidType == 1) ? 99 : 0;
            string dispInvalid = invalidType == 0 ? "" : string.Format("范围:0-23 ,时,分均为{0}表示不启用", invalidValue);

            string remarkInvalid = invalidType == 0 ? "" : "范围:0-59";

            List<DataParam> ret = new List<DataParam>();
            // i picks the First_Kit or Sec_Kit label; each set gets dayCount tables.
            List<string> dTableTypes = new List<string>(2) { Properties.Resources.First_Kit, Properties.Resources.Sec_Kit };

            for (int i = 0; i < 2; ++i)
            {
                for (int j = 0; j < dayCount; ++j)
                {
                    // Identifier is 0x04010001 + i*0x10000 + j, so i=1, j=7 gives 0x04020008.
                    // Since j starts at 0, none equals the time zone table identifier 0x04010000 +
                    // i*0x10000 for the same i.
                    ByteMultiGroupDataParam dailyIntervalTableData = new ByteMultiGroupDataParam(0x04010001 + i * 0x10000 + j, 3 * intervalCount, AccessAuthority.APP_1, true)
                    {
                        GroupTypeName = groupName,
                        Uri = parentUri.CreateUriBasedSelf(string.Format(dTableTypes[i] + Properties.Resources.TTTD, j + 1)),
                    };
                    // intervalCount 0 yields tables of length 0 with no entries.
                    for (int k = 0; k < intervalCount; ++k)
                    {
                        Dictionary<int, DataParam> Dic = new Dictionary<int, DataParam>();

                        // Field 0 is the tariff number, 1..4 with default 3; hour and minute
                        // follow at keys 2 and 1.
                        NumericalDataParam dateIntervalNumericalDataParam = new NumericalDataParam(-1, 1, AccessAuthority.APP_1, 1, true)
                        {
                            Min = 1,
                            Max = 4,
                            DefaultValue = "3",
                            DispValue = "3",
                            Format = "%d",
                            GroupTypeName = groupName,
                            Uri = dailyIntervalTableData.Uri.CreateUriBasedSelf(string.Format(Properties.Resources.TTTF, k + 1)),
                        };
                        Dic.Add(0, dateIntervalNumericalDataParam);
                        // Range 0..99 admits the 99 named in the remark when invalidType is 1.
                        NumericalDataParam dateHourNumericalDataParam = new NumericalDataParam(-1, 1, AccessAuthority.APP_1, 1, true)
                        {
                            Min = 0,
                            Max = 99,
                            DefaultValue = "0",
                            DispValue = "0",
                            Format = "%d",
                            GroupTypeName = groupName,
                            Uri = dailyIntervalTableData.Uri.CreateUriBasedSelf(string.Format(Properties.Resources.TTTH, k + 1)),
                            Remark = dispInvalid,
                        };
                        Dic.Add(2, dateHourNumericalDataParam);
                        NumericalDataParam dateMinNumericalDataParam = new NumericalDataParam(-1, 1, AccessAuthority.APP_1, 1, true)
                        {
                            Min = 0,
                            Max = 99,
                            DefaultValue = "0",
                            DispValue = "0",
                            Format = "%d",
                            GroupTypeName = groupName,
                            Uri = dailyIntervalTableData.Uri.CreateUriBasedSelf(string.Format(Properties.Resources.TTTM, k + 1)),
                            Remark = remarkInvalid,
                        };
                        Dic.Add(1, dateMinNumericalDataParam);
                        // Entry k sits at key k*3 in a group sized 3 × intervalCount.
                        dailyIntervalTableData.SubParams.Add(k * 3, Dic);
                    }
                    ret.Add(dailyIntervalTableData);
                }
            }
            return ret;
        }

        #endregion

        #region 定时冻结. 起始时间、间隔、日冻结时间、定时冻结时间

        /// <summary>
        /// Five positions like the switch times, year at key 4 down to minute at key 0, but with no
        /// enable selector and NeedAuthority false; only the minute field carries a remark.
        /// </summary>
        private DataParam CreateTimingFreezeStartTimeParam(string groupName, Uri parentUri)
        {
            ByteGroupDataParam timingFreezeStartTime = new ByteGroupDataParam(67113473, 5, AccessAuthority.APP_1, true)
            {
                GroupTypeName = groupName,
                Uri = parentUri.CreateUriBasedSelf(Properties.Resources.FST),
                NeedAuthority = false,
            };
            {
                NumericalDataParam temp2 = new NumericalDataParam(-1, 1, AccessAuthority.APP_1, 1, true)
                {
                    Min = 0,
                    Max = 99,
                    DefaultValue = "0",
                    DispValue = "0",
                    Format = "%d",
                    GroupTypeName = groupName,
                    Uri = timingFreezeStartTime.Uri.CreateUriBasedSelf(Properties.Resources.Date_Year),
                };
                timingFreezeStartTime.SubParams.Add(4, temp2);
            }
            {
                NumericalDataParam temp2 = new NumericalDataParam(-1, 1, AccessAuthority.APP_1, 1, true)
                {
                    Min = 0,
                    Max = 12,
                    DefaultValue = "0",
                    DispValue = "0",
                    Format = "%d",
                    GroupTypeName = groupName,
                    Uri = timingFreezeStartTime.Uri.CreateUriBasedSelf(Properties.Resources.Date_Month),
                };
                timingFreezeStartTime.SubParams.Add(3, temp2);
            }
            {
                NumericalDataParam temp2 = new NumericalDataParam(-1, 1, AccessAuthority.APP_1, 1, true)
                {
                    Min = 0,
                    Max = 31,
                    DefaultValue = "0",
                    DispValue = "0",
                    Format = "%d",
                    GroupTypeName = groupName,
                    Uri = timingFreezeStartTime.Uri.CreateUriBasedSelf(Properties.Resources.Date_Day),
                };
                timingFreezeStartTime.SubParams.Add(2, temp2);
            }
            {
                NumericalDataParam temp2 = new NumericalDataParam(-1, 1, AccessAuthority.APP_1, 1, true)
                {
                    Min = 0,
                    Max = 23,
                    DefaultValue = "0",
                    DispValue = "0",
                    Format = "%d",
                    GroupTypeName = groupName,
                    Uri = timingFreezeStartTime.Uri.CreateUriBasedSelf(Properties.Resources.Date_Hour),
                };
                timingFreezeStartTime.SubParams.Add(1, temp2);
            }
            {
                NumericalDataParam temp2 = new NumericalDataParam(-1, 1, AccessAuthority.APP_1, 1, true)
                {
                    Min = 0,
                    Max = 59,
                    DefaultValue = "0",
                    DispValue = "0",
                    Format = "%d",
                    GroupTypeName = groupName,
                    Uri = timingFreezeStartTime.Uri.CreateUriBasedSelf(Properties.Resources.Date_Min),
                    Remark = Properties.Resources.FSTQ,
                };
                timingFreezeStartTime.SubParams.Add(0, temp2);
            }
            return timingFreezeStartTime;
        }

        /// <summary>
        /// The only choices are 15, 30 and 60, each keyed by its own number, with 60 as the
        /// default.
        /// </summary>
        private DataParam CreateTimingFreezeIntervalParam(string groupName, Uri parentUri)
        {
            EnumerableDataParam timingFreezeInterval = new EnumerableDataParam(67113474, 1, AccessAuthority.APP_1, true)
            {
                Candidates = new Dictionary<long, string> { 
                     { 15, "15" }, 
                     { 30, "30" }, 
                     { 60, "60" } 
                 },
                GroupTypeName = groupName,
                Uri = parentUri.CreateUriBasedSelf(Properties.Resources.FTI),
                DefaultValue = "60",
                DispValue = "60",
            };
            return timingFreezeInterval;
        }

        /// <summary>
        /// Two positions only: hour at key 1 and minute at key 0, with no year, month or day.
        /// </summary>
        private DataParam CreateDailyFreezeTimeParam(string groupName, Uri parentUri)
        {
            ByteGroupDataParam dailyFreezeTime = new ByteGroupDataParam(67113475, 2, AccessAuthority.APP_1, true)
            {
                GroupTypeName = groupName,
                Uri = parentUri.CreateUriBasedSelf(Properties.Resources.DFT),
                Remark = "",
            };
            {
                NumericalDataParam temp2 = new NumericalDataParam(-1, 1, AccessAuthority.APP_1, 1, true)
                {
                    Min = 0,
                    Max = 23,
                    DefaultValue = "0",
                    DispValue = "0",
                    Format = "%d",
                    GroupTypeName = groupName,
                    Uri = dailyFreezeTime.Uri.CreateUriBasedSelf(Properties.Resources.Date_Hour),
                };
                dailyFreezeTime.SubParams.Add(1, temp2);
            }
            {
                NumericalDataParam temp2 = new NumericalDataParam(-1, 1, AccessAuthority.APP_1, 1, true)
                {
                    Min = 0,
                    Max = 59,
                    DefaultValue = "0",
                    DispValue = "0",
                    Format = "%d",
                    GroupTypeName = groupName,
                    Uri = dailyFreezeTime.Uri.CreateUriBasedSelf(Properties.Resources.Date_Min),
                };
                dailyFreezeTime.SubParams.Add(0, temp2);
            }
            return dailyFreezeTime;
        }

        /// <summary>
        /// Four positions, month at key 3 down to minute at key 0, with no year. This group and all
        /// its fields use AccessAuthority.APP_2, where the other builders use APP_1, and every
        /// field's range is 0..99.
        /// </summary>
        private DataParam CreateTimingFreezeTimeParam(string groupName, Uri parentUri)
        {
            ByteGroupDataParam timingFreezeTime = new ByteGroupDataParam(67113476, 4, AccessAuthority.APP_2, true)
            {
                GroupTypeName = groupName,
                Uri = parentUri.CreateUriBasedSelf(Properties.Resources.DDFT),
                NeedAuthority = false,
            };
            {
                NumericalDataParam temp2 = new NumericalDataParam(-1, 1, AccessAuthority.APP_2, 1, true)
                {
                    Min = 0,
                    Max = 99,
                    DefaultValue = "0",
                    DispValue = "0",
                    Format = "%d",
                    GroupTypeName = groupName,
                    Uri = timingFreezeTime.Uri.CreateUriBasedSelf(Properties.Resources.Date_Month),
                };
                timingFreezeTime.SubParams.Add(3, temp2);
            }
            {
                NumericalDataParam temp2 = new NumericalDataParam(-1, 1, AccessAuthority.APP_2, 1, true)
                {
                    Min = 0,
                    Max = 99,
                    DefaultValue = "0",
                    DispValue = "0",
                    Format = "%d",
                    GroupTypeName = groupName,
                    Uri = timingFreezeTime.Uri.CreateUriBasedSelf(Properties.Resources.Date_Day),
                };
                timingFreezeTime.SubParams.Add(2, temp2);
            }
            {
                NumericalDataParam temp2 = new NumericalDataParam(-1, 1, AccessAuthority.APP_2, 1, true)
                {
                    Min = 0,
                    Max = 99,
                    DefaultValue = "0",
                    DispValue = "0",
                    Format = "%d",
                    GroupTypeName = groupName,
                    Uri = timingFreezeTime.Uri.CreateUriBasedSelf(Properties.Resources.Date_Hour),
                };
                timingFreezeTime.SubParams.Add(1, temp2);
            }
            {
                NumericalDataParam temp2 = new NumericalDataParam(-1, 1, AccessAuthority.APP_2, 1, true)
                {
                    Min = 0,
                    Max = 99,
                    DefaultValue = "0",
                    DispValue = "0",
                    Format = "%d",
                    GroupTypeName = groupName,
                    Uri = timingFreezeTime.Uri.CreateUriBasedSelf(Properties.Resources.Date_Min),
                };
                timingFreezeTime.SubParams.Add(0, temp2);
            }
            return timingFreezeTime;
        }

        #endregion

        #region 节假日、节假日编号

        /// <summary>
        /// Returns one parameter per holiday, so holidayCount 0 yields an empty list. Each holiday
        /// is a four-position group: daily table number at key 0, then year, month and day at keys
        /// 3, 2 and 1.
        /// </summary>
        private List<DataParam> CreateHolidayParamTable(string groupName, Uri parentUri, int holidayCount, int invalidType, int tableCount)
        {
            List<DataParam> ret = new List<DataParam>();
            // invalidType 1 makes the INVV candidate a fixed large key, otherwise 0. The In
            // candidate stays at 1, and EnableSubConfigKey 1 points at it.
            long invalidValue = (invalidType == 1) ? 99999901 : 0;
            // A negative holidayCount also produces no entries.
            for (int i = 0; i < holidayCount; ++i)
            {
                // Identifiers are consecutive from 0x04030001, so holiday i=9 gets 0x0403000A; Uri
                // labels use i+1.
                EnumerableGroupDataParam holidayParam = new EnumerableGroupDataParam(0x04030001 + i, 4, AccessAuthority.APP_1, true)
                {
                    GroupTypeName = groupName,
                    Uri = parentUri.CreateUriBasedSelf(string.Format(Properties.Resources.CD, i + 1)),
                    Candidates = new Dictionary<long, string> { 
                         { invalidValue, Properties.Resources.INVV }, 
                         { 1, Properties.Resources.In } 
                     },
                    EnableSubConfigKey = (int)1,
                    DispValue = Properties.Resources.INVV,
                    Remark = "",
                    SubGetInvalidNum = 2,
                };
                // Range runs from 0 to tableCount from the XML, 8 when the attribute is absent.
                NumericalDataParam holidayDateNumericalDataParam = new NumericalDataParam(-1, 1, AccessAuthority.APP_1, 1, true)
                {
                    Min = 0,
                    Max = tableCount,
                    DefaultValue = "1",
                    DispValue = "1",
                    Format = "%d",
                    GroupTypeName = groupName,
                    Uri = holidayParam.Uri.CreateUriBasedSelf(Properties.Resources.DTN),
                };
                holidayParam.SubParams.Add(0, holidayDateNumericalDataParam);
                {
                    NumericalDataParam temp2 = new NumericalDataParam(-1, 1, AccessAuthority.APP_1, 1, true)
                    {
                        Min = 0,
                        Max = 99,
                        DefaultValue = "1",
                        DispValue = "1",
                        Format = "%d",
                        GroupTypeName = groupName,
                        Uri = holidayParam.Uri.CreateUriBasedSelf(Properties.Resources.Date_Year),
                    };
                    holidayParam.SubParams.Add(3, temp2);
                }
                {
                    NumericalDataParam temp2 = new NumericalDataParam(-1, 1, AccessAuthority.APP_1, 1, true)
                    {
                        Min = 0,
                        Max = 99,
                        DefaultValue = "1",
                        DispValue = "1",
                        Format = "%d",
                        GroupTypeName = groupName,
                        Uri = holidayParam.Uri.CreateUriBasedSelf(Properties.Resources.Date_Month),
                    };
                    holidayParam.SubParams.Add(2, temp2);
                }
                {
                    NumericalDataParam temp2 = new NumericalDataParam(-1, 1, AccessAuthority.APP_1, 1, true)
                    {
                        Min = 0,
                        Max = 99,
                        DefaultValue = "1",
                        DispValue = "1",
                        Format = "%d",
                        GroupTypeName = groupName,
                        Uri = holidayParam.Uri.CreateUriBasedSelf(Properties.Resources.Date_Day),
                    };
                    holidayParam.SubParams.Add(1, temp2);
                }
                ret.Add(holidayParam);
            }

            return ret;
        }

        /// <summary>
        /// Two-position count whose maximum and default both equal the holiday count. For example,
        /// count 20 gives range 0..20 with 20 preselected. CreateDeviceParams calls it only when
        /// count is at least 1.
        /// </summary>
        private DataParam CreateHolidayNumParam(string groupName, Uri parentUri, int count)
        {
            NumericalDataParam holidayNum = new NumericalDataParam(67109381, 2, AccessAuthority.APP_1, 1, true)
            {
                Min = 0,
                Max = count,
                DefaultValue = count.ToString(),
                DispValue = count.ToString(),
                Format = "%d",
                GroupTypeName = groupName,
                Uri = parentUri.CreateUriBasedSelf(Properties.Resources.CHC),
            };
            return holidayNum;
        }

        #endregion
        #endregion

    }
}
