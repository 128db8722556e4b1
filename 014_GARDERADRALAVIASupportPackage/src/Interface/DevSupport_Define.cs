/*
 * Plain data classes describe the protocol support catalogue. A DeviceSupportList holds
 * DeviceSupport entries keyed by device type, and each DeviceSupport holds ProtocolVersion entries
 * keyed by version name plus ProtocolType, along with menu-style OptionSeg and Option groups. The
 * font classes describe the layouts of the code table and the glyph patterns. The add methods look
 * up the key first and return false on a duplicate, so entries added only through them stay unique
 * by that key. Lookups scan their lists in order and return the first match or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GARDERA.DRALAVIA.SupportPackage.Interface
{
    /// <summary>
    /// Groups a font's inner-code layout with its character-pattern layout; both layout objects
    /// start out null.
    /// </summary>
    public class FontGroupConfig
    {
        public int Number { get; set; }

        public int StartIndex { get; set; }

        public InnerCodeConfig InnerCode { get; set; }

        public CharacterPatternConfig PatternConfig { get; set; }

        /// <summary>
        /// Number and StartIndex start at -1 rather than 0, so a group that has not been filled in
        /// cannot be mistaken for one at index 0.
        /// </summary>
        public FontGroupConfig()
        {
            this.Number = -1;
            this.StartIndex = -1;
        }
    }

    /// <summary>
    /// Shared start-index and Lenght pair for the font layouts; it has no parameterless
    /// constructor, so each subclass must pass both values to base.
    /// </summary>
    public class FontTemplateBase
    {
        public int StartIndex { get; set; }

        public int Lenght { get; set; }

        public FontTemplateBase(int index, int length)
        {
            this.StartIndex = index;
            this.Lenght = length;
        }
    }

    /// <summary>
    /// Layout of the inner-code table: it adds an encoding name and an endianness flag kept as a
    /// raw int.
    /// </summary>
    public class InnerCodeConfig : FontTemplateBase
    {
        public String EncodeType { get; set; }

        public int Endianness { get; set; }

        public InnerCodeConfig(int index, int length, String encode,int endianness)
            : base(index, length)
        {
            this.EncodeType = encode;
            this.Endianness = endianness;
        }
    }

    /// <summary>
    /// Glyph-pattern layout whose constructor copies all nine arguments, two to the base and seven
    /// to its own properties, without checking any of them.
    /// </summary>
    public class CharacterPatternConfig : FontTemplateBase
    {
        public int Width { get; set; }

        public int Height { get; set; }

        /// ＜ 每个字符的字节数目，长度为像素点矩阵的字符取值，格式为单行字节数 * Height
        public int Format { get; set; }

        public int Mode { get; set; }

        public int Endianness { get; set; }

        public string FontName { get; set; }
        public int FontSize { get; set; }

        public CharacterPatternConfig(int index, int length, int width, int height, int format, int mode, int endianness, string fontName, int fontSize)
            : base(index, length)
        {
            this.Width = width;
            this.Height = height;
            this.Format = format;
            this.Mode = mode;
            this.Endianness = endianness;
            this.FontName = fontName;
            this.FontSize = fontSize;
        }
    }


    /// <summary>
    /// 协议版本信息
    /// </summary>
    public class ProtocolVersion
    {
        /// <summary>
        /// 协议版本名
        /// </summary>
        public string VerName { get; set; }

        /// <summary>
        /// 协议物理格式类型
        /// </summary>
        public ProtocolType VerType { get; set; }

        /// <summary>
        /// 协议文件包磁盘路径
        /// </summary>
        public string PackagePath { get; set; }

        /// <summary>
        /// 附加协议或定制信息
        /// </summary>
        public string VerExtra { get; set; }

        /// <summary>
        /// 对于自解析协议，协议中内嵌的配置包段寄存器信息（字典格式使用灵活但相对不易维护）
        /// </summary>
        public SerialSeg SerialInfo { get; set; }

        /// <summary>
        /// Leaves every reference property null and VerType at its default value 0, which is
        /// ProtocolType.NoProtocol.
        /// </summary>
        public ProtocolVersion()
        {
        }

        /// <summary>
        /// Sets only the two fields that Equals compares; PackagePath, VerExtra and SerialInfo stay
        /// null.
        /// </summary>
        public ProtocolVersion(string name, ProtocolType type)
        {
            this.VerName = name;
            this.VerType = type;
        }

        /// <summary>
        /// Two versions match when both name and protocol type are equal; PackagePath, VerExtra and
        /// SerialInfo are ignored. This is an overload, not an override of object.Equals, so
        /// List.Contains, dictionaries and hash sets still compare by reference. A null argument
        /// throws NullReferenceException.
        /// </summary>
        public bool Equals(ProtocolVersion version)
        {
            if (version.VerName == this.VerName &&
                version.VerType == this.VerType)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// 操作段信息本质是Windows的Menu类型控件的抽象
    /// </summary>
    public class OptionSeg
    {
        /// <summary>
        /// 段名称
        /// </summary>
        public string Name;

        /// <summary>
        /// 段描述信息
        /// </summary>
        public string Desc;

        /// <summary>
        /// 段是否可选
        /// </summary>
        public bool IsOptional;

        /// <summary>
        /// 选项集
        /// </summary>
        public List<Option> OptCmdLst;

        /// <summary>
        /// 当选择段所属选项集中某一可选项后，可自动取消选择本段的下段选项集中的当前选择项，
        /// 例如：物理接口类型与通信模式的关系
        /// </summary>
        public string DeselectCmd;

        /// <summary>
        /// Name, Desc and OptCmdLst stay null here, so code that reads OptCmdLst has to handle
        /// null.
        /// </summary>
        public OptionSeg()
        {
            this.IsOptional = false;
            this.DeselectCmd = null;
        }

        /// <summary>
        /// Stores the given list by reference, not as a copy, so later changes to the caller's list
        /// show up in the segment; OptCmdLst is null when no list is passed.
        /// </summary>
        public OptionSeg(string name,
                         string desc,
                         List<Option> optCmdLst = null,
                         bool optional = false,
                         string deselectCmd = null)
        {
            this.Name = name;
            this.Desc = desc;
            this.OptCmdLst = optCmdLst;
            this.IsOptional = optional;
            this.DeselectCmd = deselectCmd;
        }
    }

    /// <summary>
    /// 选项信息：键值信息本质上是界面某个下拉菜单或单选框或复选框的抽象
    /// </summary>
    public class Option
    {
        /// <summary>
        /// 选项名称
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// 选项值
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// 将选项转换为具体命令的代码（原来是将辅助运行选项转换为具体命令字符串序列，现在扩展为包含命名调用两种方式）
        /// </summary>
        public string Cmd { get; set; }

        /// <summary>
        /// Leaves Key, Value and Cmd null.
        /// </summary>
        public Option()
        {
        }

        public Option(string key, string val, string cmd)
        {
            this.Key = key;
            this.Value = val;
            this.Cmd = cmd;
        }
    }

    /// <summary>
    /// 配置段寄存器信息
    /// </summary>
    public class SerialSeg
    {
        /// <summary>
        /// 起始地址
        /// </summary>
        public int AddrStart;

        /// <summary>
        /// 替换个数
        /// </summary>
        public int RegNum;

        /// <summary>
        /// 替换脚本名称（对于非协议负责的语义待定）
        /// </summary>
        public String ScriptName;

        /// <summary>
        /// AddrStart and RegNum stay 0 and ScriptName stays null.
        /// </summary>
        public SerialSeg()
        {
            this.ScriptName = null;
        }
        
        /// <summary>
        /// Keeps the start address and register count exactly as given, with no range check.
        /// </summary>
        public SerialSeg(int addr,int num, String scriptName = null)
        {
            this.AddrStart = addr;
            this.RegNum = num;
            this.ScriptName = scriptName;
        }
    }

    /// <summary>
    /// 协议设备抽象
    /// </summary>
    public class DeviceSupport
    {
        /// <summary>
        /// 设备类型名
        /// </summary>
        public string DevType { get; set; }

        /// <summary>
        /// 版本列表
        /// </summary>
        public List<ProtocolVersion> VersionLst { get; set; }

        /// <summary>
        /// 选项信息
        /// </summary>
        public List<OptionSeg> OptionLst { get; set; }

        /// <summary>
        /// 实时信息
        /// </summary>
        public List<string> RealtimeInfoLst { get; set; }

        /// <summary>
        /// 选项匹配查询命令
        /// </summary>
        public string OnlineOptionMatchCmd { get; set; }

        /// <summary>
        /// Creates all three lists empty, leaving DevType and OnlineOptionMatchCmd null, so the add
        /// and lookup methods can be called at once.
        /// </summary>
        public DeviceSupport()
        {
            this.OptionLst = new List<OptionSeg>();
            this.VersionLst = new List<ProtocolVersion>();
            this.RealtimeInfoLst = new List<string>();
        }

        /// <summary>
        /// Keeps the passed version and option lists by reference, while RealtimeInfoLst is always
        /// created new. If versionLst is null, GetProtocol and AddProtocol throw when they iterate
        /// it.
        /// </summary>
        public DeviceSupport(string name,
                             List<ProtocolVersion> versionLst,
                             string onlineOptionMatchCmd,
                             List<OptionSeg> optionLst)
        {
            this.DevType = name;
            this.VersionLst = versionLst;
            this.OnlineOptionMatchCmd = onlineOptionMatchCmd;
            this.OptionLst = optionLst;
            this.RealtimeInfoLst = new List<string>();
        }

        /// <summary>
        /// 获取指定协议版本内容（同版本名的多种级别协议，返回第一个）
        /// </summary>
        /// <param name="verName"></param>
        /// <returns></returns>
        public ProtocolVersion GetProtocol(string verName, ProtocolType type = ProtocolType.Modbus)
        {
            // Scans the list in order. With the default type, a list that holds "V1" as Profibus
            // and then as Modbus returns the Modbus entry, and a name stored only as Profibus
            // returns null.
            foreach ( ProtocolVersion p in this.VersionLst )
            {
                if (p.VerName==verName && p.VerType == type)
                {
                    return p;
                }
            }
            return null;
        }

        /// <summary>
        /// 添加协议
        /// </summary>
        /// <param name="verObj">协议信息对象</param>
        /// <returns>添加成功返回true；若已经存在，则返回false</returns>
        public bool AddProtocol( ProtocolVersion verObj )
        {
            // The key is name plus type, so the same name can be added once for each ProtocolType.
            // A duplicate is rejected without replacing the stored entry, and a null verObj throws
            // before the lookup runs.
            if ( null != this.GetProtocol(verObj.VerName,verObj.VerType) )
            {
                return false;
            }
            
            this.VersionLst.Add(verObj);
            return true;
        }

        /// <summary>
        /// 协议是否已存在
        /// </summary>
        /// <param name="verObj"></param>
        /// <returns></returns>
        public bool ProtocolVersionExist( ProtocolVersion verObj )
        {
            // Calls Equals on each stored entry with verObj as the argument, giving the same
            // name-plus-type key as GetProtocol. An empty list returns false even for a null
            // verObj, but a non-empty list with a null verObj throws.
            var result = from version in this.VersionLst
                         where version.Equals(verObj)
                         select version;
            if ( result.Count() > 0 )
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Catalogue of device types; entries are unique by DevType only when they are added through
    /// Add.
    /// </summary>
    public class DeviceSupportList
    {
        public List<DeviceSupport> DevLst { get; set; }

        public DeviceSupportList()
        {
            this.DevLst = new List<DeviceSupport>();
        }

        /// <summary>
        /// Keeps the given list by reference and leaves any duplicates in it, in which case Get
        /// returns the first one.
        /// </summary>
        public DeviceSupportList(List<DeviceSupport> devLst)
        {
            this.DevLst = devLst;
        }

        /// <summary>
        /// 获取指定类型设备
        /// </summary>
        /// <param name="devType"></param>
        /// <returns></returns>
        public DeviceSupport Get(string devType)
        {
            // Returns the first entry whose DevType equals the argument by string value; a null
            // argument matches an entry whose DevType is null.
            foreach ( DeviceSupport d in this.DevLst )
            {
                if (d.DevType==devType)
                {
                    return d;
                }
            }
            return null;
        }

        /// <summary>
        /// 添加设备
        /// </summary>
        /// <param name="dev"></param>
        /// <returns></returns>
        public bool Add(DeviceSupport dev)
        {
            // Rejects a second device with the same DevType and leaves the existing one untouched;
            // a null dev throws.
            if ( null != this.Get(dev.DevType) )
            {
                return false;
            }
            this.DevLst.Add(dev);
            return true;
        }

        /// <summary>
        /// 设备类型是否已存在
        /// </summary>
        /// <param name="devType"></param>
        /// <returns></returns>
        public bool DeviceTypeExist( string devType )
        {
            // Same test as Get, but it counts every match instead of stopping at the first.
            var result = from dev in this.DevLst
                         where dev.DevType == devType
                         select dev;
            if ( result.Count() > 0 )
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 协议是否已存在
        /// </summary>
        /// <param name="verObj"></param>
        /// <returns></returns>
        public bool ProtocolVersionExist(string devType, ProtocolVersion verObj )
        {
            // Only the first device of the given type is searched; when no device has that type
            // the result is false and verObj is never examined.
            var result = from dev in this.DevLst
                         where dev.DevType == devType
                         select dev;
            if ( result.Count() > 0 )
            {
                DeviceSupport dev = result.First();
                return dev.ProtocolVersionExist(verObj);
            }
            return false;
        }
    }
}
