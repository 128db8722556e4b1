/*
 * Turns configuration groups and recorded history into lists of SheetConfig objects, each
 * describing a report sheet with an optional header, column titles and rows. Each parameter or
 * realtime group becomes one sheet. Its rows come from walking the group's enabled entries: each
 * entry is dispatched by its exact runtime type to a converter that appends one RowConfig, and
 * composite entries then recurse into their enabled sub-entries through the same dispatcher. A
 * counter passed by reference numbers top-level rows 1, 2, 3 across the walk, while nested rows
 * get a counter of -1 so they stay unnumbered. Historical records become one sheet whose cells are
 * looked up by column title, with the record time placed in the column that no record property
 * fills.
 */
using GARDERA.DRALAVIA.EasyConfig.Properties;
using GARDERA.DRALAVIA.Toolkits.Src.Entity;
using GARDERA.ZENRIREX.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GARDERA.DRALAVIA.EasyConfig.Src.Converter
{
    /// <summary>
    /// Only static helpers with no fields, so nothing is shared between calls and each conversion
    /// builds fresh lists.
    /// </summary>
    public class ConfigReportConverter
    {
        /// <summary>
        /// 参数、实时数据分组数据转换为报表数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="configData"></param>
        /// <param name="devModelInfo"></param>
        /// <returns></returns>
        public static List<SheetConfig> ParamGroupConvertToReportData<T>(List<T> configData, DeviceModelInfo devModelInfo)  where T : IExportableFunctionGroup
        {
            // Taken once before the loop so every parameter sheet header produced by one call
            // shows the same generation time, in the default date and time format of the current
            // culture.
            string currentTime = DateTime.Now.ToLocalTime().ToString();
            List<SheetConfig> sheetConfigLst = new List<SheetConfig>();
            // One sheet per input group, in input order; an empty input list gives an empty
            // result.
            foreach (var configGroupData in configData)
            {
                IExportableFunctionGroup paramGroup = (IExportableFunctionGroup)configGroupData;
                SheetConfig sheetConfig = null;
                // The type comparison is exact. A subclass of ParamConfigGroup or
                // RealtimeDataGroup matches neither branch, so sheetConfig stays null and that
                // null is still added to the result.
                if (typeof(ParamConfigGroup) == paramGroup.GetType()) //参数组类型
                {
                    // Parameter sheets get a header with model, protocol and time, plus four
                    // column titles.
                    sheetConfig = new SheetConfig()
                    {
                        RowType = RowConfigType.kParameter,
                        Name = GetConfigGroupFullName(paramGroup.Uri),
                        Header = ConvertSheetHeaderInfo(devModelInfo, paramGroup, currentTime),
                        TableTitles = ConvertParameterTableTitles(),
                        Rows = ConvertRowGroupConfig(paramGroup)
                    };
                }
                else if (typeof(RealtimeDataGroup) == paramGroup.GetType()) //实时数据类型
                {
                    // Realtime sheets carry no header and use three column titles; their rows come
                    // from the same entry walk as parameter rows.
                    sheetConfig = new SheetConfig()
                    {
                        RowType = RowConfigType.kRealtimeData,
                        Name = GetConfigGroupFullName(paramGroup.Uri),
                        Header = null,
                        TableTitles = ConvertRealtimeDataTableTitles(),
                        Rows = ConvertRowGroupConfig(paramGroup)
                    };
                }
                sheetConfigLst.Add(sheetConfig);
            }

            return sheetConfigLst;
        }
        public static List<SheetConfig> RecordHistoricalDataConvertToReportData(string sheetName, List<string> tableTitleLst, List<RecordData> dataLst)
        {
            List<SheetConfig> sheetConfigLst = new List<SheetConfig>();
            // The given titles serve both as the sheet's column headings and as the keys used to
            // pull each record's values.
            SheetConfig sheetConfig = new SheetConfig()
            {
                RowType = RowConfigType.kHistoricalData,
                Name = sheetName,
                Header = null,
                TableTitles = tableTitleLst,
                Rows = ConvertRowGroupConfig(dataLst, tableTitleLst)
            };
            sheetConfigLst.Add(sheetConfig);
            return sheetConfigLst;
        }

        /// <summary>
        /// 转换设备配置头部数据
        /// </summary>
        /// <param name="devModel"></param>
        /// <returns></returns>
        private static HeaderInfo ConvertSheetHeaderInfo(DeviceModelInfo devModel, IExportableFunctionGroup group, string time)
        {
            // The main header joins model, group name and the report label with spaces; the sub
            // header places protocol, protocol version and time after their resource labels,
            // adding no separators beyond what the labels contain.
            var headerInfo = new HeaderInfo()
            {
                MainHeader = devModel.Model + " " + group.GroupName + " " + Resources.Generate_Report,
                SubHeader = Resources.Generate_Protocol + devModel.Protocol + Resources.Generate_ProtocolVer + devModel.ProtocolVersion + Resources.Generate_Time + time
            };
            return headerInfo;
        }
        /// <summary>
        /// 生成机型配置组名字
        /// </summary>
        /// <param name="groupUri"></param>
        /// <returns></returns>
        private static string GetConfigGroupFullName(Uri groupUri)
        {
            // The group URI's host becomes the base URI, so what MakeRelativeUri leaves is the
            // path of group nodes below that host.
            Uri root = new Uri(groupUri.Host);
            try
            {
                Uri relativeUri = root.MakeRelativeUri(groupUri);
                if (relativeUri != null)
                {
                    string relativeUriStr = relativeUri.ToString();
                    // Nodes are split on backslashes and rejoined with hyphens. A relative string
                    // "Motor\Speed" splits into "Motor" and "Speed", the loop builds
                    // "Motor-Speed-", and trimming the last character leaves "Motor-Speed". A
                    // string with no backslash comes back unchanged.
                    string[] relativeNodeArr = relativeUriStr.Split('\\'); //获取url的组信息
                    string fullName = "";
                    foreach (string nodeName in relativeNodeArr)
                    {
                        fullName += nodeName + "-";
                    }
                    // Split on a non-null string returns at least one element, so fullName ends
                    // with a hyphen here and removing one character stays in range.
                    fullName = fullName.Substring(0, fullName.Length - 1);
                    return fullName;
                }
                else
                {
                    return string.Empty;
                }
            }
            catch (Exception ex)
            {
                // On any failure the user sees a warning box, the stack trace is logged, and the
                // sheet name becomes empty instead of aborting the export.
                PromptForError(ex);
                LoggingService.Warn(ex.StackTrace);
                return string.Empty;
            }
        }

        // The message box stays out of GetConfigGroupFullName, so the name is built without
        // loading a WPF type unless an error is shown.
        private static void PromptForError(Exception ex)
        {
            PromptService.ShowExceptionMessageBox(Resources.Prompt_Warn, ex.Message, System.Windows.MessageBoxButton.OK, MessageImage.Warn);
        }
        /// <summary>
        /// 参数配置表格标题
        /// </summary>
        /// <returns></returns>
        private static List<string> ConvertParameterTableTitles()
        {
            List<string> tableTitles = new List<string>();
            // Four titles in display order: index, item, configured value, detail.
            tableTitles.AddRange(new string[]
            {
                Resources.Generate_Content_Index,
                Resources.Generate_Content_Item,
                Resources.Generate_Content_Config,
                Resources.Generate_Content_Detail
            });
            return tableTitles;
        }
        /// <summary>
        /// 数据显示表格标题
        /// </summary>
        /// <returns></returns>
        private static List<string> ConvertRealtimeDataTableTitles()
        {
            List<string> tableTitles = new List<string>();
            // Three titles in display order: index, data item, data value.
            tableTitles.AddRange(new string[]
            {
              Resources.Generate_Content_Index,
              Resources.Generate_Content_DataItem,
              Resources.Generate_Content_DataValue
            });
            return tableTitles;
        }
        /// <summary>
        /// 转换配置项数据
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
        private static List<RowConfigBase> ConvertRowGroupConfig(IExportableFunctionGroup group)
        {
            List<RowConfigBase> rowLst = new List<RowConfigBase>();
            // Starts at 1 and is passed by reference, so each numbered top-level row takes the
            // next value. Byte and bit rows, and nested entries (which use their own counter of
            // -1), do not advance it.
            int number = 1;
            // The foreach casts each GroupData element to ParameterConfig. Only entries whose
            // State is Enable produce rows, so disabled entries also take no number.
            foreach (ParameterConfig column in group.GroupData)
            {
                if (column.State == ConfigableState.Enable)
                {
                    ConvertRowConfig(rowLst, column, ref number);
                }
            }
            return rowLst;
        }
        private static List<RowConfigBase> ConvertRowGroupConfig(List<RecordData> historicalDataLst, List<string> tableTitleLst)
        {
            List<RowConfigBase> rowLst = new List<RowConfigBase>();
            // Column for the time cell, fixed from the first record only: the index of the title
            // that record lacks as a property key. If it lacks several titles, the last such index
            // wins; if it lacks none, -1 means the time is appended at the end.
            int timeIndex = -1;
            for (int i = 0; i < historicalDataLst.Count; i++)
            {
                DataRowConfig dataRow = new DataRowConfig();
                int j = 0;
                for (j = 0; j < tableTitleLst.Count; j++)
                {
                    // Titles are looked up in order, so cells line up with the titles except for
                    // the skipped time column.
                    if (historicalDataLst[i].Properties.ContainsKey(tableTitleLst[j]))
                    {
                        dataRow.DataItemLst.Add(historicalDataLst[i].Properties[tableTitleLst[j]]);
                    }
                    else //说明缺少时表头时间
                    {
                        if (i == 0)
                        {
                            timeIndex = j;
                        }
                    }
                }
                // Formatted with the Format_DateTimeWithMs resource pattern; every row gets
                // exactly one time cell.
                string timeString = historicalDataLst[i].Time.ToString(Resources.Format_DateTimeWithMs);
                if (timeIndex > -1)
                {
                    // Example: titles [Time, Voltage, Current] and a first record with keys
                    // Voltage and Current give timeIndex 0. The loop collects [v, c] and the
                    // insert makes [time, v, c].
                    dataRow.DataItemLst.Insert(timeIndex, timeString);
                }
                else
                {
                    dataRow.DataItemLst.Add(timeString);
                }
                rowLst.Add(dataRow);
            }
            return rowLst;
        }

        /// <summary>
        /// 配置项转换成报表配置
        /// </summary>
        /// <param name="rowLst"></param>
        /// <param name="config"></param>
        /// <param name="number"></param>
        private static void ConvertRowConfig(List<RowConfigBase> rowLst, ParameterConfig config, ref int number)
        {
            // Dispatch compares exact runtime types. A subclass of a listed type, or a type not
            // listed, adds no row and leaves the counter unchanged. Each branch returns, so at
            // most one converter runs per entry.
            Type columnType = config.GetType(); //拿到实例的类型
            //数字量配置
            if (columnType == typeof(NumericalConfig))
            {
                ConvertNumericalConfig(rowLst, config as NumericalConfig, ref number);
                return;
            }
            //复合数字量配置
            if (columnType == typeof(ComponentNumericalConfig))
            {
                ConvertComponentNumericalConfig(rowLst, config as ComponentNumericalConfig, ref number);
                return;
            }
            //枚举类型配置
            if (columnType == typeof(EnumerableConfig))
            {
                ConvertEnumerableConfig(rowLst, config as EnumerableConfig, ref number);
                return;
            }
            //字节配置
            if (columnType == typeof(ByteConfig))
            {
                ConvertByteConfig(rowLst, config as ByteConfig, ref number);
                return;
            }
            //比特配置
            if (columnType == typeof(BitsConfig))
            {
                ConvertBitsConfig(rowLst, config as BitsConfig, ref number);
                return;
            }
            //带枚举数值的字节配置
            if (columnType == typeof(ByteEnumerableConfig))
            {
                ConvertByteEnumConfig(rowLst, config as ByteEnumerableConfig, ref number);
                return;
            }
            //带枚举数值的比特配置
            if (columnType == typeof(BitsEnumerableConfig))
            {
                ConvertBitsEnumConfig(rowLst, config as BitsEnumerableConfig, ref number);
                return;
            }
            //数字量状态位配置
            if (columnType == typeof(StateConfig))
            {
                ConvertStateConfig(rowLst, config as StateConfig, ref number);
                return;
            }
            //组合类型
            if (columnType == typeof(GroupConfig))
            {
                ConvertGroupConfig(rowLst, config as GroupConfig, ref number);
                return;
            }
            //子项配置枚举
            if (columnType == typeof(ExtendEnumerableConfig))
            {
                ConvertExtendEnumerableConfig(rowLst, config as ExtendEnumerableConfig, ref number);
                return;
            }
            //结构类型
            if (columnType == typeof(StructConfig))
            {
                ConvertStructConfig(rowLst, config as StructConfig, ref number);
                return;
            }
            //字符串类型
            if (columnType == typeof(StringConfig))
            {
                ConvertStringConfig(rowLst, config as StringConfig, ref number);
                return;
            }
            //数字字符串类型
            if (columnType == typeof(NumStringConfig))
            {
                ConvertNumStringConfig(rowLst, config as NumStringConfig, ref number);
                return;
            }
            //多项式
            if (columnType == typeof(PolynomialConfig))
            {
                ConvertPolynomialConfig(rowLst, config as PolynomialConfig, ref number);
                return;
            }
        }

        #region 从配置转换到Excel

        /// <summary>
        /// 简单数字配置
        /// </summary>
        /// <param name="rowLst"></param>
        /// <param name="srcConfig"></param>
        /// <param name="number"></param>
        private static void ConvertNumericalConfig(List<RowConfigBase> rowLst, NumericalConfig srcConfig, ref int number)
        {
            var rowConfig = new RowConfig();
            // Only a positive counter assigns and advances the number. With the -1 counter used
            // for nested entries, Number keeps the RowConfig default; the same check recurs in the
            // other numbered converters.
            if (number > 0)//参数
            {
                rowConfig.Number = number++;
            }
            rowConfig.Name = srcConfig.Name;//名称
            rowConfig.Value = srcConfig.Value + srcConfig.Unit;//值
            // The detail reads as range, unit, then remark. With Min 0 and Max 100 formatted as 0
            // and 100, Unit "V" and Remark "rated", it becomes "0~100V rated".
            rowConfig.Remark = NumericalConfig.FormatNumber(srcConfig.Min, typeof(double), srcConfig.Format) + "~" + NumericalConfig.FormatNumber(srcConfig.Max, typeof(double), srcConfig.Format) + srcConfig.Unit + " " + srcConfig.Remark;//描述
            rowLst.Add(rowConfig);
        }
        /// <summary>
        ///复合数字量配置
        /// </summary>
        /// <param name="rowLst"></param>
        /// <param name="srcConfig"></param>
        /// <param name="number"></param>
        private static void ConvertComponentNumericalConfig(List<RowConfigBase> rowLst, ComponentNumericalConfig srcConfig, ref int number)
        {
            var rowConfig = new RowConfig();
            if (number > 0)//参数
            {
                rowConfig.Number = number++;
            }
            rowConfig.Name = srcConfig.Name;//名称
            rowConfig.Value = srcConfig.Value + srcConfig.Unit;//值
            // Same range, unit and remark detail as a plain numerical entry.
            rowConfig.Remark = NumericalConfig.FormatNumber(srcConfig.Min, typeof(double), srcConfig.Format) + "~"
                + NumericalConfig.FormatNumber(srcConfig.Max, typeof(double), srcConfig.Format) + srcConfig.Unit + " " + srcConfig.Remark;//描述
            rowLst.Add(rowConfig);
        }
        /// <summary>
        /// 枚举类型配置
        /// </summary>
        /// <param name="rowLst"></param>
        /// <param name="srcConfig"></param>
        /// <param name="number"></param>
        private static void ConvertEnumerableConfig(List<RowConfigBase> rowLst, ParameterConfig srcConfig, ref int number)
        {
            var rowConfig = new RowConfig();
            // Takes ParameterConfig so ExtendEnumerableConfig can reuse it. For any other type the
            // candidate map stays empty and the detail is blank.
            Dictionary<long, string> candidates = new Dictionary<long, string>();
            if (srcConfig.GetType() == typeof(EnumerableConfig))
            {
                EnumerableConfig tempConfig = srcConfig as EnumerableConfig;
                candidates = tempConfig.Candidates;
            }
            else if (srcConfig.GetType() == typeof(ExtendEnumerableConfig))
            {
                ExtendEnumerableConfig tempConfig = srcConfig as ExtendEnumerableConfig;
                candidates = tempConfig.Candidates;
            }
            string candidateDescStr = "";
            int j = 0;
            // Candidate labels are joined with '、' in dictionary enumeration order, so {0: "Off",
            // 1: "On"} gives "Off、On". Adding the char to a string yields a string.
            foreach (var candidate in candidates)
            {
                if (j == 0)
                {
                    candidateDescStr = candidate.Value;
                }
                else
                {
                    candidateDescStr += '、' + candidate.Value;
                }
                j++;
            }
            if (number > 0)//参数
            {
                rowConfig.Number = number++;
            }
            rowConfig.Name = srcConfig.Name;//名称
            // The value is shown without a unit; the detail lists the options instead of a range.
            rowConfig.Value = srcConfig.Value;//值
            rowConfig.Remark = candidateDescStr;//描述
            rowLst.Add(rowConfig);
        }
        /// <summary>
        /// 字节配置
        /// </summary>
        /// <param name="rowLst"></param>
        /// <param name="srcConfig"></param>
        /// <param name="number"></param>
        private static void ConvertByteConfig(List<RowConfigBase> rowLst, ByteConfig srcConfig, ref int number)
        {
            var rowConfig = new RowConfig();
            // Byte and bit rows are set to -1 explicitly and never read or advance the shared
            // counter, so they appear unnumbered even at top level.
            rowConfig.Number = -1;
            rowConfig.Name = srcConfig.Name;//名称
            rowConfig.Value = srcConfig.Value + srcConfig.Unit;//值
            // Min and Max use plain ToString here, without the Format applied to numerical
            // entries.
            rowConfig.Remark = srcConfig.Min.ToString() + "~" + srcConfig.Max.ToString() + srcConfig.Unit + " " + srcConfig.Remark;//描述
            rowLst.Add(rowConfig);
        }
        /// <summary>
        /// 比特配置
        /// </summary>
        /// <param name="rowLst"></param>
        /// <param name="srcConfig"></param>
        /// <param name="number"></param>
        private static void ConvertBitsConfig(List<RowConfigBase> rowLst, BitsConfig srcConfig, ref int number)
        {
            var rowConfig = new RowConfig();
            rowConfig.Number = -1;
            rowConfig.Name = srcConfig.Name;//名称
            rowConfig.Value = srcConfig.Value + srcConfig.Unit;//值
            rowConfig.Remark = srcConfig.Min.ToString() + "~" + srcConfig.Max.ToString() + srcConfig.Unit + " " + srcConfig.Remark;//描述
            rowLst.Add(rowConfig);
        }
        /// <summary>
        /// 带枚举值的字节项配置
        /// </summary>
        /// <param name="rowLst"></param>
        /// <param name="srcConfig"></param>
        /// <param name="number"></param>
        private static void ConvertByteEnumConfig(List<RowConfigBase> rowLst, ByteEnumerableConfig srcConfig, ref int number)
        {
            var rowConfig = new RowConfig();
            Dictionary<long, string> candidates = new Dictionary<long, string>();
            // Candidate labels are joined with '/' rather than '、', so {0: "Off", 1: "On"} gives
            // "Off/On".
            candidates = srcConfig.Candidates;
            string candidateDescStr = "";
            int j = 0;
            foreach (var candidate in candidates)
            {
                if (j == 0)
                {
                    candidateDescStr = candidate.Value;
                }
                else
                {
                    candidateDescStr += '/' + candidate.Value;
                }
                j++;
            }
            // Unnumbered, like the plain byte row.
            rowConfig.Number = -1;
            rowConfig.Name = srcConfig.Name;//名称
            rowConfig.Value = srcConfig.Value;//值
            rowConfig.Remark = candidateDescStr;//描述
            rowLst.Add(rowConfig);
        }
        /// <summary>
        /// 带枚举值的比特项配置
        /// </summary>
        /// <param name="rowLst"></param>
        /// <param name="srcConfig"></param>
        /// <param name="number"></param>
        private static void ConvertBitsEnumConfig(List<RowConfigBase> rowLst, BitsEnumerableConfig srcConfig, ref int number)
        {
            var rowConfig = new RowConfig();
            Dictionary<long, string> candidates = new Dictionary<long, string>();
            candidates = srcConfig.Candidates;
            string candidateDescStr = "";
            int j = 0;
            foreach (var candidate in candidates)
            {
                if (j == 0)
                {
                    candidateDescStr = candidate.Value;
                }
                else
                {
                    candidateDescStr += '/' + candidate.Value;
                }
                j++;
            }
            // Same slash-joined candidates and -1 number as the byte variant.
            rowConfig.Number = -1;
            rowConfig.Name = srcConfig.Name;//名称
            rowConfig.Value = srcConfig.Value;//值
            rowConfig.Remark = candidateDescStr;//描述
            rowLst.Add(rowConfig);
        }
        /// <summary>
        /// 组合类型配置
        /// </summary>
        /// <param name="rowLst"></param>
        /// <param name="srcConfig"></param>
        /// <param name="number"></param>
        private static void ConvertGroupConfig(List<RowConfigBase> rowLst, GroupConfig srcConfig, ref int number)
        {
            var rowConfig = new RowConfig();
            //大配置
            if (number > 0)//参数
            {
                // The parent row takes a number from the shared counter and is added before its
                // children, so they follow it directly in the sheet.
                rowConfig.Number = number++;
            }
            rowConfig.Name = srcConfig.Name;//名称
            rowConfig.Value = srcConfig.Value;//值
            rowConfig.Remark = srcConfig.Remark;//描述
            rowLst.Add(rowConfig);
            // Children get a separate counter of -1, so none of them is numbered and they do not
            // advance the parent's sequence.
            int subNumber = -1;
            // A parent whose State is not Enable still gets its own row, but its sub-entries are
            // left out.
            if (srcConfig.State != ConfigableState.Enable)
            {
                return;
            }
            foreach (var config in srcConfig.SubConfigs) //小配置
            {
                if (config.State == ConfigableState.Enable)
                {
                    // Recursing through the dispatcher lets sub-entries be composite themselves;
                    // their rows land right after their parent's.
                    ConvertRowConfig(rowLst, config, ref subNumber);
                }
            }
        }
        /// <summary>
        /// 向量类型配置
        /// </summary>
        /// <param name="rowLst"></param>
        /// <param name="srcConfig"></param>
        /// <param name="number"></param>
        private static void ConvertVectorConfig(List<RowConfigBase> rowLst, VectorConfig srcConfig, ref int number)
        {
            //大配置
            var rowConfig = new RowConfig();
            // Emits its own row, then its enabled sub-entries unnumbered, without checking its own
            // state first.
            if (number > 0)//参数
            {
                rowConfig.Number = number++;
            }
            rowConfig.Name = srcConfig.Name;//名称
            rowConfig.Value = srcConfig.Value;//值
            rowConfig.Remark = srcConfig.Remark;//描述
            rowLst.Add(rowConfig);
            //小配置
            int subNumber = -1;
            foreach (var config in srcConfig.SubConfigs)
            {
                if (config.State == ConfigableState.Enable)
                {
                    ConvertRowConfig(rowLst, config, ref subNumber);
                }
            }
        }
        /// <summary>
        /// 子项配置的枚举类型
        /// </summary>
        /// <param name="rowLst"></param>
        /// <param name="srcConfig"></param>
        /// <param name="number"></param>
        private static void ConvertExtendEnumerableConfig(List<RowConfigBase> rowLst, ExtendEnumerableConfig srcConfig, ref int number)
        {
            // The enumeration row comes first and takes a number from the shared counter;
            // sub-entries follow only while IsSubConfigEnabled is true.
            ConvertEnumerableConfig(rowLst, srcConfig, ref number);//枚举类型要满足
            if (srcConfig.IsSubConfigEnabled)
            {
                // Sub-entries are unnumbered, as in group entries.
                int subNumber = -1;
                foreach (var config in srcConfig.SubConfigs) //小配置
                {
                    if (config.State == ConfigableState.Enable)
                    {
                        ConvertRowConfig(rowLst, config, ref subNumber);
                    }
                }
            }
        }
        /// <summary>
        /// 简单位表示配置
        /// </summary>
        /// <param name="rowLst"></param>
        /// <param name="srcConfig"></param>
        /// <param name="number"></param>
        private static void ConvertStateConfig(List<RowConfigBase> rowLst, StateConfig srcConfig, ref int number)
        {
            var rowConfig = new RowConfig();
            if (number > 0)//参数
            {
                rowConfig.Number = number++;
            }
            // Bit positions are the BitFunction keys sorted ascending, so lines appear from the
            // lowest position up regardless of dictionary order.
            List<long> stateRange = new List<long>();
            foreach (var kv in srcConfig.BitFunction)
            {
                stateRange.Add(kv.Key);
            }
            stateRange.Sort();
            string strConfig;
            {
                strConfig = "";
                // Each key is used as a character index into Value, which is read as a string of
                // flags. The guard compares Value's length with the number of keys; when Value is
                // shorter, the displayed value is empty.
                if (srcConfig.Value.Length >= stateRange.Count())//值允许的范围
                {
                    foreach (long state in stateRange)
                    {
                        // Example: keys {2: "Fault", 0: "Run"}, Value "100", StateOnDesc "On" and
                        // StateOffDesc "Off" give "Run:On\nFault:Off". Any character other than
                        // '1' counts as off.
                        strConfig += srcConfig.BitFunction[state] + ":" + ((srcConfig.Value.Substring((int)state, 1) == "1") ? srcConfig.StateOnDesc : srcConfig.StateOffDesc) + "\n";
                    }
                    // Drops the newline added after the last line.
                    strConfig = strConfig.Substring(0, strConfig.Length - 1);
                }
                rowConfig.Name = srcConfig.Name;//名称
                rowConfig.Value = strConfig;//值
                rowConfig.Remark = srcConfig.Remark;//描述
                rowLst.Add(rowConfig);
            }
        }
        /// <summary>
        /// 结构体类型
        /// </summary>
        /// <param name="rowLst"></param>
        /// <param name="srcConfig"></param>
        /// <param name="number"></param>
        private static void ConvertStructConfig(List<RowConfigBase> rowLst, StructConfig srcConfig, ref int number)
        {
            // Shown as a single row of name, value and remark; no sub-entries are expanded.
            var rowConfig = new RowConfig();
            if (number > 0)//参数
            {
                rowConfig.Number = number++;
            }
            rowConfig.Name = srcConfig.Name;//名称
            rowConfig.Value = srcConfig.Value;//值
            rowConfig.Remark = srcConfig.Remark;//描述
            rowLst.Add(rowConfig);
        }
        /// <summary>
        /// 字符串类型
        /// </summary>
        /// <param name="rowLst"></param>
        /// <param name="srcConfig"></param>
        /// <param name="number"></param>
        private static void ConvertStringConfig(List<RowConfigBase> rowLst, StringConfig srcConfig, ref int number)
        {
            var rowConfig = new RowConfig();
            if (number > 0)//参数
            {
                rowConfig.Number = number++;
            }
            rowConfig.Name = srcConfig.Name;//名称
            rowConfig.Value = srcConfig.Value;//值
            rowConfig.Remark = srcConfig.Remark;//描述
            rowLst.Add(rowConfig);
        }
        /// <summary>
        /// 数字字符串类型
        /// </summary>
        /// <param name="rowLst"></param>
        /// <param name="srcConfig"></param>
        /// <param name="number"></param>
        private static void ConvertNumStringConfig(List<RowConfigBase> rowLst, NumStringConfig srcConfig, ref int number)
        {
            var rowConfig = new RowConfig();
            if (number > 0)//参数
            {
                rowConfig.Number = number++;
            }
            rowConfig.Name = srcConfig.Name;//名称
            // The stored value is displayed with a "0x" prefix, so "1A" shows as "0x1A".
            rowConfig.Value = "0x" + srcConfig.Value;//值
            rowConfig.Remark = srcConfig.Remark;//描述
            rowLst.Add(rowConfig);
        }
        /// <summary>
        /// Numbered like the others; the value gets its unit appended, and the detail is the remark
        /// alone, without a range.
        /// </summary>
        private static void ConvertPolynomialConfig(List<RowConfigBase> rowLst, PolynomialConfig srcConfig, ref int number)
        {
            var rowConfig = new RowConfig();
            if (number > 0)//参数
            {
                rowConfig.Number = number++;
            }
            rowConfig.Name = srcConfig.Name;//名称
            rowConfig.Value = srcConfig.Value + srcConfig.Unit;//值
            rowConfig.Remark = srcConfig.Remark;//描述
            rowLst.Add(rowConfig);
        }

        #endregion
    }
}
