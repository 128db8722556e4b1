/*
 * Reads a device package's version XML into a DevPackageVersion and compares versions between
 * packages. Parse walks the root's child elements once, matches each name case-insensitively,
 * fills the matching property and skips unknown elements. OptionInfo children become OptionSeg
 * entries whose names must be unique. The SerialCode element writes into the ProtocolVersion
 * created by the Version element, so Version has to come earlier in the file. VersionSuperTo then
 * compares the parsed ProtoVersion.VerName strings.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;



using GARDERA.DRALAVIA.SupportPackage.Interface;

namespace GARDERA.DRALAVIA.SupportPackage.Src.XmlParser
{
    public class DevPackageVersion
    {
        /// <summary>
        /// 设备类型
        /// </summary>
        public string DevType { get; set; }
        /// <summary>
        /// 支持的协议
        /// </summary>
        public ProtocolVersion ProtoVersion { get; set; }
        /// <summary>
        /// 设备的可配变的配置块
        /// </summary>
        public List<OptionSeg> OptSegLst { get; set; }
        /// <summary>
        /// Parse sets this to "3000" before reading any elements, so it keeps that value unless a
        /// RealtimeInfo element supplies RefreshPeriod.
        /// </summary>
        public string RealtimeInfo { get; set; }
        /// <summary>
        /// 设备配置匹配命名，执行命令后返回RTN或者BUSY
        /// </summary>
        public string OnlineOptionMatchCmd { get; set; }
        /// <summary>
        /// 当前包作者
        /// </summary>
        public string Author { get; set; }
        public DateTime BuildDate { get; set; }


        /// <summary>
        /// 联系方式
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// 描述信息，由作者撰写
        /// </summary>
        public string Desc { get; set; }
        public SerialSeg SerialInfo { get; set; }
        public DevPackageVersion()
        {
            OptSegLst = new List<OptionSeg>();
        }

        /// <summary>
        /// OptSegLst is whatever list is passed in, null included, whereas the parameterless
        /// constructor always creates an empty list.
        /// </summary>
        public DevPackageVersion(string devType, ProtocolVersion protocol, string onlineOptionMatchCmd, List<OptionSeg> optLst, string author, DateTime date, string email,
            string desc)
        {
            DevType = devType;
            ProtoVersion = protocol;
            OnlineOptionMatchCmd = onlineOptionMatchCmd;
            OptSegLst = optLst;
            Author = author;
            BuildDate = date;
            Email = email;
            Desc = desc;
        }

        /// <summary>
        /// Returns true only when this package's version number is strictly greater than the
        /// other's, and both ProtoVersion objects must be non-null. The first character of each
        /// VerName is dropped and the rest parsed as a float: with this "V1.03" and the other
        /// "V1.02", i2 = 1.03 and i1 = 1.02, so the result is true. Equal versions, blank names or
        /// text that does not parse give false, and "V1.10" parses to 1.1, which counts as older
        /// than "V1.9".
        /// </summary>
        public bool VersionSuperTo(DevPackageVersion version)
        {
            bool bRet = false;
            //版本对比，假设V1.02, V1.03, 估计该版本前为字母
            if (!string.IsNullOrWhiteSpace(ProtoVersion.VerName) && !string.IsNullOrWhiteSpace(version.ProtoVersion.VerName))
            {
                string s1 = version.ProtoVersion.VerName.Substring(1, version.ProtoVersion.VerName.Length - 1);
                string s2 = ProtoVersion.VerName.Substring(1, ProtoVersion.VerName.Length - 1);
                float i1 = 0;
                float i2 = 0;
                if (float.TryParse(s1, out i1) && float.TryParse(s2, out i2))
                {
                    if (i1 < i2)
                    {
                        bRet = true;
                    }

                }
            }
            return bRet;

        }
    }
    /// <summary>
    /// 版本控制文件
    /// </summary>
    public class XmlParser_Version :XmlFileBase
    {
        public DevPackageVersion PakageVer;

        public XmlParser_Version()
        {
        }

   
        //加载文件
        protected override bool Parse(XDocument xmlDoc)
        {
            // A null document or a root with no child elements gives false and leaves PakageVer as
            // it was.
            if (xmlDoc == null || !xmlDoc.Root.HasElements)
            {
                return false;
            }

            PakageVer = new DevPackageVersion();
            PakageVer.RealtimeInfo = "3000";

            foreach (var subElement in xmlDoc.Root.Elements())
            {
                if (subElement.Name.ToString().ToLowerInvariant().Equals("devtype"))
                {
                    string sPdid = subElement.Value;
                    // The raw text is mapped through AdvancedConfigManager.OemConfig before it is
                    // stored, so DevType holds the mapped result.
                    PakageVer.DevType = AdvancedConfigManager.OemConfig.ObtainMappingDevType(sPdid);
                }
                else if (subElement.Name.ToString().ToLowerInvariant().Equals("optioninfo"))
                {
                    PakageVer.OnlineOptionMatchCmd = GetAttr_t(subElement, "OnlineOptionMatchCommand");

                    foreach (var optSegNode in subElement.Elements())
                    {                        
                        OptionSeg seg = this.ParseOptionSegXElement(optSegNode);
                        if (seg != null)
                        {
                            // Find compares names exactly, so two segments whose names differ only
                            // in case are both accepted.
                            OptionSeg opt = PakageVer.OptSegLst.Find((pk) => { return pk.Name == seg.Name; });
                            if (opt != null)
                            {
                                // A repeated name stops parsing with an exception instead of
                                // returning false, and segments added before it stay in OptSegLst.
                                throw new Exception("version中OptionSeg：" + seg.Name + "重名");
                            }

                            PakageVer.OptSegLst.Add(seg);
                        }
                    }
                }
                else if (subElement.Name.ToString().ToLowerInvariant().Equals("realtimeinfo"))
                {
                    PakageVer.RealtimeInfo = GetAttr_t(subElement, "RefreshPeriod");
                }
                else if (subElement.Name.ToString().ToLowerInvariant().Equals("version"))
                {
                    PakageVer.ProtoVersion = new ProtocolVersion(GetAttr_t(subElement, "Version"), ConvertProtocolType(GetAttr_t(subElement, "ProtocolType")));
                    PakageVer.ProtoVersion.VerExtra = GetAttr_t(subElement, "Extra");
                }
                else if (subElement.Name.ToString().ToLowerInvariant().Equals("auther"))
                {
                    PakageVer.Author = subElement.Value;
                }
                else if (subElement.Name.ToString().ToLowerInvariant().Equals("date"))
                {
                    // DateTime.Parse uses the current culture and throws on text it cannot read,
                    // which ends the whole parse.
                    PakageVer.BuildDate = DateTime.Parse(subElement.Value);
                }
                else if (subElement.Name.ToString().ToLowerInvariant().Equals("contact"))
                {
                    PakageVer.Email = subElement.Value;
                }
                else if (subElement.Name.ToString().ToLowerInvariant().Equals("desc"))
                {
                    PakageVer.Desc = subElement.Value;
                }
                else if (subElement.Name.ToString().ToLowerInvariant().Equals("serialcode"))
                {
                    // ProtoVersion must already exist from an earlier Version element, or this
                    // line throws a NullReferenceException. AddrStart and RegNum go through
                    // int.Parse and throw if they are not numeric.
                    PakageVer.ProtoVersion.SerialInfo = new SerialSeg(
                        int.Parse(GetAttr_t(subElement, "AddrStart")),
                        int.Parse(GetAttr_t(subElement, "RegNum")),
                        GetAttr_t(subElement, "ScriptName"));
                }
            }
           
            return true;
        }

    }
}
