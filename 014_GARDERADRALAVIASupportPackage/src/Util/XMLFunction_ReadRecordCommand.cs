/*
 * Decodes device records described by XML function nodes. XmlReadRecordCommandMap runs every
 * function node against a register accessor and keeps the register-set reads. It then walks the
 * configured region from the named start register and decodes each register's words into a value
 * keyed "Region.Register". XmlParseRecordCommandMap cuts a byte buffer into records of
 * RegNumPerRecord registers each. For each record it fills a record object and a DateTime_Inter
 * from the ReadRegAddr nodes, in order, and passes them to the virtual ParseInterVar. Both maps
 * share BasicInfo from the base class. ExecuteRead needs RegInfo set before any register-set node
 * is decoded, and ExecuteParse needs a non-zero RegNumPerRecord.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using GARDERA.DRALAVIA.SupportPackage.Interface;
using GARDERA.DRALAVIA.SupportPackage.Properties;
using GARDERA.DRALAVIA.SupportPackage.Src.XmlParser;
using GARDERA.DRALAVIA.EasyConfig;

namespace GARDERA.DRALAVIA.SupportPackage.Src.Util
{
	/// <summary>
	/// 记录访问指令
	/// </summary>
    public abstract class XmlRecordCommandMapBase : XMLFunctionMap
	{
        /// <summary>
        /// Record layout shared by both maps. Every constructor below creates it, and the
        /// parameterised ones fill the start address, comm code and record count.
        /// </summary>
        public RecordBasicInfo BasicInfo;
		
		public XmlRecordCommandMapBase(XMLFunctionMapType cmdType)
			: base(cmdType)
		{
		}

		/// <summary>
		/// Accepts only the exact, case-sensitive names ReadRegAddr and WriteRegAddr. Any other
		/// string, including null, returns false.
		/// </summary>
		public override bool XmlFuncCheck(string funcName)
		{
            if (funcName == "ReadRegAddr" || funcName == "WriteRegAddr")
			{
				return true;
			}
			else
			{
				return false;
			}
			
		}

        /// <summary>
        /// Checks the fields by trying to build a DateTime and catching the out-of-range exception.
        /// The built value is thrown away. The year passed is one more than dateInter.Year.
        /// </summary>
        protected bool VerifyDatetimeInter(DateTime_Inter dateInter)
        {
            DateTime curTime;
            try
            {
                // A millisecond field below 1000 is used as is. Larger values are divided by 1000,
                // so 1500 is checked as 1, and 1,000,000 becomes 1000 and fails.
                curTime = new DateTime(dateInter.Year + 1, dateInter.Month, dateInter.Day, dateInter.Hour, dateInter.Min, dateInter.Sec,
                    dateInter.MSec < 1000 ? dateInter.MSec : dateInter.MSec / 1000);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

	}

	public class XmlReadRecordCommandMap : XmlRecordCommandMapBase
    {
        /// <summary>
        /// Register layout searched by region and register name when register sets are decoded. The
        /// parameterless constructor leaves it null.
        /// </summary>
        public RegisterInfo RegInfo;

        public XmlReadRecordCommandMap()
            : base(XMLFunctionMapType.ReadRecordCommand)
        {
            BasicInfo = new RecordBasicInfo();
        }

        /// <summary>
        /// RegNumPerRecord keeps its default here. regInfo is a class instance, so this map shares
        /// it with the caller rather than holding a copy.
        /// </summary>
        public XmlReadRecordCommandMap(int addrStart, CommCode code, int total, string readCommand, RegisterInfo regInfo)
            : base(XMLFunctionMapType.ReadRecordCommand)
        {
            BasicInfo = new RecordBasicInfo();
            BasicInfo.AddrStart = addrStart;
            BasicInfo.Code = code;
            BasicInfo.RecordTotal = total;
            BasicInfo.ReadCommand = readCommand;
            RegInfo = regInfo;
        }

        /// <summary>
        /// Works in two passes. First it runs every node in FunNode order and stops with an
        /// exception naming the record at the first node that fails, so later nodes never run. Then
        /// it decodes each collected register set and merges the results. The merge uses
        /// Dictionary.Add, so two sets that yield the same Region.Register key throw
        /// ArgumentException. A set whose region or start register is not found adds nothing.
        /// </summary>
        public virtual Dictionary<string, object> ExecuteRead(string recordName, IRegisterAccessor regAccess)
        {
            List<XMLFunction_ReadRegSet> lstReadRegSet = new List<XMLFunction_ReadRegSet>();

            Dictionary<string, object> rtuRawData = new Dictionary<string, object>();
            foreach (XMLFunctionBase xmlFunNode in FunNode)
            {
                // Needed only to satisfy XMLNodeRun's ref parameter. Its value is not read
                // afterwards.
                string str = "";
                //将xml文件中解析的数据存储到lstReadRegSet函数集中
                if (!xmlFunNode.XMLNodeRun(regAccess, ref str, false))
                {
                    throw new Exception(string.Format(Resources.Ex_ReadRecordFailed, recordName));
                }

                // Only register-set nodes carry RawData to decode. Other node types are run above
                // but contribute no values.
                if (xmlFunNode.Type == XMLFunctionType.ReadRegSet)
                {
                    XMLFunction_ReadRegSet readRegSet = xmlFunNode as XMLFunction_ReadRegSet;

                    lstReadRegSet.Add(readRegSet);
                }
            }

            foreach (XMLFunction_ReadRegSet readRegSet in lstReadRegSet)
            {
                //读寄存器集合并进行解析
                Dictionary<string, object> rtu = ParseSingleReadRegSet(readRegSet);
                if (rtu != null && rtu.Count > 0)
                {
                    foreach (var item in rtu)
                    {
                        rtuRawData.Add(item.Key,item.Value);
                    }
                }  
            }
            return rtuRawData;
        }

        /// <summary>
        /// Lays the set's RawData over consecutive RegList entries, starting at StartRegName. It
        /// takes whole registers while their word total fits RegNum, then converts each register
        /// from its slice according to RegDataType. A missing region or start register yields an
        /// empty dictionary.
        /// </summary>
        private Dictionary<string,object> ParseSingleReadRegSet(XMLFunction_ReadRegSet readSet)
        {
            Dictionary<string, object> rtData = new Dictionary<string, object>();
            
            // 获取寄存器
            RegisterRegion region = RegInfo.GetRegisterRegion(readSet.RegionName);
            if (null == region)
            {
                return rtData;
            }
            
            RegisterBase regStart = region.GetRegister(readSet.StartRegName);
            if (null == regStart)
            {
                return rtData;
            }
            int iStart = region.RegList.IndexOf(regStart);
           
            // 计算最后一个寄存器
            int tmp = 0;
            // iEnd starts at iStart, so the start register is always decoded, even when it alone
            // is wider than RegNum. Example: RegNum 5 and three 2-word registers: 2 and 4 fit, 6
            // would not, so iEnd stops at the second register and the fifth word is not used.
            int iEnd = iStart;
            for (int i = iStart; i < region.RegList.Count; i++)
            {
                int itemRegCount = region.RegList[i].RegCount();
                if (itemRegCount + tmp > readSet.RegNum)
                {
                    break;
                }
                tmp += itemRegCount;
                iEnd = i;
            }

            //这部分代码参考SvrProxy::ParseRecordData
           int raw = 0;
            // raw is the word offset into RawData. It grows by each register's width, so registers
            // consume the data back to back in RegList order.
            for (int i = iStart; i<=iEnd; i++ )
            {
                RegisterBase itemReg = region.RegList[i];
                // Same dotted form that RegisterInfo.GetRegister(string) splits back into region
                // and register.
                string varName = region.RegionName + "." + itemReg.RegName;

                // A bare object stays as the value when no case below applies, such as a 16-bit
                // type wider than one word, a date type of the wrong width, or an unlisted type.
                // The key is still added.
                object val = new object();

                ushort[] rawData = new ushort[itemReg.RegCount()];
                // Array.Copy throws ArgumentException if RawData holds fewer words than the
                // selected registers need.
                Array.Copy(readSet.RawData, raw, rawData, 0, itemReg.RegCount());
                raw += itemReg.RegCount();

                // 29字节 和 4字节类型 对应结构体各个成员变量（时间数据类型）
                // Microsoft.Scripting.ArgumentTypeException: 未能将类型为“GARDERA.DRALAVIA.EasyConfig.ModbusInt16”的对象强制转换为类型“System.UInt16”

                byte[] regs = null;
                // A two-word value is rebuilt with the high word first on the wire. Words 0x1234
                // and 0x5678 become 0x12345678 for the little-endian BitConverter. A four-word
                // value is rebuilt the same way. Any other width leaves regs null.
                if (rawData.Length == 2)
                {
                    regs = new byte[4];
                    Array.Copy(BitConverter.GetBytes(rawData[1]), 0, regs, 0, 2);
                    Array.Copy(BitConverter.GetBytes(rawData[0]), 0, regs, 2, 2);
                }
                else if (rawData.Length == 4)
                {
                    regs = new byte[8];
                    for (int w = 0; w < 4; w++)
                    {
                        Array.Copy(BitConverter.GetBytes(rawData[3 - w]), 0, regs, w * 2, 2);
                    }
                }
                
                switch (itemReg.RegDataType)
                {
                    case VarType.UINT16:
                    case VarType.INT16:
                        if (rawData.Length == 1)
                        {
                            val = rawData[0];
                        }
                        break;
                    case VarType.UINT32:
                        // For a register that is neither two nor four words wide, regs is null and
                        // BitConverter throws ArgumentNullException. The same holds for INT32 and
                        // FP32.
                        val =  BitConverter.ToUInt32(regs, 0);
                        break;
                    case VarType.INT32:
                        val = BitConverter.ToInt32(regs, 0);
                        break;
                    case VarType.FP32:
                        val = BitConverter.ToSingle(regs, 0);
                        break;
                    // regs holds eight bytes for a four-word register.
                    case VarType.UINT64:
                        val = BitConverter.ToUInt64(regs, 0);
                        break;
                    case VarType.INT64:
                        val = BitConverter.ToInt64(regs, 0);
                        break;
                        
                    case VarType.DATETIME:
                        // YY MM dd HH mm ss ms
                        // (MM-DD, YY)(ss-mm, HH)(no use, ms)
                        if (rawData.Length == 4)
                        {
                            // GetBytes returns host byte order. On a little-endian host, index 0
                            // is a word's low byte and index 1 its high byte, which is how each
                            // word is split into two fields here.
                            byte[] regs1 = BitConverter.GetBytes(rawData[0]);
                            byte[] regs2 = BitConverter.GetBytes(rawData[1]);
                            byte[] regs3 = BitConverter.GetBytes(rawData[2]);


                            // Example: a high byte of 24 is at most 100, so the year becomes 2024.
                            // A value from 101 to 255 is kept as is.
                            int year = regs1[1];
                            if (year <= 100)
                            {
                                year += 2000;
                            }
                            val = new DateTime_T(year, regs1[0], regs2[1], regs2[0], regs3[1], regs3[0], rawData[3]); //days,msec
                        }
                        break;
                    // Uses the same byte split as DATETIME but over three words, with no
                    // millisecond word.
                    case VarType.DATETIMENOMS:
                        // YY MM dd HH mm ss
                        // (MM-DD, YY)(ss-mm, HH)(ms, no use )
                        // FFFF 0024 0012 180B 0009 0000
                        if (rawData.Length == 3)
                        {
                            byte[] regs1 = BitConverter.GetBytes(rawData[0]);
                            byte[] regs2 = BitConverter.GetBytes(rawData[1]);
                            byte[] regs3 = BitConverter.GetBytes(rawData[2]);


                            int year = regs1[1];
                            if (year <= 100)
                            {
                                year += 2000;
                            }
                            val = new DateTimeNoMs(year, regs1[0], regs2[1], regs2[0], regs3[1], regs3[0]);
                        }
                        break;
                    // Uses the same three-word split, but passes 0 in place of the low byte of the
                    // third word, so that byte is ignored.
                    case VarType.DATETIMENOMIN:
                        // YY MM dd - HH ss00
                        // (MM-DD, YY) (00, HH)(00, ss)
                        // FFFF 0024 0012 0000 0012 0000
                        if (rawData.Length == 3)
                        {
                            byte[] regs1 = BitConverter.GetBytes(rawData[0]);
                            byte[] regs2 = BitConverter.GetBytes(rawData[1]);
                            byte[] regs3 = BitConverter.GetBytes(rawData[2]);

                            int year = regs1[1];
                            if (year <= 100)
                            {
                                year += 2000;
                            }
                            val = new DateTimeNoMs(year, regs1[0], regs2[1], regs2[0], regs3[1], 0);
                        }
                        break;
                    
                }

                rtData.Add(varName, val);
            }

            return rtData;
        }
	}

	/// <summary>
	/// Parses record bytes that have already been read, using BasicInfo for the record size and the
	/// ReadRegAddr nodes in FunNode to place each field.
	/// </summary>
	public class XmlParseRecordCommandMap : XmlRecordCommandMapBase
	{
        public List<IRecordVar> RecordVarLst
        {
            get;
            set;
        }

		public XmlParseRecordCommandMap()
			: base(XMLFunctionMapType.ParseRecordCommand)
		{
            BasicInfo = new RecordBasicInfo();
		}
        /// <summary>
        /// Sets RegNumPerRecord, which ExecuteParse uses as the record size in registers. The
        /// parameterless constructor leaves it at its default.
        /// </summary>
        public XmlParseRecordCommandMap(int addrStart, CommCode code, int total, int regNumPerRecord)
            : base(XMLFunctionMapType.ParseRecordCommand)
        {
            BasicInfo = new RecordBasicInfo();
            BasicInfo.AddrStart = addrStart;
            BasicInfo.Code = code;
            BasicInfo.RecordTotal = total;
            BasicInfo.RegNumPerRecord = regNumPerRecord;
        }

        public virtual List<IParsedRawData> ExecuteParse(string recordName, string clsName, ushort startAddr, byte[] inData)
        {
            // Whole records only. Example: RegNumPerRecord 10 and 45 bytes gives count 2, so bytes
            // 0-19 and 20-39 are parsed and the last 5 are ignored. A RegNumPerRecord of 0 throws
            // DivideByZeroException.
            int count = inData.Length / (BasicInfo.RegNumPerRecord * 2);
            List<IParsedRawData> rstLst = new List<IParsedRawData>();

            for (int i = 0; i < count; i++)
            {
                byte[] tmpData = new byte[BasicInfo.RegNumPerRecord * 2];
                Array.Copy(inData, i * BasicInfo.RegNumPerRecord * 2, tmpData, 0, BasicInfo.RegNumPerRecord * 2);

                IParsedRawData parsedData = GetParsedRecordData(recordName, clsName, startAddr, tmpData);
                // Records that cannot be parsed are left out, so the list may be shorter than
                // count.
                if (parsedData != null)
                {
                    rstLst.Add(parsedData);
                }
                // Advances the address by one record per pass, so the second record above gets
                // startAddr+10. In an unchecked context the ushort wraps past 65535 instead of
                // throwing.
                startAddr += (ushort)BasicInfo.RegNumPerRecord;
            }

            return rstLst;
        }

        /// <summary>
        /// Creates the result object for recordName and two intermediate objects by reflection. It
        /// then reads data in sequence, RegNum*2 bytes per ReadRegAddr node in FunNode order.
        /// Returns null if either intermediate object is missing or ParseInterVar reports failure.
        /// </summary>
        protected virtual IParsedRawData GetParsedRecordData(string recordName, string clsName, ushort startAddr, byte[] data)
        {
            int startIndex = 0;

            IParsedRawData parsedData = CreateParsedData(recordName);
            RecordInterVarBase tmpInterVar = CreateInterValInst(clsName) as RecordInterVarBase;
            DateTime_Inter tmpDatetimeVar = CreateInterValInst("DateTime_Inter") as DateTime_Inter;

            // CreateInterValInst only builds RecordInterVarBase and DateTime_Inter, so any other
            // clsName leaves tmpInterVar null and drops the record.
            if (tmpInterVar == null || tmpDatetimeVar == null)
                return null;

            foreach (XMLFunctionBase fun in FunNode)
            {
                if (fun.Type == XMLFunctionType.ReadRegAddr)
                {
                    XMLFunction_ReadRegAddr raa = fun as XMLFunction_ReadRegAddr;
                    byte[] raaData = new byte[raa.RegNum * 2];
                    // Throws if data is shorter than the total RegNum*2 of all ReadRegAddr nodes.
                    Array.Copy(data, startIndex, raaData, 0, raa.RegNum * 2);
                    // Reverses the whole slice, so the byte order and the word order both flip. A
                    // four-byte field 12 34 56 78 becomes 78 56 34 12, which is the little-endian
                    // layout of 0x12345678.
                    Array.Reverse(raaData);
                    startIndex += raaData.Length;
                    
                    string[] varName = raa.GetVarName();
                    object[] varValue = raa.ConvertToVarData(raaData);

                    // Values are set only when there is exactly one per variable name. Otherwise
                    // this node's bytes are still consumed, but nothing is set.
                    if (varValue != null && varValue.Length == varName.Length)
                    {
                        for (int index = 0; index < varName.Length; index++)
                        {
                            // Names take the form Class.Property. A prefix equal to clsName goes
                            // to the record object and DateTime_Inter goes to the time object. Any
                            // other prefix is ignored.
                            string[] name = varName[index].Split('.');

                            if (name[0].Equals(clsName))
                            {
                                tmpInterVar.SetPropertyVal(name[1], varValue[index]);
                            }
                            else if (name[0].Equals("DateTime_Inter"))
                            {
                                tmpDatetimeVar.SetPropertyVal(name[1], varValue[index]);
                            }
                        }
                    }
                }
            }

            // Attached only after all nodes have run, so it carries every DateTime_Inter field set
            // by any node.
            tmpInterVar.StampTime = tmpDatetimeVar;

            if (!ParseInterVar(tmpInterVar, parsedData,-1))
            {
                return null;
            }

            return parsedData;
        }
        
        /// <summary>
        /// 创建中间变量实例
        /// </summary>
        /// <param name="clsName">变量类型名</param>
        /// <returns>中间变量数据</returns>
        protected virtual InterVarBase CreateInterValInst(string clsName)
        {
            InterVarBase data = null;
            const string assemblyName = "GARDERA.DRALAVIA.SupportPackage";
            // Loads the support assembly by name and creates Interface.<clsName> through its
            // parameterless constructor. Assembly.CreateInstance returns null for a type it cannot
            // find, and any name other than the two below also returns null.
            string clsPathName = @"GARDERA.DRALAVIA.SupportPackage.Interface." + clsName;

            if (clsName.Equals("RecordInterVarBase"))
            {
                data = (RecordInterVarBase)Assembly.Load(assemblyName).CreateInstance(clsPathName);
            }
            else if (clsName.Equals("DateTime_Inter"))
            {
                data = (DateTime_Inter)Assembly.Load(assemblyName).CreateInstance(clsPathName);
            }

            return data;
        }

        protected IParsedRawData CreateParsedData(string recordName)
        {
            IParsedRawData data = null;
            // Exact names are matched first. The three substring and prefix checks below then
            // override that choice in order, so the last match wins: EnergyBillRecorder over
            // FaultRecord over 550SOE. A name matching none of them returns null, and a null name
            // throws at Contains.
            switch (recordName)
            {
                case "SOE":
                case "PQLOG":
                    data = new ParsedRawSOE();
                    break;
                case "SimpleRecorder":
                    data = new ParsedRawSOE();
                    data.DataType = RecordDataType.kSimpleRecord;
                    break;
                case "AuditRecord":
                    data = new ParsedRawAudit();
                    break;
                case "DailyFrozenData":
                case "ThisMaxDemand":
                case "LastMaxDemand":
                case "ThisMaxLog":
                case "ThisMinLog":
                case "LastMaxLog":
                case "LastMinLog":
                    data = new ParsedRecordDataBase();
                    break;
                case "MonthlyFrozenData":
                    data = new ParsedMonthlyFrozenData();
                    break;
            }

            if (recordName.Contains("550SOE"))
            {
                data = new ParsedRawSOE();
            }

            if (recordName.StartsWith("FaultRecord"))
            {
                data = new ParsedRawFault();
            }

            if (recordName.Contains("EnergyBillRecorder"))
            {
                data = new ParsedRawSOE();
                data.DataType = RecordDataType.kSimpleRecord;
            }

            return data;
        }

        /// <summary>
        /// 解析
        /// </summary>
        /// <param name="interVar">变量值</param>
        /// <param name="parsedData">双一维数组</param>
        /// <param name="varIndex">变量排序</param>
        /// <returns>成功与否</returns>
        protected virtual bool ParseInterVar(RecordInterVarBase interVar, IParsedRawData parsedData, Int16 varIndex = -1)
        {
            if (varIndex > -1)
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// Stores one value according to DataType. General records add it to RecordValDict, and
        /// monthly frozen data adds either a time-stamped entry or a plain one. SOE and other kinds
        /// store nothing. Dictionary.Add throws on a repeated RegId.
        /// </summary>
        private void AddData(IParsedRawData recordData, string RegId, float val, DateTime_Inter dateInter)
        {
            ParsedRecordDataBase tmpData;
            switch (recordData.DataType)
            {
                default:
                    return;
                case RecordDataType.kGeneralRecord:
                    tmpData = recordData as ParsedRecordDataBase;
                    tmpData.RecordValDict.Add(RegId, val);
                    return;
                case RecordDataType.kMonthlyFrozenData:
                    break;
                case RecordDataType.kSOE:
                    return;
            }

            ParsedMonthlyFrozenData monthFrozenData = recordData as ParsedMonthlyFrozenData;
            if (dateInter != null)
            {
                // Each timed value overwrites the shared StampTime, so the record keeps the time
                // of the last value added.
                monthFrozenData.StampTime = dateInter.GetSystemFormatTime();
                ParsedRecordDataBase timedData = new ParsedRecordDataBase();
                timedData.RecordValDict.Add(RegId, val);
                monthFrozenData.RecordVarWithTimeLst.Add(timedData);
            }
            else
            {
                monthFrozenData.RecordValDict.Add(RegId, val);
            }
        }
    }
}
