/*
 * Holds the register map built from configuration: named regions, each with a start address, a
 * communication feature and an ordered register list, plus protocol timing settings. Every lookup
 * is a linear scan. A register can be found by region and name, by a dotted "Region.Register"
 * string, or by absolute address among entity registers. The Add methods reject a duplicate name
 * rather than replace it. Clone rebuilds the lists and calls Clone on each item, so adding to or
 * removing from a copy's lists leaves the source unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.SupportPackage.Properties;
using GARDERA.DRALAVIA.SupportPackage.Interface;
using GARDERA.DRALAVIA.SupportPackage.Src.Util;


namespace GARDERA.DRALAVIA.SupportPackage.Src.XmlParser
{
    #region 寄存器配置xml节点解析类
    /// <summary>
    /// 寄存器
    /// </summary>
    public class RegisterRegion
    {
        public readonly string RegionName = null;
        public readonly int AddrStart = 0;
        public readonly RegCommFeature RegionType = RegCommFeature.NORMAL;
        /// <summary>
        /// Order matters: record decoding walks this list by index and lays consecutive registers
        /// over raw data.
        /// </summary>
        public List<RegisterBase> RegList = new List<RegisterBase>();

        public RegisterRegion(string name, int addr, RegCommFeature region)
        {
            RegionName = name;
            AddrStart = addr;
            RegionType = region;
        }
        /// <summary>
        /// Names match exactly and are case-sensitive. RES always yields null, even when a register
        /// of that name exists, so Add lets any number of RES registers in.
        /// </summary>
        public RegisterBase GetRegister(string name)
        {
            if (name == "RES")
            {
                return null;
            }
            foreach (RegisterBase reg in RegList)
            {
                if (reg.RegName == name)
                {
                    return reg;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns false and leaves the list unchanged when the name is already present, apart from
        /// RES as noted above.
        /// </summary>
        public bool Add(RegisterBase reg)
        {
            if (null != GetRegister(reg.RegName))
            {
                return false;
            }
            RegList.Add(reg);
            return true;
        }

        /// <summary>
        /// Throws for any RegionType outside the three listed values.
        /// </summary>
        public string RegionTypeDesc()
        {
            switch (RegionType)
            {
                case RegCommFeature.NORMAL:
                    return Resources.NormalRegister;
                case RegCommFeature.SECRET:
                    return Resources.SecretRegister;
                case RegCommFeature.COMMAND:
                    return Resources.CommandRegister;
                default:
                    throw new Exception(Resources.UnknowRegister + RegionType.ToString());
            }
        }

        public RegisterRegion Clone()
        {
            RegisterRegion cloneObj = new RegisterRegion(RegionName, AddrStart, RegionType);
            foreach (RegisterBase regItem in RegList)
            {
                cloneObj.RegList.Add(regItem.Clone());
            }
            return cloneObj;
        }

        /// <summary>
        /// True when any register already has this name, including RES, which GetRegister would not
        /// report.
        /// </summary>
        public bool VerifyRegRename(string regName)
        {
            var name = from reg in RegList
                       where reg.RegName == regName
                       select reg;
            if (name.Count() > 0)
            {
                return true;
            }
            return false;
        }
    }

	/// <summary>
    /// 寄存器信息
    /// </summary>
    public class RegisterInfo
	{
	    /// <summary>
	    /// Lookups by name return the first match, and Add keeps region names unique.
	    /// </summary>
	    public List<RegisterRegion> RegionList = new List<RegisterRegion>();

        public ProtocolType Protocol = ProtocolType.Modbus;
        public int TcpFrameInterval = 50000;                // tcp-ms
        public int SetParamsDelay = 0;                      // 设置结束后，对表发送对时
        public int SerialFrameInterval = 0;                 // 串口-ms
        public int ComRetryTimes = 3;                       // 串口-次
        
        public RegisterInfo()
        {
        }

		public RegisterInfo(ProtocolType protocol, int tcpInterTime, int delay, int serialInterTime, int comRetry)
		{
            this.Protocol = protocol;
            this.TcpFrameInterval = tcpInterTime;
            this.SetParamsDelay = delay;
            this.SerialFrameInterval = serialInterTime;
            this.ComRetryTimes = comRetry;
		}
        public RegisterRegion GetRegisterRegion(string name)
        {
            foreach (RegisterRegion region in RegionList)
            {
                if (region.RegionName == name)
                {
                    return region;
                }
            }
            return null;
        }

	    public RegisterBase GetRegister(string regionRegName)
        {
            // Resolves only names with exactly one dot. "Region.Reg" is split and looked up, while
            // "Reg" or "A.B.C" returns null.
            string[] item=regionRegName.Split('.');
            if (item.Length == 2)
            {
                RegisterRegion region = GetRegisterRegion(item[0]);
                if (region != null)
                {
                    return region.GetRegister(item[1]);
                }
            }
            return null;
        }

        /// <summary>
        /// Scans regions in list order and skips any whose AddrStart is above regAddr. It then
        /// compares the absolute Addr of Entity registers only. The first match wins, so an address
        /// found in two regions resolves to the earlier one.
        /// </summary>
        public RegisterBase GetRegister(int regAddr)
        {
            foreach (RegisterRegion region in RegionList)
            {
                if (region.AddrStart <= regAddr)
                {
                    foreach (RegisterBase reg in region.RegList)
                    {
                        if (reg.RegType == RegisterType.Entity)
                        {
                            Register entity = reg as Register;
                            if (entity.Addr == regAddr)
                            {
                                return entity;
                            };
                        }
                    }
                }
            }
            return null;
        }

        public RegisterBase GetRegister(string regionName, string regName)
        {
            RegisterRegion region = GetRegisterRegion(regionName);
            if (region != null)
            {
                return region.GetRegister(regName);
            }
            return null;
        }

        /// <summary>
        /// Returns false without adding when a region of that name exists.
        /// </summary>
        public bool Add(RegisterRegion region)
        {
            if (null != GetRegisterRegion(region.RegionName))
            {
                return false;
            }
            RegionList.Add(region);
            return true;

        }
        /// <summary>
        /// Expects the dotted "Region.Register" form, so a name without a region prefix returns
        /// false.
        /// </summary>
        public bool IsExistRegister(string regName)
        {
            if (null == GetRegister(regName))
            {
                return false;
            }
            return true;
        }

        public RegisterInfo Clone()
        {
            RegisterInfo  cloneObj = new RegisterInfo(Protocol, TcpFrameInterval, SetParamsDelay, SerialFrameInterval, ComRetryTimes);

            foreach(RegisterRegion regionItem in RegionList)
            {
                cloneObj.RegionList.Add(regionItem.Clone());
            }
            return cloneObj;
        }

        /// <summary>
        /// True when any region already uses this name.
        /// </summary>
        public bool VerifyRegionRename(string regionName)
        {
            var region = from reg in RegionList
                         where reg.RegionName == regionName
                         select reg;
            if (region.Count() > 0)
            {
                return true;
            }
            return false;
        }
    }
    #endregion

}
