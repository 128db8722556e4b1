/*
 * Reads the role-permission XML into a RoleStruct. Each Role element becomes a permission template
 * built from its Id, Desc and comma-separated Funcs. The UsersData element gives the user area's
 * address and sizes, along with its User entries. Each Command element pairs a type with a
 * register. Register texts are resolved through the RegisterInfo passed to the constructor, so an
 * unknown register stops the parse with an exception. RoleXmlInfo is assigned only after every
 * element has been read, so a failed root check or an exception leaves its earlier value, which is
 * null after construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using GARDERA.DRALAVIA.SupportPackage.Interface;

namespace GARDERA.DRALAVIA.SupportPackage.Src.XmlParser
{
    /// <summary>
    /// 角色权限xml（RoleDataInfo.xml）解析类：
    /// Role(Id, Desc, Funcs) 权限模板，UsersData(StartAddr, RegNum, RegCount, CountPointer) 下的 User(Type, Offset, Count)，
    /// Command(Type, Reg) 命令寄存器。寄存器写作 Reg(Region.Name)。
    /// </summary>
    public class XmlParser_RoleInfo : XmlParser_DeviceModelBase
    {
        public RoleStruct RoleXmlInfo;

        private readonly RegisterInfo regInfo_;

        public XmlParser_RoleInfo(RegisterInfo regInfo, string devType, ProtocolType protocol, string version)
            : base(devType, protocol, version)
        {
            regInfo_ = regInfo;
            RoleXmlInfo = null;
        }

        protected override bool Parse(XDocument xmlDoc)
        {
            if (xmlDoc == null || !CheckDevModelXml(xmlDoc.Root))
            {
                return false;
            }

            RoleStruct roleInfo = new RoleStruct();
            foreach (XElement element in xmlDoc.Root.Elements())
            {
                if (element.Name == "Role")
                {
                    // For Funcs "1, 3,5" this gives [1, 3, 5]. A missing attribute or empty
                    // entries give an empty array, but a non-numeric entry makes int.Parse throw.
                    int[] funcs = (GetAttr_t(element, "Funcs") ?? "")
                        .Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(f => int.Parse(f.Trim())).ToArray();
                    roleInfo.PermissionDictionary.Add(new PermissionTemplate(int.Parse(GetAttr_t(element, "Id")), funcs, GetAttr_t(element, "Desc")));
                }
                else if (element.Name == "UsersData")
                {
                    // A second UsersData element overwrites these numbers and adds its User
                    // entries to the same collection.
                    roleInfo.UsersData.StartAddr = int.Parse(GetAttr_t(element, "StartAddr"));
                    roleInfo.UsersData.RegNum = int.Parse(GetAttr_t(element, "RegNum"));
                    roleInfo.UsersData.RegCount = int.Parse(GetAttr_t(element, "RegCount"));
                    // The count pointer is resolved to a register object here, so a missing
                    // register fails the parse at this point.
                    roleInfo.UsersData.CountPoniter = QueryRegister(GetAttr_t(element, "CountPointer"));
                    foreach (XElement user in element.Elements("User"))
                    {
                        roleInfo.UsersData.UsersPermissions.Add(new UserTemplate(GetAttr_t(user, "Type"), int.Parse(GetAttr_t(user, "Offset")), int.Parse(GetAttr_t(user, "Count"))));
                    }
                }
                else if (element.Name == "Command")
                {
                    roleInfo.CommandData.Add(new CommandTemplate(GetAttr_t(element, "Type"), QueryRegister(GetAttr_t(element, "Reg"))));
                }
            }
            RoleXmlInfo = roleInfo;
            return true;
        }

        /// <summary>
        /// "Reg(Region.Name)" or "Region.Name"; an unknown register throws.
        /// </summary>
        private RegisterBase QueryRegister(string regText)
        {
            string regName = regText.Trim();
            if (regName.StartsWith("Reg(") && regName.EndsWith(")"))
            {
                // "Reg(A.B)" has length 8, so Substring(4, 3) keeps "A.B". Text without the Reg(
                // wrapper is looked up as given.
                regName = regName.Substring(4, regName.Length - 5);
            }
            RegisterBase reg = regInfo_.GetRegister(regName);
            if (reg == null)
            {
                throw new Exception("查询寄存器" + regText + "实体对象失败");
            }
            return reg;
        }
    }
}
