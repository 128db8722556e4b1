/*
 * Turns a device-model XML document into RegInfo.RegionList. Each root child named registerregion
 * or virtualregisterregion (case-insensitive) becomes a RegisterRegion, and that element's
 * children become registers. Parse drives ParseRegisterRegionXElement for each region. Multi-item
 * data types are expanded by type-specific generators into several registers, plus a header
 * register placed at the front of the region. A duplicate region name, or a duplicate register
 * name within a region, throws an exception. A bad AddrStart, an empty region or an unknown root
 * element makes Parse return false instead.
 */
using System;
using System.Xml.Linq;
using GARDERA.DRALAVIA.SupportPackage.Interface;

namespace GARDERA.DRALAVIA.SupportPackage.Src.XmlParser
{
    public class XmlParser_Register : XmlParser_DeviceModelBase
    {
        public RegisterInfo RegInfo { get; set; }

        public XmlParser_Register(String devType, ProtocolType protocol, String version) : base(devType, protocol, version)
        {
            RegInfo = new RegisterInfo();
        }

        protected override bool Parse(XDocument xmlDoc)
        {
            // A null document, or a root that CheckDevModelXml rejects, fails before RegionList is
            // touched.
            if (xmlDoc == null || !CheckDevModelXml(xmlDoc.Root))
                return false;
            // Clearing first keeps repeated Parse calls from piling up regions. After a false
            // return or an exception, the regions added before the failure stay in the list.
            RegInfo.RegionList.Clear();
            foreach (XElement regionXE in xmlDoc.Root.Elements())
            {
                RegisterRegion region = null;

                // Names are lowercased before comparing, so "RegisterRegion" and "REGISTERREGION"
                // both match.
                if (regionXE.Name.ToString().ToLowerInvariant().Equals("registerregion"))
                {
                    int addrStart = -1;
                    // AddrStart must parse as an int, otherwise the whole document is rejected.
                    if (!int.TryParse(GetAttr_t(regionXE, "AddrStart").Trim(), out addrStart))
                    {
                        return false;
                    }

                    region = new RegisterRegion(GetAttr_t(regionXE, "Name").Trim(), addrStart,
                        ConvertRegRegionType(GetAttr_t(regionXE, "Type").Trim()));
                }
                else if (regionXE.Name.ToString().ToLowerInvariant().Equals("virtualregisterregion"))
                {
                    // A virtual region has no base address (-1) and NoFeature, so its registers
                    // need their own Addr or act as placeholders.
                    region = new RegisterRegion(GetAttr_t(regionXE, "Name").Trim(), -1,
                        RegCommFeature.NoFeature);
                }
                // Any root child with another name leaves region null. ParseRegisterRegionXElement
                // then returns false, which fails the whole parse.
                if (!ParseRegisterRegionXElement(regionXE, region))
                {
                    return false;
                }

                //检查重命名
                if (RegInfo.VerifyRegionRename(region.RegionName))
                {
                    // A repeated region name throws rather than returning false, so callers must
                    // handle both outcomes.
                    throw new Exception("存在重名寄存器区域：" + region.RegionName);
                }
                RegInfo.RegionList.Add(region);
            }
            return true;
        }


        /// <summary>
        /// 解析RegisterRegion
        /// </summary>
        private bool ParseRegisterRegionXElement(XElement regionXle, RegisterRegion region)
        {
            // A region element with no children is rejected as well.
            if (regionXle == null || !regionXle.HasElements || region == null) return false;

            // addr carries over between child elements. It starts at the region's AddrStart, an
            // Addr attribute replaces it, and an entity register without Addr recomputes it from
            // the previous entity register.
            int addr = region.AddrStart;
            //增加对virtualRegisterRegion的解析
            foreach (var regXE in regionXle.Elements())
            {
                RegisterBase reg = null;
                String rw = GetAttr_t(regXE, "RW");
                String addrAttr = GetAttr_t(regXE, "Addr");
                String regNumAttr = GetAttr_t(regXE, "RegNum");
                // Merge type precedence: Profibus switches the default, and an explicit MergeType
                // attribute overrides both.
                var mergeType = MergeType.KEbonRegNoAllow_DAYUSINGLEPHASE;
                if (this.Protocol == ProtocolType.Profibus) mergeType = MergeType.ProfibusRegNoAllow;
                String mergeTypeStr = GetAttr_t(regXE, "MergeType");
                if (!String.IsNullOrEmpty(mergeTypeStr))
                {
                    mergeType = ConvertMergeType(mergeTypeStr.Trim());
                }
                int regNum = -1;
                if (addrAttr != null)
                {
                    ushort temp = 0;
                    // If TryParse fails, temp is 0, so an Addr such as "70000" or "-1" gives
                    // address 0 rather than an error.
                    ushort.TryParse(addrAttr, out temp);
                    addr = temp;
                }
                if (regNumAttr != null)
                {
                    // regNum stays -1 when RegNum is absent. A present but unparsable value
                    // becomes 0, because TryParse zeroes its out argument on failure.
                    int.TryParse(regNumAttr, out regNum);
                }
                // The RW attribute decides the kind: with it the element is an entity Register,
                // without it a VirtualRegister placeholder.
                if (rw != null) //实体寄存器
                {
                    VarType regDataType = ConvertVarType(GetAttr_t(regXE, "Type").Trim());
                    // The raw type string is kept alongside the enum because HARMONICDATA_COMMON
                    // needs the original text to build its layout.
                    String regDataTypeStr = GetAttr_t(regXE, "Type").Trim();
                    RWType regRWType = ConvertRegRWType(rw);
                    String regName = regXE.Value.Trim();
                    // Handling Special FixedTime Class  (多数据项类型)
                    if (addrAttr == null && region.RegList.Count>0)
                    {
                        //把AddrStart设置为上一个实体寄存器的后一个地址
                        Register preReg = null;
                        // Finds the nearest entity register by scanning back from the end,
                        // skipping virtual ones. For example, if it has Addr 100 and RegCount() 2,
                        // the new register starts at 102.
                        if (region.RegList[region.RegList.Count - 1].RegType == RegisterType.Entity)
                            preReg = region.RegList[region.RegList.Count - 1] as Register;
                        else
                        {
                            for (int idx = region.RegList.Count - 2; idx >= 0; idx--)
                            {
                                if (region.RegList[idx].RegType == RegisterType.Entity)
                                {
                                    preReg = region.RegList[idx] as Register;
                                    break;
                                }
                            }
                        }
                        // An Addr-less entity register that follows only virtual registers cannot
                        // be placed, so the parse throws.
                        if (preReg == null) throw new Exception("实体寄存器区域中查询不到实体寄存器");
                        addr = preReg.Addr + preReg.RegCount();
                    }
                    
                    // When the list is still empty and Addr is missing, addr keeps the region's
                    // AddrStart, or the last value an Addr attribute set.
                    if (IsMultipleType(regDataType))
                    {
                        // Expands the type into its member registers starting at addr and appends
                        // them to the region.
                        GenerateClassRegLst(region, regName, (ushort)addr, regRWType, regDataType, regDataTypeStr);

                        //增加一个虚拟寄存器，存储类型
                        reg = new Register(region.RegionName, regName, regDataType, regRWType, region.RegionType, -1, -1);
                        (reg as Register).RegDataTypeString = regDataTypeStr;
                        // The header register gets Addr -1 and RegNum -1 and only records the
                        // type. It is checked for duplicates here because continue skips the check
                        // further down.
                        HandleRenamedRegInRegion(region, reg.RegName);
                        // Inserted at index 0 rather than appended. Because of continue, it also
                        // never gets mergeType assigned.
                        region.RegList.Insert(0, reg);
                        continue;
                    }
                    else
                    {
                        // An ordinary entity register uses the current addr and the regNum parsed
                        // above.
                        reg = new Register(region.RegionName, regName, regDataType, regRWType, region.RegionType,
                            addr, regNum);
                    }
                }
                else
                {
                    // Virtual Register As Place Holder {RegDataType: Type}   Region.A
                    reg = new VirtualRegister(region.RegionName, regXE.Value.Trim(), ConvertVarType(GetAttr_t(regXE, "Type").Trim()), regNum);
                }
                //检查重命名
                HandleRenamedRegInRegion(region, reg.RegName);
                // Set after the duplicate check, so a rejected name never reaches the list.
                reg.RegMergeType = mergeType;
                region.RegList.Add(reg);
            }
            return true;
        }


        /// <summary>
        /// Called before every add, so any repeated name, including one produced by an expanded
        /// type, aborts the whole parse with an exception naming the region and the register.
        /// </summary>
        private void HandleRenamedRegInRegion(RegisterRegion region, String regName)
        {
            if (region.VerifyRegRename(regName))
            {
                throw new Exception("寄存器区域：" + region.RegionName + "存在重名寄存器：" + regName);
            }
        }

        /// <summary>
        /// Only these types go down the expansion path in ParseRegisterRegionXElement. Every other
        /// type becomes a single Register.
        /// </summary>
        private bool IsMultipleType(VarType regDataType)
        {
            if (regDataType == VarType.DAILYPROFILEPARAM
                || regDataType == VarType.SPECIALDAYPARAM
                || regDataType == VarType.SPECIALDAYPARAM_HIGHESTBYTEFIXED_0
                || regDataType == VarType.HARMONICDATA_63
                || regDataType == VarType.HARMONICDATA_3I_31
                || regDataType == VarType.HARMONICDATA_3U_31
                || regDataType == VarType.HARMONICDATA_4I_4U_63
                || regDataType == VarType.HARMONICDATA_4U_4I_63
                || regDataType == VarType.HARMONICDATA_3U_4I_63_UINT16
                || regDataType == VarType.HARMONICDATA_4I_4U_63_UINT16
                || regDataType == VarType.HARMONICDATA_COMMON)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Matching is case-insensitive. Any other text, including an empty string, maps to
        /// NoFeature.
        /// </summary>
        private RegCommFeature ConvertRegRegionType(String type)
        {
            if (type.ToLowerInvariant().Equals("normal"))
            {
                return RegCommFeature.NORMAL;
            }
            else if (type.ToLowerInvariant().Equals("secret"))
            {
                return RegCommFeature.SECRET;
            }
            else if (type.ToLowerInvariant().Equals("command"))
            {
                return RegCommFeature.COMMAND;
            }
            return RegCommFeature.NoFeature;
        }

        /// <summary>
        /// Dispatches on the data type to the matching generator. A type with no case adds nothing.
        /// HARMONICDATA_COMMON is the only case that also passes the raw type string.
        /// </summary>
        private void GenerateClassRegLst(RegisterRegion region, String regName, ushort addrStart, RWType rw, VarType regDataType, String regDataTypeStr)
        {
            switch (regDataType)
            {
                case VarType.DATETIME:
                    GenerateDateTimeRegLst(region, addrStart, rw, regName);
                    break;
                case VarType.DATETIMENOMIN:
                case VarType.DATETIMENOMS:
                    GenerateDateTimeNoMsRegLst(region, addrStart, rw, regName);
                    break;
                case VarType.DAILYPROFILEPARAM:
                    GenerateDailyProfileRegLst(region, addrStart, rw, regName);
                    break;
                case VarType.SPECIALDAYPARAM:
                case VarType.SPECIALDAYPARAM_HIGHESTBYTEFIXED_0:
                    GenerateSpecialDayParamRegLst(region, addrStart, rw, regName);
                    break;
                case VarType.HARMONICDATA_COMMON:
                    GenerateHarmonicData_Common_RegLst(region, addrStart, rw, regName, regDataTypeStr);
                    break;
                case VarType.HARMONICDATA_63:
                    GenerateHarmonicData_63_RegLst(region, addrStart, rw, regName);
                    break;
                case VarType.HARMONICDATA_3I_31:
                    GenerateHarmonicData_3I_31_RegLst(region, addrStart, rw, regName);
                    break;
                case VarType.HARMONICDATA_3U_31:
                    GenerateHarmonicData_3U_31_RegLst(region, addrStart, rw, regName);
                    break;
                case VarType.HARMONICDATA_3U_4I_63_UINT16:
                    GenerateHarmonicData_3U_4I_63_Uint16_RegLst(region, addrStart, rw, regName);
                    break;
                case VarType.HARMONICDATA_4U_4I_63:
                    GenerateHarmonicData_4U_4I_63_RegLst(region, addrStart, rw, regName);
                    break;
                case VarType.HARMONICDATA_4I_4U_63:
                    GenerateHarmonicData_4I_4U_63_RegLst(region, addrStart, rw, regName);
                    break;
                case VarType.HARMONICDATA_4I_4U_63_UINT16:
                    GenerateHarmonicData_4I_4U_63_Uint16_RegLst(region, addrStart, rw, regName);
                    break;
                default:
                    break;
            }
        }

        private void GenerateDateTimeRegLst(RegisterRegion region, ushort addrStart, RWType rw, String regName)
        {
            // Generated names are prefixed with "RegionName.regName", so region "A" and name "T"
            // give the prefix "A.T".
            String preRegName = region.RegionName + "." + regName;
            var lst = DateTime_T.GenerateClassRegLst(region, addrStart, preRegName, rw);
            // A null or empty list adds nothing. Otherwise each generated register goes through
            // the duplicate-name check before it is appended, in the order returned.
            if (lst != null && lst.Count > 0)
            {
                foreach (var reg in lst)
                {
                    HandleRenamedRegInRegion(region, reg.RegName);
                    region.RegList.Add(reg);
                }
            }
        }

        /// <summary>
        /// Shared by DATETIMENOMIN and DATETIMENOMS, which get the same layout.
        /// </summary>
        private void GenerateDateTimeNoMsRegLst(RegisterRegion region, ushort addrStart, RWType rw, String regName)
        {
            String preRegName = region.RegionName + "." + regName;
            var lst = DateTimeNoMs.GenerateClassRegLst(region, addrStart, preRegName, rw);
            if (lst != null && lst.Count > 0)
            {
                foreach (var reg in lst)
                {
                    HandleRenamedRegInRegion(region, reg.RegName);
                    region.RegList.Add(reg);
                }
            }
        }

        private void GenerateDailyProfileRegLst(RegisterRegion region, ushort addrStart, RWType rw, String regName)
        {
            String preRegName = region.RegionName + "." + regName;
            var lst = DailyProfileParam.GenerateClassRegLst(region, addrStart, preRegName, rw);
            if (lst != null && lst.Count > 0)
            {
                foreach (var reg in lst)
                {
                    HandleRenamedRegInRegion(region, reg.RegName);
                    region.RegList.Add(reg);
                }
            }
        }

        /// <summary>
        /// Both special-day variants produce the same register layout.
        /// </summary>
        private void GenerateSpecialDayParamRegLst(RegisterRegion region, ushort addrStart, RWType rw, String regName)
        {
            String preRegName = region.RegionName + "." + regName;
            var lst = SpecialDayParam.GenerateClassRegLst(region, addrStart, preRegName, rw);
            if (lst != null && lst.Count > 0)
            {
                foreach (var reg in lst)
                {
                    HandleRenamedRegInRegion(region, reg.RegName);
                    region.RegList.Add(reg);
                }
            }
        }

        private void GenerateHarmonicData_Common_RegLst(RegisterRegion region, ushort addrStart, RWType rw, String regName, String typeStr)
        {
            String preRegName = region.RegionName + "." + regName;
            // Unlike the other generators, this one is an instance built from the type string, so
            // the layout depends on that text.
            HarmonicData_Common hData = new HarmonicData_Common(typeStr);
            var lst = hData.GenerateClassRegLst(region, addrStart, preRegName, rw);
            if (lst != null && lst.Count > 0)
            {
                foreach (var reg in lst)
                {
                    HandleRenamedRegInRegion(region, reg.RegName);
                    region.RegList.Add(reg);
                }
            }
        }

        /// <summary>
        /// Same prefix, check and append pattern, for the 3I_31 harmonic layout.
        /// </summary>
        private void GenerateHarmonicData_3I_31_RegLst(RegisterRegion region, ushort addrStart, RWType rw, String regName)
        {
            String preRegName = region.RegionName + "." + regName;
            var lst = HarmonicData_3I_31.GenerateClassRegLst(region, addrStart, preRegName, rw);
            if (lst != null && lst.Count > 0)
            {
                foreach (var reg in lst)
                {
                    HandleRenamedRegInRegion(region, reg.RegName);
                    region.RegList.Add(reg);
                }
            }
        }

        private void GenerateHarmonicData_3U_31_RegLst(RegisterRegion region, ushort addrStart, RWType rw, String regName)
        {
            String preRegName = region.RegionName + "." + regName;
            var lst = HarmonicData_3U_31.GenerateClassRegLst(region, addrStart, preRegName, rw);
            if (lst != null && lst.Count > 0)
            {
                foreach (var reg in lst)
                {
                    HandleRenamedRegInRegion(region, reg.RegName);
                    region.RegList.Add(reg);
                }
            }
        }

        private void GenerateHarmonicData_63_RegLst(RegisterRegion region, ushort addrStart, RWType rw, String regName)
        {
            String preRegName = region.RegionName + "." + regName;
            var lst = HarmonicData_63.GenerateClassRegLst(region, addrStart, preRegName, rw);
            if (lst != null && lst.Count > 0)
            {
                foreach (var reg in lst)
                {
                    HandleRenamedRegInRegion(region, reg.RegName);
                    region.RegList.Add(reg);
                }
            }
        }

        /// <summary>
        /// Same pattern, for the 4U_4I_63 layout.
        /// </summary>
        private void GenerateHarmonicData_4U_4I_63_RegLst(RegisterRegion region, ushort addrStart, RWType rw, String regName)
        {
            String preRegName = region.RegionName + "." + regName;
            var lst = HarmonicData_4U_4I_63.GenerateClassRegLst(region, addrStart, preRegName, rw);
            if (lst != null && lst.Count > 0)
            {
                foreach (var reg in lst)
                {
                    HandleRenamedRegInRegion(region, reg.RegName);
                    region.RegList.Add(reg);
                }
            }
        }

        /// <summary>
        /// Same pattern, for the 3U_4I_63 UINT16 layout.
        /// </summary>
        private void GenerateHarmonicData_3U_4I_63_Uint16_RegLst(RegisterRegion region, ushort addrStart, RWType rw, String regName)
        {
            String preRegName = region.RegionName + "." + regName;
            var lst = HarmonicData_3U_4I_63_Uint16.GenerateClassRegLst(region, addrStart, preRegName, rw);
            if (lst != null && lst.Count > 0)
            {
                foreach (var reg in lst)
                {
                    HandleRenamedRegInRegion(region, reg.RegName);
                    region.RegList.Add(reg);
                }
            }
        }

        private void GenerateHarmonicData_4I_4U_63_RegLst(RegisterRegion region, ushort addrStart, RWType rw, String regName)
        {
            String preRegName = region.RegionName + "." + regName;
            var lst = HarmonicData_4I_4U_63.GenerateClassRegLst(region, addrStart, preRegName, rw);
            if (lst != null && lst.Count > 0)
            {
                foreach (var reg in lst)
                {
                    HandleRenamedRegInRegion(region, reg.RegName);
                    region.RegList.Add(reg);
                }
            }
        }

        /// <summary>
        /// Same pattern, for the 4I_4U_63 UINT16 layout. Registers are appended after any already
        /// in the region.
        /// </summary>
        private void GenerateHarmonicData_4I_4U_63_Uint16_RegLst(RegisterRegion region, ushort addrStart, RWType rw, String regName)
        {
            String preRegName = region.RegionName + "." + regName;
            var lst = HarmonicData_4I_4U_63_Uint16.GenerateClassRegLst(region, addrStart, preRegName, rw);
            if (lst != null && lst.Count > 0)
            {
                foreach (var reg in lst)
                {
                    HandleRenamedRegInRegion(region, reg.RegName);
                    region.RegList.Add(reg);
                }
            }
        }
    }
}
