/*
 * Turns a raw SOE event record, already split into named intermediate values, into a ParsedRawSOE
 * with timestamp, description, type, alarm level and a list of formatted record values.
 * ParseInterVar is the entry point: it normalises and checks the timestamp, then ParseSOE looks up
 * a SOEParseTable by class and subclass in the inherited RecordVarLst. Only when
 * ProtectRecordVarLst has been set does ParseProtect do the same for the protection class pair.
 * Each table's RecordValLst drives a loop that reads values from VarValues by keys such as
 * RecordVal0. Values are joined across several keys when a register type is configured, or built
 * from the hi/lo pair when a key is missing. Descriptions come from the table's description lists,
 * its DPI list, or a self-check options string.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Collections.Generic;
using GARDERA.DRALAVIA.SupportPackage.Interface;
using GARDERA.DRALAVIA.SupportPackage.Properties;

namespace GARDERA.DRALAVIA.SupportPackage.Src.Util
{
    /// <summary>
    /// SOE专用解析类
    /// </summary>
    public class XmlParseSOECommandMap : XmlParseRecordCommandMap
    {
        /// <summary>
        /// 保信SOE信号解析对象列表
        /// </summary>
        public List<IRecordVar> ProtectRecordVarLst;

        /// <summary>
        /// 创建内部变量实例
        /// </summary>
        /// <param name="clsName">变量类型名</param>
        /// <returns>变量对象，需要继承至IExtendVar</returns>
        protected override InterVarBase CreateInterValInst(string clsName)
        {
            // Only the names SOE_Inter and DateTime_Inter produce an instance; any other name
            // returns null. The type is resolved by reflection as
            // GARDERA.DRALAVIA.SupportPackage.Interface plus the given name, in the assembly
            // loaded by its name.
            InterVarBase obj = null;
            string namespaceStr = "GARDERA.DRALAVIA.SupportPackage";
            string instStr = "GARDERA.DRALAVIA.SupportPackage.Interface." + clsName;
            if (clsName.Equals("SOE_Inter"))
            {
                obj = (SOE_Inter)Assembly.Load(namespaceStr).CreateInstance(instStr);
            }
            else if (clsName.Equals("DateTime_Inter"))
            {
                obj = (DateTime_Inter)Assembly.Load(namespaceStr).CreateInstance(instStr);
            }

            return obj;
        }

        /// <summary>
        /// 解析变寄存器量
        /// </summary>
        /// <param name="interVar">临时变量对象</param>
        /// <param name="parsedData">解析后的结果</param>
        /// <param name="varIndex">变量实例下标</param>
        /// <returns>true解析成功，false解析失败</returns>
        protected override bool ParseInterVar(RecordInterVarBase interVar, IParsedRawData parsedData, short varIndex = -1)
        {
            SOE_Inter soeVar = interVar as SOE_Inter;
            // A year below 100 is taken as a two-digit year in the 2000s, so 23 becomes 2023
            // before the date is validated.
            if(soeVar.StampTime.Year < 100)
            {
                soeVar.StampTime.Year += 2000;
            }
            // Returns false when the intermediate value is not an SOE_Inter or the timestamp fails
            // validation. These are the only false results here, because ParseSOE and ParseProtect
            // both return true on every branch.
            if (soeVar == null || !VerifyDatetimeInter(soeVar.StampTime))
            {
                return false;
            }

            ParsedRawSOE soeObj = parsedData as ParsedRawSOE;
            soeObj.StampTime = soeVar.StampTime.GetSystemFormatTime();

            // Protection parsing runs only when a protection table list has been assigned; without
            // this check the foreach in QueryProtectParseTable would enumerate a null list and
            // throw.
            if (ProtectRecordVarLst == null)
                return ParseSOE(soeObj, soeVar);

            return ParseSOE(soeObj, soeVar) && ParseProtect(soeObj, soeVar);

        }

        /// <summary>
        /// 将SOE解析为结构
        /// </summary>
        /// <param name="soeObj">SOE解析类</param>
        /// <param name="interVar">SOE临时变量</param>
        /// <returns>true是解析成功，false解析失败</returns>
        private bool ParseSOE(ParsedRawSOE soeObj, SOE_Inter interVar)
        {
            // An unknown class pair falls through to the else branch, which fills placeholder text
            // and an empty value list but still reports success.
            var soe = QuerySoeParseTable(interVar.Class, interVar.SubClass);
            if (soe != null)
            {
                int recordValIndex = 0;
                // The top-level description is looked up with index 0 and no record config, so
                // GetDescFromLst reads RecordVal0 as stored when it needs a value.
                soeObj.Desc = GetDescFromLst(soe, interVar, recordValIndex, soe.DescLst, null);
                soeObj.AlarmLevelDesc = BasicInfo.AlarmEnumList.Find(x => x.Key == interVar.AlarmLevel).Value;
                soeObj.Type = soe.SOEType;
                soeObj.ValLst = new List<RecordValue>();
                // nSkipNext carries how many extra RecordVal keys the previous record consumed, so
                // the next record starts after them. Example: an int32 record at index 3 built
                // from two 2-byte keys reads RecordVal3 and RecordVal4 and returns skip 1. The
                // index becomes 4 after the increment, then 5 at the top of the next pass.
                int nSkipNext = 0;
                foreach (RecordValueRawConfig record in soe.RecordValLst)
                {
                    if (nSkipNext > 0)
                    {
                        recordValIndex += nSkipNext;
                        nSkipNext = 0;
                    }
                    RecordValue value = new RecordValue();
                    value.Format = record.Format;
                    value.Unit = record.Unit;
                    value.Mag = record.Mag;
                    value.EnumList = record.EnumList;
                    // ParseType is compared case-insensitively. A record with any other parse type
                    // is still added, with only Format, Unit, Mag and EnumList set.
                    if(record.ParseType.ToLowerInvariant() == "normal")
                    {
                        value.Value = QueryRecordValByIndex(interVar, recordValIndex, record, out nSkipNext);
                        // recordValIndex has not been advanced yet, so the description refers to
                        // the same key as the value just read.
                        value.Desc = GetDescFromLst(soe, interVar, recordValIndex, record.DescLst, record);
                    }
                    else if(record.ParseType.ToLowerInvariant() == "adselfcheck")
                    {
                        value.Value = null;
                        // Self-check records read RecordVal0 whatever their position, and carry
                        // their result only in Desc.
                        value.Desc = GetAdSelfCheckDesc(interVar, record.ParseTypeOpts);
                    }
                    recordValIndex++;
                    soeObj.ValLst.Add(value);
                }
                // A valid, non-negative channel number is prepended as the first value, so the
                // configured record values shift down by one in ValLst.
                if (interVar.ChanNumberValid && interVar.ChanNumber > -1)
                {
                    soeObj.ValLst.Insert(0, new RecordValue() { Format = "%d", Value = interVar.ChanNumber, Mag = 1, Desc = Resources.ChannelNo });
                }
                return true;
            }
            else
            {
                soeObj.Desc = string.Format("未知类型: {0}", interVar.Class);
                soeObj.Type = string.Format("未知描述: {0}", interVar.SubClass);
                soeObj.ValLst = new List<RecordValue>();
            }
            return true;
        }

        /// <summary>
        /// 将保护SOE解析为结构
        /// </summary>
        /// <param name="soeObj">SOE解析类</param>
        /// <param name="interVar">SOE临时变量</param>
        /// <returns>true是解析成功，false解析失败</returns>
        private bool ParseProtect(ParsedRawSOE soeObj, SOE_Inter interVar)
        {
            // Reached only when ProtectRecordVarLst is non-null. The lookup uses ProtectClass and
            // ProtectSubClass instead of Class and SubClass.
            var soe = QueryProtectParseTable(interVar.ProtectClass, interVar.ProtectSubClass);
            if (soe != null)
            {
                int recordValIndex = 0;
                soeObj.ProtectDesc = GetProtectDescFromLst(soe, interVar, recordValIndex, soe.DescLst);
                soeObj.ProtectType = soe.SOEType;
                soeObj.ProtectValLst = new List<RecordValue>();
                // Unlike ParseSOE, there is no skip counting and no EnumList copy: each protection
                // record maps to exactly one index, read through QueryRecordProtectValByIndex.
                foreach (RecordValueRawConfig record in soe.RecordValLst)
                {

                    RecordValue value = new RecordValue();
                    value.Format = record.Format;
                    value.Unit = record.Unit;
                    value.Mag = record.Mag;
                    if (record.ParseType.ToLowerInvariant() == "normal")
                    {
                        value.Value = QueryRecordProtectValByIndex(interVar, recordValIndex);
                        value.Desc = GetProtectDescFromLst(soe, interVar, recordValIndex, record.DescLst);
                    }
                    else if (record.ParseType.ToLowerInvariant() == "adselfcheck")
                    {
                        value.Value = null;
                        value.Desc = GetAdSelfCheckDesc(interVar, record.ParseTypeOpts);
                    }

                    recordValIndex++;
                    soeObj.ProtectValLst.Add(value);
                }
                if (interVar.ChanNumberValid && interVar.ChanNumber > -1)
                {
                    soeObj.ProtectValLst.Insert(0, new RecordValue() { Format = "%d", Value = interVar.ChanNumber, Mag = 1, Desc = Resources.ChannelNo });
                }
                return true;
            }
            else
            {
                // An unknown protection class pair gives placeholder text with the raw numbers and
                // an empty list, and still returns true.
                soeObj.ProtectDesc = string.Format("未知类型: {0}", interVar.ProtectClass);
                soeObj.ProtectType = string.Format("未知描述: {0}", interVar.ProtectSubClass);
                soeObj.ProtectValLst = new List<RecordValue>();
            }
            return true;
        }

        /// <summary>
        /// 从描述集合中取出SOE描述
        /// </summary>
        /// <param name="soe">SOE解析类</param>
        /// <param name="soeInterVar">SOE变量</param>
        /// <param name="descLst">描述集合</param>
        /// <returns></returns>
        private string GetDescFromLst(SOEParseTable soe, SOE_Inter soeInterVar, int recordValIndex, List<string> descLst, RecordValueRawConfig recordConfig)
        {
            string desc = "";
            // Two-state descriptions need at least two DPI values and two descriptions. DPI entry
            // i matches description i. OnOffState takes priority when it is non-negative.
            // Otherwise the record value's string form is matched against the DPI list. A value
            // that matches no DPI entry gives index -1, and the description stays empty.
            if (soe.DPILst.Count >= 2 && descLst.Count >= 2)
            {
                // 若DPLst中有正确的值，则根据相应的值取出描述
                if (soeInterVar.OnOffState >= 0)
                {
                    // OnOffState is compared as text, so a state of 1 matches a DPI entry of "1".
                    var index = soe.DPILst.FindIndex(x => x.Equals(soeInterVar.OnOffState.ToString()));
                    if (index >= 0)
                        desc = descLst[index];
                }
                else
                {
                    int skipNext = 0;
                    // When called for the top-level description, recordConfig is null, so the
                    // stored value is formatted as is. A typed, multi-key value is converted
                    // first. The skip count is discarded here.
                    var recordVal = QueryRecordValByIndex(soeInterVar, recordValIndex, recordConfig, out skipNext).ToString();
                    int index = soe.DPILst.FindIndex(x => x.Equals(recordVal));
                    if (index >= 0)
                        desc = descLst[index];
                }
            }
            else if (descLst.Count == 1)
            {
                // With fewer than two DPI values or descriptions, a single description is used as
                // is; zero descriptions give an empty string.
                desc = descLst[0];
            }

            return desc;
        }

        /// <summary>
        /// 从描述集合中取出保护SOE描述
        /// </summary>
        /// <param name="soe">SOE解析类</param>
        /// <param name="soeInterVar">SOE变量</param>
        /// <param name="descLst">描述集合</param>
        /// <returns></returns>
        private string GetProtectDescFromLst(SOEParseTable soe, SOE_Inter soeInterVar, int recordValIndex, List<string> descLst)
        {
            string desc = "";
            // Only a list of exactly one description yields text; any other count gives an empty
            // string.
            if (descLst.Count == 1)
            {
                desc = descLst[0];
            }
            return desc;
        }

        /// <summary>
        /// 通过索引号查询记录值
        /// </summary>
        /// <param name="soeInterVar">SOE变量</param>
        /// <param name="recordValIndex">记录值内部变量下标</param>
        /// <param name="recordConfig">记录值内部变量配置</param>
        /// <param name="skipNext">是否跳过下一个内部变量</param>
        /// <returns>记录值</returns>
        public object QueryRecordValByIndex(SOE_Inter soeInterVar, int recordValIndex, RecordValueRawConfig recordConfig, out int skipNext)
        {
            skipNext = 0;
            object value = 0;
            // Keys are RecordVal followed by the decimal index, such as RecordVal2.
            var key = "RecordVal" + recordValIndex.ToString();
            if (soeInterVar.VarValues.ContainsKey(key))
            {
                // Without a register type the stored object is returned unconverted.
                if(recordConfig == null || string.IsNullOrEmpty(recordConfig.RegType))
                {
                    value = soeInterVar.VarValues[key];
                }
                else
                {
                    // The number of keys to join is the type's byte size divided by the size of
                    // the stored chunk at this index. For example, fp64 (8 bytes) over 2-byte
                    // chunks joins four keys and sets skipNext to 3. Every joined key must exist
                    // and hold a byte array.
                    int byteLength = VarDataByteLength(recordConfig);
                    int subByteLen = ((byte[])soeInterVar.VarValues[key]).Length;
                    int varCount = byteLength / subByteLen;
                    skipNext = varCount - 1;
                    List<byte> data = new List<byte>();
                    for(int i = 0; i < varCount; ++i)
                    {
                        data.AddRange((byte[])soeInterVar.VarValues["RecordVal" + (recordValIndex + i)]);
                    }
                    value = ConvertToVarData(data.ToArray(), recordConfig);
                }
            }
            else
            {
                // A missing key falls back to the 32-bit value assembled from RecordValHi and
                // RecordValLo, or 0 when either half is invalid.
                value = CalcRecordValByHiLo(soeInterVar);
            }

            return value;
        }

        /// <summary>
        /// 通过索引号查询保护记录值
        /// </summary>
        /// <param name="soeInterVar">SOE变量</param>
        /// <param name="recordValIndex">记录值内部变量下标</param>
        /// <returns>记录值</returns>
        public object QueryRecordProtectValByIndex(SOE_Inter soeInterVar, int recordValIndex)
        {
            object value = 0;
            // Index 0 has its own field and validity flag rather than a VarValues key.
            if (recordValIndex == 0)
            {
                if (soeInterVar.ProtectRecordVal0Valid)
                {
                    value = soeInterVar.ProtectRecordVal0;
                }
                else
                {
                    value = CalcRecordValByHiLo(soeInterVar);
                }
            }
            else
            {
                // Later indexes use keys such as ProtectRecordVal1. A missing key falls back to
                // the hi/lo value.
                var key = "ProtectRecordVal" + recordValIndex.ToString();
                if (soeInterVar.VarValues.ContainsKey(key))
                {
                    value = soeInterVar.VarValues[key];
                }
                else
                {
                    value = CalcRecordValByHiLo(soeInterVar);
                }
            }
            return value;
        }

        /// <summary>
        /// 获取变量字节数
        /// </summary>
        /// <param name="recordConfig">记录值内部变量配置</param>
        /// <returns>字节数</returns>
        private int VarDataByteLength(RecordValueRawConfig recordConfig)
        {
            // Sizes are in bytes. An unrecognised type counts as 1, and ConvertToVarData has no
            // case for it, so its value comes back null.
            int byteLength = 1;
            switch (recordConfig.RegType)
            {
                case "int16":
                    byteLength = 2;
                    break;
                case "uint16":
                    byteLength = 2;
                    break;
                case "int32":
                    byteLength = 4;
                    break;
                case "uint32":
                    byteLength = 4;
                    break;
                case "int64":
                    byteLength = 8;
                    break;
                case "uint64":
                    byteLength = 8;
                    break;
                case "fp32":
                    byteLength = 4;
                    break;
                case "fp64":
                    byteLength = 8;
                    break;
                case "datatimenoms":
                    byteLength = 6;
                    break;
                case "uint32enum":
                    byteLength = 4;
                    break;
                default:
                    break;
            }

            return byteLength;
        }

        /// <summary>
        /// 转化类型
        /// </summary>
        /// <param name="data"> 待转化数据</param>
        /// <param name="recordConfig">记录值内部变量配置</param>
        /// <returns> 转化后的数据</returns>
        private object ConvertToVarData(byte[] data, RecordValueRawConfig recordConfig)
        {
            object value = null;
            // BitConverter reads in the machine's byte order, so on little-endian hosts the first
            // joined key supplies the least significant bytes.
            switch (recordConfig.RegType)
            {
                case "int16":
                    value = BitConverter.ToInt16(data, 0);
                    break;
                case "uint16":
                    value = BitConverter.ToUInt16(data, 0);
                    break;
                case "int32":
                    value = BitConverter.ToInt32(data, 0);
                    break;
                case "uint32":
                    value = BitConverter.ToUInt32(data, 0);
                    break;
                case "int64":
                    value = BitConverter.ToInt64(data, 0);
                    break;
                case "uint64":
                    value = BitConverter.ToUInt64(data, 0);
                    break;
                case "fp32":
                    value = BitConverter.ToSingle(data, 0);
                    break;
                case "fp64":
                    value = BitConverter.ToDouble(data, 0);
                    break;
                case "datatimenoms":
                    // The six bytes run from seconds up to year. For example, bytes
                    // {30,15,8,25,12,23} become "2023/12/25 08:15:30.000", and the milliseconds
                    // are always zero.
                    value = String.Format("{0}/{1:D2}/{2:D2} {3:D2}:{4:D2}:{5:D2}.000", data[5] + 2000, data[4], data[3], data[2], data[1], data[0]);
                    break;
                case "uint32enum":
                    // The 32-bit value is used as a key into the record's EnumList, and the
                    // matching text becomes the value.
                    var val = BitConverter.ToUInt32(data, 0);
                    value = recordConfig.EnumList.Find(x => x.Key == val).Value;
                    break;
            }
            return value;
        }

        /// <summary>
        /// 两字节的值根据hi/lo处理值,returnValue=(hi&lt;&lt;16)|(lo&amp;0xffff)
        /// </summary>
        /// <param name="soeInterVar">SOE变量</param>
        /// <returns>记录值</returns>
        private float CalcRecordValByHiLo(SOE_Inter soeInterVar)
        {
            // Returns 0 unless both halves are valid.
            float value = 0;
            if (soeInterVar.RecordValHiValid && soeInterVar.RecordValLoValid)
            {
                // Each half is truncated to 16 bits and the bytes are laid out low half first. On
                // a little-endian host, hi=1 and lo=2 give 0x00010002 = 65538, which is then
                // returned as a float.
                byte[] high = BitConverter.GetBytes((Int16)soeInterVar.RecordValHi);
                byte[] low = BitConverter.GetBytes((Int16)soeInterVar.RecordValLo);
                byte[] val = new byte[4] { low[0], low[1], high[0], high[1] };
                value = BitConverter.ToInt32(val, 0);
            }

            return value;
        }

        /// <summary>
        /// 查询SOE解析表
        /// </summary>
        /// <param name="cls">SOE分类</param>
        /// <param name="subCls">SOE分类</param>
        /// <returns>查询到的解析表，否则返回null</returns>
        private SOEParseTable QuerySoeParseTable(int cls, int subCls)
        {
            // Linear search: the first table whose class and subclass both match wins, and entries
            // that are not SOEParseTable are skipped.
            foreach (IRecordVar obj in RecordVarLst)
            {
                SOEParseTable soe = obj as SOEParseTable;
                if (soe != null && soe.SOEClass == cls && soe.SOESubclass == subCls)
                {
                    return soe;
                }
            }
            return null;
        }

        /// <summary>
        /// 查询保护SOE解析表
        /// </summary>
        /// <param name="cls">SOE分类</param>
        /// <param name="subCls">SOE分类</param>
        /// <returns>查询到的解析表，否则返回null</returns>
        private SOEParseTable QueryProtectParseTable(int cls, int subCls)
        {
            // Same search as QuerySoeParseTable, but over the protection tables.
            foreach (IRecordVar obj in ProtectRecordVarLst)
            {
                SOEParseTable soe = obj as SOEParseTable;
                if (soe != null && soe.SOEClass == cls && soe.SOESubclass == subCls)
                {
                    return soe;
                }
            }
            return null;
        }

        /// <summary>
        /// 获取自检填写值
        /// </summary>
        /// <param name="soeInterVar">SOE变量</param>
        /// <param name="opts">ParseTypeOpts值</param>
        /// <returns>填写的描述</returns>
        private string GetAdSelfCheckDesc(SOE_Inter soeInterVar, string opts)
        {
            // opts has the form "channel format;fail format=name0,name1,...", and each format
            // takes one {0} placeholder.
            string[] allOpts = opts.Split(';');
            // RecordVal0 packs the channel id in its low 16 bits and a fail bit mask in its high
            // 16 bits. For example, 0x00050003 gives channel 3 and mask 5.
            uint data = Convert.ToUInt32(soeInterVar.VarValues["RecordVal0"]);
            uint chnId = data & 0xffff;
            uint failState = data >> 16 & 0xffff;
            StringBuilder desc = new StringBuilder();
            desc.AppendFormat(allOpts[0], chnId);
            // With a zero mask only the channel text is returned, and the second option part is
            // never read.
            if(failState != 0)
            {
                string[] failOpts = allOpts[1].Split('=');
                string[] failList = failOpts[1].Split(',');
                StringBuilder resDesc = new StringBuilder();
                bool isFirst = false;
                // Bit i of the mask selects name i, so mask 5 picks names 0 and 2, joined as
                // "name0,name2". Set bits beyond the name count are ignored. isFirst becomes true
                // after the first name, so a comma goes before every later name.
                for(int i = 0; i < failList.Length; ++i)
                {
                    if((failState >> i & 0x0001) == 1U)
                    {
                        if(isFirst)
                        {
                            resDesc.Append(",");
                        }
                        resDesc.Append(failList[i]);
                        isFirst = true;
                    }
                }
                // The fail text is appended only when at least one set bit has a name.
                if(resDesc.ToString() != string.Empty)
                {
                    desc.AppendFormat(failOpts[0], resDesc);
                }
            }
            return desc.ToString();
        }
    }
}
