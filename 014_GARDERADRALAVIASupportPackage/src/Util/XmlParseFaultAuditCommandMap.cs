using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using GARDERA.DRALAVIA.SupportPackage.Interface;
using GARDERA.DRALAVIA.SupportPackage.Src.XmlParser;

namespace GARDERA.DRALAVIA.SupportPackage.Src.Util
{
    /// <summary>
    /// 故障录波专用解析类（事件表、参数表）
    /// </summary>
    public class XmlParseFaultCommandMap : XmlParseRecordCommandMap
    {
        /// <summary>
        /// 故障录波参数解析对象列表
        /// </summary>
        public List<IRecordVar> RecordParamVarLst { get; set; }

        /// <summary>
        /// 创建内部变量实例
        /// </summary>
        /// <param name="clsName">变量类型名</param>
        /// <returns>变量对象</returns>
        protected override InterVarBase CreateInterValInst(string clsName)
        {
            // Only Fault_Inter is created. Any other name returns null.
            InterVarBase obj = null;
            if (clsName.Equals("Fault_Inter"))
            {
                obj = (Fault_Inter)Assembly.Load("GARDERA.DRALAVIA.SupportPackage").CreateInstance("GARDERA.DRALAVIA.SupportPackage.Interface." + clsName);
            }
            return obj;
        }

        /// <summary>
        /// The data is one recording, not a run of fixed-size records: each FileParseTable node is
        /// read at its Addr (a register of the recording), Count times in a row when Count is
        /// above 1 (the samples of a channel). Values past the end of the data are not read, so
        /// the first frame of a recording gives its time and type alone. A recording marked not
        /// valid, or without a valid trigger time, gives an empty list.
        /// </summary>
        public override List<IParsedRawData> ExecuteParse(string recordName, string clsName, ushort startAddr, byte[] inData)
        {
            List<IParsedRawData> rstLst = new List<IParsedRawData>();
            Fault_Inter faultVar = CreateInterValInst(clsName) as Fault_Inter;
            if (faultVar == null)
            {
                return rstLst;
            }

            // The node that read each channel (Value...) gives its description, Mag and Unit.
            Dictionary<string, XMLFunction_ReadRegAddr> channelNodes = new Dictionary<string, XMLFunction_ReadRegAddr>();
            foreach (XMLFunction_ReadRegAddr raa in FunNode.OfType<XMLFunction_ReadRegAddr>())
            {
                int size = (int)raa.RegNum * 2;
                int startIndex = raa.RegionAddrStart * 2;
                string[] varName = raa.GetVarName();
                for (int i = 0; i < Math.Max(raa.Count, 1) && startIndex + size <= inData.Length; i++, startIndex += size)
                {
                    byte[] raaData = new byte[size];
                    Array.Copy(inData, startIndex, raaData, 0, size);
                    Array.Reverse(raaData);
                    object[] varValue = raa.ConvertToVarData(raaData);
                    if (varValue == null || varValue.Length != varName.Length)
                    {
                        continue;
                    }
                    for (int index = 0; index < varName.Length; index++)
                    {
                        if (varName[index].StartsWith(clsName + "."))
                        {
                            string name = varName[index].Substring(clsName.Length + 1);
                            faultVar.SetPropertyVal(name, varValue[index]);
                            channelNodes[name] = raa;
                        }
                    }
                }
            }

            // Two-digit years are moved into the 2000s, as for SOE.
            foreach (DateTime_Inter time in new[] { faultVar.TriggerTime, faultVar.StartTime })
            {
                if (time.Year < 100)
                {
                    time.Year += 2000;
                }
            }
            if (faultVar.Valid == 0 || !VerifyDatetimeInter(faultVar.TriggerTime))
            {
                return rstLst;
            }

            ParsedRawFault fault = new ParsedRawFault();
            fault.StampTime = faultVar.TriggerTime.GetSystemFormatTime();
            // Without a start time of its own the recording starts at its trigger.
            fault.StartTime = VerifyDatetimeInter(faultVar.StartTime) ? faultVar.StartTime.GetSystemFormatTime() : fault.StampTime;
            fault.Type = GetFaultDesc(faultVar);
            fault.Frequency = faultVar.Frequency;
            fault.SampleCount = faultVar.SampleCount;
            fault.SampleFrequencies = faultVar.ValuesOf("SampleFrequency").Select(Convert.ToInt32).ToList();
            fault.SampleEnds = faultVar.ValuesOf("SampleEnd").Select(Convert.ToInt32).ToList();
            fault.RatedPrimaryValues = faultVar.ValuesOf("RatedPrimary").Select(Convert.ToSingle).ToList();
            fault.RatedSecondaryValues = faultVar.ValuesOf("RatedSecondary").Select(Convert.ToSingle).ToList();

            // A channel without Mag or Unit takes those of the ParamTable entry of its
            // RecordParam class.
            FaultRecordParamParseTable param = RecordParamVarLst == null ? null :
                RecordParamVarLst.OfType<FaultRecordParamParseTable>().FirstOrDefault(p => p.FaultClass == faultVar.RecordParam);
            foreach (var channel in faultVar.VarValues.Where(v => v.Key.StartsWith("Value")))
            {
                XMLFunction_ReadRegAddr node = channelNodes[channel.Key];
                double mag = GetChannelMag(faultVar, node.Mag, param);
                string unit = string.IsNullOrEmpty(node.Unit) && param != null ? param.FaultUnit : node.Unit ?? "";
                fault.ValDescLst.Add(node.msg);
                fault.ValUnitLst.Add(unit);
                fault.ValValueLst.Add(channel.Value.Select(v => new RecordValue { Desc = node.msg, Unit = unit, Mag = mag, Value = v }).ToList());
            }

            rstLst.Add(fault);
            return rstLst;
        }

        /// <summary>
        /// The EventTable entry of the recording's Type class; with a DPI list, the description at
        /// the position of TriggerDpi in it, otherwise the first one.
        /// </summary>
        private string GetFaultDesc(Fault_Inter faultVar)
        {
            SOEParseTable evt = RecordVarLst == null ? null :
                RecordVarLst.OfType<SOEParseTable>().FirstOrDefault(e => e.SOEClass == faultVar.Type);
            if (evt == null)
            {
                return string.Format("未知类型: {0}", faultVar.Type);
            }
            int index = evt.DPILst.IndexOf(faultVar.TriggerDpi.ToString());
            return evt.DescLst[Math.Max(index, 0)];
        }

        /// <summary>
        /// Mag is a number, or names a coefficient read from the recording, such as
        /// "$(Fault_Inter.VoltCoeff)"; without it, the ParamTable entry's Mag, or 1.
        /// </summary>
        private static double GetChannelMag(Fault_Inter faultVar, string mag, FaultRecordParamParseTable param)
        {
            double value;
            if (string.IsNullOrWhiteSpace(mag))
            {
                return param != null ? param.FaultMag : 1;
            }
            if (double.TryParse(mag, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            string name = mag.Trim().TrimStart('$').Trim('(', ')');
            PropertyInfo coeff = typeof(Fault_Inter).GetProperty(name.Substring(name.LastIndexOf('.') + 1));
            return Convert.ToDouble(coeff.GetValue(faultVar, null));
        }
    }

    /// <summary>
    /// 审计记录专用解析类（记录、任务、用户、结果各自的解析表）
    /// </summary>
    public class XmlParseAuditCommandMap : XmlParseRecordCommandMap
    {
        public List<IRecordVar> CodeVarLst { get; set; }

        public List<IRecordVar> TaskVarLst { get; set; }

        public List<IRecordVar> UserVarLst { get; set; }

        public List<IRecordVar> ResultVarLst { get; set; }

        /// <summary>
        /// 创建内部变量实例
        /// </summary>
        /// <param name="clsName">变量类型名</param>
        /// <returns>变量对象</returns>
        protected override InterVarBase CreateInterValInst(string clsName)
        {
            // Only Audit_Inter and DateTime_Inter are created. Any other name returns null.
            InterVarBase obj = null;
            string instStr = "GARDERA.DRALAVIA.SupportPackage.Interface." + clsName;
            if (clsName.Equals("Audit_Inter"))
            {
                obj = (Audit_Inter)Assembly.Load("GARDERA.DRALAVIA.SupportPackage").CreateInstance(instStr);
            }
            else if (clsName.Equals("DateTime_Inter"))
            {
                obj = (DateTime_Inter)Assembly.Load("GARDERA.DRALAVIA.SupportPackage").CreateInstance(instStr);
            }
            return obj;
        }

        /// <summary>
        /// The record, task and user codes take their descriptions from CodeParseTable,
        /// TaskParseTable and UserParseTable, or their number when not listed there. The operation
        /// succeeded when ResultTable lists its result code. Each parameter code takes its
        /// description from ParamParseTable, blank when not listed (an unused slot). The time is
        /// UnixTime (seconds since 1970-01-01 UTC) plus Ms, in local time.
        /// </summary>
        protected override bool ParseInterVar(RecordInterVarBase interVar, IParsedRawData parsedData, short varIndex = -1)
        {
            Audit_Inter auditVar = interVar as Audit_Inter;
            ParsedRawAudit audit = parsedData as ParsedRawAudit;
            if (auditVar == null || audit == null)
            {
                return false;
            }

            audit.StampTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(auditVar.UnixTime).AddMilliseconds(auditVar.Ms).ToLocalTime();
            audit.RecodeNum = GetDesc(CodeVarLst, auditVar.RecodeCode) ?? auditVar.RecodeCode.ToString();
            audit.OperateTaskCode = GetDesc(TaskVarLst, auditVar.TaskCode) ?? auditVar.TaskCode.ToString();
            audit.UserName = GetDesc(UserVarLst, auditVar.UserCode) ?? auditVar.UserCode.ToString();
            audit.IsSuccess = GetDesc(ResultVarLst, auditVar.ResultCode) != null;
            audit.ParamValLst = auditVar.ParamCodes.Select(code => GetDesc(RecordVarLst, code) ?? "").ToList();
            return true;
        }

        /// <summary>
        /// The first description of the table's entry of that class, or null.
        /// </summary>
        private static string GetDesc(List<IRecordVar> table, int code)
        {
            SOEParseTable entry = table == null ? null : table.OfType<SOEParseTable>().FirstOrDefault(e => e.SOEClass == code);
            return entry == null ? null : entry.DescLst[0];
        }
    }
}
