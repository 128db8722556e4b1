/*
 * Describes one device model identified by device type, protocol and version. It holds the parser
 * objects that load its model tree, registers, commands, record data, version, fonts, logic and
 * roles. Two models count as the same when all three identifying fields match. Clear empties the
 * parsed collections in place while keeping the parser objects attached.
 */
using GARDERA.DRALAVIA.SupportPackage.Interface;
using GARDERA.DRALAVIA.SupportPackage.Src.XmlParser;
using System;

namespace GARDERA.DRALAVIA.SupportPackage.Src.Util
{
    public class DeviceModel
    {
        public string DevType { get; set; }
        public string ModelPath { get; set; }
        public ProtocolType Protocol { get; set; }
        public string Version { get; set; }
        public XmlParser_Model Model { get; set; }
        public XmlParser_Register RegisterInfo { get; set; }
        public XmlParser_Command CommandInfo { get; set; }
        public XmlParser_RecordDataInfo RecordDataInfo { get; set; }
        public XmlParser_Version VersionInfo { get; set; }
        public XmlParser_FontDataInfo FontDataInfo { get; set; }
        public XmlParser_LogicDataInfo LogicDataInfo { get; set; }
        public XmlParser_RoleInfo RoleDataInfo { get; set; }
        /// <summary>
        /// 装置模型
        /// </summary>
        /// <param name="devType"></param>
        /// <param name="protocol"></param>
        /// <param name="version"></param>
        public DeviceModel(string devType, ProtocolType protocol, string version)
        {
            // All parser properties stay null here, so callers assign them later; Clear skips any
            // that are still null.
            DevType = devType;
            Protocol = protocol;
            Version = version;
        }
        /// <summary>
        /// 装置模型
        /// </summary>
        /// <param name="devType"></param>
        /// <param name="protocol"></param>
        /// <param name="version"></param>
        /// <param name="model"></param>
        /// <param name="reg"></param>
        /// <param name="command"></param>
        /// <param name="record"></param>
        /// <param name="devVersion"></param>
        public DeviceModel(string devType, ProtocolType protocol, string version, XmlParser_Model model, XmlParser_Register reg, XmlParser_Command command, XmlParser_RecordDataInfo record, XmlParser_Version devVersion)
        {
            // FontDataInfo, LogicDataInfo and RoleDataInfo are not set by either constructor.
            DevType = devType;
            Protocol = protocol;
            Version = version;
            Model = model;
            RegisterInfo = reg;
            CommandInfo = command;
            RecordDataInfo = record;
            VersionInfo = devVersion;
        }
        //装置相同要求装置型号-规约-版本都相同
        public bool Equals(DeviceModel model)
        {
            // Delegates to the three-field overload with the other model's values, so model must
            // not be null.
            if (Equals(model.DevType, model.Protocol, model.Version))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Empties the collections inside each parser in place and skips any level of the chain
        /// that is null. Anyone holding the same parser objects sees them emptied too. Font, logic
        /// and role data are left as they are.
        /// </summary>
        public void Clear()
        {   
            //清除模型
            if (Model != null && Model.RootNode != null)
            {
                Model.RootNode.ChildrenNodes.Clear();
            }
            //清除寄存器
            if (RegisterInfo != null && RegisterInfo.RegInfo != null && RegisterInfo.RegInfo.RegionList != null)
            {
                RegisterInfo.RegInfo.RegionList.Clear();
            }
            //清除命令
            if (CommandInfo != null && CommandInfo.CmdDict != null)
            {
                CommandInfo.CmdDict.Clear();
            }
            //清除录波
            if (RecordDataInfo != null && RecordDataInfo.RecordXmlInfo != null)
            {
                RecordDataInfo.RecordXmlInfo.Clear();
            }
            //清空分段规则表
            if (VersionInfo != null && VersionInfo.PakageVer != null && VersionInfo.PakageVer.OptSegLst != null)
            {
                VersionInfo.PakageVer.OptSegLst.Clear();
            }
        }
        /// <summary>
        /// 校验是否相同
        /// </summary>
        /// <param name="devType"></param>
        /// <param name="protocol"></param>
        /// <param name="version"></param>
        /// <returns></returns>
        public bool Equals(string devType, ProtocolType protocol, string version)
        {
            // Calls Equals on this model's own fields, so DevType and Version must be non-null
            // here; a null argument just yields false.
            if (DevType.Equals(devType) && Protocol.Equals(protocol) && Version.Equals(version))
            {
                return true;
            }
            return false;
        }
    }
}
