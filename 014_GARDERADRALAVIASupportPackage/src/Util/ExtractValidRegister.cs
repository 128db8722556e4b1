/*
 * Collects the names of registers that a command, a configuration tree or a record definition
 * refers to, returned as string lists without duplicates. Names come from three sources: Reg(name)
 * references inside expression text, register name properties on command functions, and register
 * objects turned into "region.register" strings. Every entry point builds a fresh list and merges
 * into it through AddRegName, which keeps only the first copy of each name, so output order
 * follows the order of discovery.
 */
using GARDERA.DRALAVIA.SupportPackage.Interface;
using GARDERA.DRALAVIA.SupportPackage.Src.XmlParser;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace GARDERA.DRALAVIA.SupportPackage.Src.Util
{
    /// <summary>
    /// 有效寄存器名称提取类
    /// </summary>
    public class ExtractValidRegister
    {
       /// <summary>
       /// For each function, the registers named in its condition are added first, then those named
       /// by the function itself according to its type. The value-setting types give their
       /// variable's DataName and any Reg(...) in the expression. The string-setting and
       /// multi-value types give their RegName. The read and write set types are expanded across a
       /// register range by AddCommandFuncMultiRegs. Any other function type contributes only its
       /// condition.
       /// </summary>
       public static List<string> ExtractValidRegNameLstFromCmd(XmlCommandMap cmd,RegisterInfo regInfo)
        {
            List<string> regNameLst = new List<string>();
            foreach (XMLFunctionBase func in cmd.FunNode)
            {
                AddRegName(GetRegNameFormCondition(func.condition), regNameLst);
                if (func.Type == XMLFunctionType.SetVarInt || func.Type == XMLFunctionType.SetVarUint || func.Type == XMLFunctionType.SetVarFP ||
                    func.Type == XMLFunctionType.SetVarDefault || func.Type == XMLFunctionType.SetVarMag || func.Type == XMLFunctionType.SetVarMax ||
                    func.Type == XMLFunctionType.SetVarMin || func.Type == XMLFunctionType.SetVarStep || func.Type == XMLFunctionType.SetVarValid ||
                    func.Type == XMLFunctionType.SetVarHide)
                {
                    XMLFunction_SetVarBase temp_func = func as XMLFunction_SetVarBase;
                    AddRegName(temp_func.Var.DataName, regNameLst);
                    AddRegName(GetRegNameFormCondition(temp_func.Expression.rawString), regNameLst);
                }
                else if (func.Type == XMLFunctionType.SetVarUnit || func.Type == XMLFunctionType.SetVarFormat || func.Type == XMLFunctionType.SetVarName ||
                    func.Type == XMLFunctionType.SetRegDataType)
                {
                    XMLFunction_SetVarStringBase temp_func = func as XMLFunction_SetVarStringBase;
                    AddRegName(temp_func.RegName, regNameLst);
                }
                else if (func.Type == XMLFunctionType.SetVarValidBit || func.Type == XMLFunctionType.SetVarInvalidBit || func.Type == XMLFunctionType.SetVarValidEnum ||
                    func.Type == XMLFunctionType.SetVarInvalidEnum)
                {
                    XMLFunction_SetVarMultipleValBase temp_func = func as XMLFunction_SetVarMultipleValBase;
                    AddRegName(temp_func.RegName, regNameLst);
                }
                else if (func.Type == XMLFunctionType.ReadRegSet)
                {
                    AddCommandFuncMultiRegs(func, regInfo,regNameLst);
                }
                else if (func.Type == XMLFunctionType.WriteRegSet)
                {
                    AddCommandFuncMultiRegs(func, regInfo, regNameLst);
                }
            }
            return regNameLst;
        }
        /// <summary>
        /// 将子节点中的寄存器加入到node中
        /// </summary>
        public static List<string> ExtractValidRegNameLstFromNode(TNode node)
        {
            // A leaf node with settings yields the registers named inside its settings, and any
            // other node yields the merged results of its children. Settings on a node that also
            // has children are therefore not read, and a leaf with no settings returns an empty
            // list.
            List<string> regNameLst = new List<string>();
            if (node.ChildrenNodes.Count == 0 && node.ConfigContentLst.Count > 0)
            {
                foreach (ConfigContentBase content in node.ConfigContentLst)
                {
                    List<string> regNameListTemp = GetRegNameFromConfigContent(content);
                    if(regNameListTemp.Count > 0)
                    {
                        AddRegName(regNameListTemp, regNameLst);
                    }
                        
                }
            }
            else
            {
                foreach (var childnode in node.ChildrenNodes)
                {
                    List<string> regNameListTemp = ExtractValidRegNameLstFromNode(childnode);
                    if (regNameListTemp.Count > 0)
                    {
                        AddRegName(regNameListTemp, regNameLst);
                    }
                }
            }
            return regNameLst;
        }
        /// <summary>
        /// 从录波策略文件中提取有效的寄存器名称
        /// </summary>
        /// <returns></returns>
        public static List<string> ExtractValidRegNameLstFromRecordXml(RecordXmlInfoBase recordXml)
        {
            List<string> regNameLst = new List<string>();
            List<RegisterBase> regList = new List<RegisterBase>();
            // A record with an execution command map contributes only its total pointer register.
            // Otherwise a DataRecorderXmlInfo or a subclass contributes each group's total pointer
            // register, plus any Reg(...) references in its interval, record count and variable
            // count pointer expressions. Any other record type gives an empty list.
            if (recordXml.RecordExecCmdMap != null)
            {
                RecordBasicInfo info = recordXml.RecordExecCmdMap.BasicInfo;
                if (info.TotalPointerReg != null)
                {
                    regList.Add(info.TotalPointerReg);
                }
            }
            else if(recordXml.GetType() == typeof(DataRecorderXmlInfo) || recordXml.GetType().IsSubclassOf(typeof(DataRecorderXmlInfo)))
            {
                DataRecorderXmlInfo info = recordXml as DataRecorderXmlInfo;
                if(info != null)
                {
                    DataRecorderConfigInfo configInfo = info.BasicInfo;
                    foreach(RecorderGroupConfig groupConfig in configInfo.GroupLst)
                    {
                        regList.Add(groupConfig.TotalPointerReg);
                        AddRegName(GetRegNameFormCondition(groupConfig.Interval), regNameLst);
                        AddRegName(GetRegNameFormCondition(groupConfig.RecordNum), regNameLst);
                        AddRegName(GetRegNameFormCondition(groupConfig.VarNumPointer), regNameLst);
                    }
                   
                }
            }
            // Register objects become names last, as the region name and register name joined by a
            // dot, after the expression names gathered above.
            foreach(RegisterBase reg in regList)
            {
                AddRegName(reg.RegionName + "." + reg.RegName, regNameLst);
            }
            return regNameLst;
        }
        /// <summary>
        /// Appends each source name that is missing from the destination, comparing strings by
        /// value. Duplicates within the source are dropped as well, since each added name is found
        /// by the next check. Each check scans the whole destination.
        /// </summary>
        public static void AddRegName(List<string> srcRegNameLst, List<string> dstRegNameLst)
        {
            foreach (string name in srcRegNameLst)
            {
                var Result = from reg in dstRegNameLst where reg == name select reg;
                if (Result.Count() == 0)
                {
                    dstRegNameLst.Add(name);
                }
            }
        }
        /// <summary>
        /// Single-name form of the merge above; the name is added only if no equal string is
        /// already present.
        /// </summary>
        public static void AddRegName(string srcRegName, List<string> dstRegNameLst)
        {
            var Result = from reg in dstRegNameLst where reg == srcRegName select reg;
            if (Result.Count() == 0)
            {
                dstRegNameLst.Add(srcRegName);
            }
        }

        private static List<string> GetRegNameFormCondition(string condition)
        {
            List<string> regNameLst = new List<string>();
            // Matches text such as Reg(Bus.Volt), capturing the word characters and dots between
            // the brackets. For "Reg(A.B)>Reg(C)+Reg(A.B)" the loop yields A.B, then C, and skips
            // the second A.B.
            Regex regexCond = new Regex(@"(?<type>Reg)\((?<name>[\w\.]+)\)");
            Match matchCond = regexCond.Match(condition);
            while (matchCond.Success)
            {
                string dataName = matchCond.Groups["name"].Value;
                var Result = from reg in regNameLst where reg == dataName select reg;
                if (Result.Count() == 0)
                {
                    regNameLst.Add(dataName);
                }
                // Removes only the first match and searches again from the start, so the loop ends
                // once every reference has been consumed.
                condition = regexCond.Replace(condition, "", 1);
                matchCond = regexCond.Match(condition);
            }
            return regNameLst;
        }
        private static List<string> GetRegNameFromConfigContent(ConfigContentBase content)
        {
            List<string> regNameLst = new List<string>();
            // Exact type checks are used, so subclasses of GroupContent or VectorContent do not
            // match here, and any other setting type contributes no names.
            if (content.GetType() == typeof(GroupContent))
            {
                GroupContent groupContent = content as GroupContent;
                foreach (ConfigContentBase childcontent in groupContent.ChildrenLst)
                {
                    // The test is on the outer content, which is a GroupContent inside this loop,
                    // so every child is passed back through this method.
                    if (content.GetType() == typeof(GroupContent))
                    {
                        List<string> regNameListTemp = GetRegNameFromConfigContent(childcontent);
                        if(regNameListTemp.Count > 0)
                        {
                            AddRegName(regNameListTemp, regNameLst);
                        }
                        
                    }
                    else if (content.GetType() == typeof(VectorContent))
                    {
                        VectorContent vecContent = content as VectorContent;
                        List<string> regNameListTemp = GetRegNameFormCondition(vecContent.RatedValue);
                        if(regNameListTemp.Count > 0)
                        {
                            AddRegName(regNameListTemp, regNameLst);
                        }
                        
                    }
                }
            }
            else if (content.GetType() == typeof(VectorContent))
            {
                // A vector setting yields the registers referenced in its rated-value expression.
                VectorContent vecContent = content as VectorContent;
                List<string> regNameListTemp = GetRegNameFormCondition(vecContent.RatedValue);
                if(regNameListTemp.Count > 0)
                {
                    AddRegName(regNameListTemp, regNameLst);
                }
                
            }
            return regNameLst;
        }
        /// <summary>
        /// Reads the register name, start register, region and count from a read or write set
        /// function; any other type returns at once.
        /// </summary>
        private static void AddCommandFuncMultiRegs(XMLFunctionBase func, RegisterInfo regInfo, List<string> regNameLst)
        {
            string regs = String.Empty;
            string regStart = String.Empty;
            string regionName = String.Empty;
            ushort regNum = 0;
            if (func.Type == XMLFunctionType.ReadRegSet)
            {
                XMLFunction_ReadRegSet temp_func = func as XMLFunction_ReadRegSet;
                regs = temp_func.RegName;
                regStart = temp_func.StartRegName;
                regionName = temp_func.RegionName;
                regNum = temp_func.RegNum;
            }
            else if(func.Type == XMLFunctionType.WriteRegSet)
            {
                XMLFunction_WriteRegSet temp_func = func as XMLFunction_WriteRegSet;
                regs = temp_func.RegName;
                regStart = temp_func.StartRegName;
                regionName = temp_func.RegionName;
                regNum = temp_func.RegNum;
            }
            else
            {
                return;
            }
            int index = 0;
            // Nothing is added unless exactly one region has the requested name and the start
            // register is found in it.
            IEnumerable<RegisterRegion> regionTemps = from obj in regInfo.RegionList where obj.RegionName == regionName select obj;
            if (regionTemps.Count() == 1)
            {
                RegisterRegion regionTemp = regionTemps.First();
                int StartIndex = regionTemp.RegList.FindIndex(reg => reg.RegName.Equals(regStart));
                if (StartIndex >= 0)
                {
                    // When the start register's RegCount is below regNum, registers from the start
                    // onward are added while the running total of their RegCount stays within
                    // regNum. For example, with regNum 4 and counts 2, 2 and 1, totals of 2 and 4
                    // add the first two registers and a total of 5 stops the loop. Otherwise the
                    // function's own RegName string is added as given.
                    if (regionTemp.RegList[StartIndex].RegCount() < regNum)
                    {
                        for (int i = StartIndex; i < regionTemp.RegList.Count; i++)
                        {
                            index += regionTemp.RegList[i].RegCount();
                            if(index > regNum)
                            {
                                break;
                            }
                            AddRegName(regionTemp.RegionName + "." + regionTemp.RegList[i].RegName, regNameLst);
                        }
                    }
                    else
                    {
                        AddRegName(regs, regNameLst);
                    }
                }
            }
        }
       
    }
}
