/*
 * Builds user-management descriptions from a support package's role data, which it reads through
 * the injected device support service. QueryUsersDetailModbusInfo looks up named command
 * registers, presets the three command registers with 0xFF00, and lays out one register for each
 * user template field in each user slot. QureyAllRoles maps permission entries to role id and name
 * pairs. ValidatePassword checks length and character classes only and does not use the package
 * id.
 */
using System.Collections.Generic;
using System.Linq;
using GARDERA.DRALAVIA.SupportPackage.Interface;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public class SupportPackageUserManagement : ISupportPackageUserManagement
    {
        private readonly IDevSupportService _devSupportService;

        public SupportPackageUserManagement(IDevSupportService service)
        {
            _devSupportService = service;
        }

        public UserManagementModbusInfo QueryUsersDetailModbusInfo(string supportPackageId)
        {
            RoleStruct roleInfo = _devSupportService.GetRoleInfoData(supportPackageId);

            UserManagementModbusInfo roleRegs = new UserManagementModbusInfo();

            // FindModbusReg returns null when a command type is not configured, and
            // InitCommandModbusReg skips null, so a missing command leaves its property null.
            roleRegs.ModifyPasswordCommand = FindModbusReg(roleInfo.CommandData, "ModifyPasswordCommand");
            InitCommandModbusReg(roleRegs.ModifyPasswordCommand);
            roleRegs.NewPassword = FindModbusReg(roleInfo.CommandData, "NewPassword");
            roleRegs.AddUserCommand = FindModbusReg(roleInfo.CommandData, "AddUserCommand");
            InitCommandModbusReg(roleRegs.AddUserCommand);
            roleRegs.AddUserAuthority = FindModbusReg(roleInfo.CommandData, "AddUserAuthority");
            roleRegs.AddUserName = FindModbusReg(roleInfo.CommandData, "AddUserName");
            roleRegs.AddUserPassword = FindModbusReg(roleInfo.CommandData, "AddUserPassword");
            roleRegs.DeleteUserCommand = FindModbusReg(roleInfo.CommandData, "DeleteUserCommand");
            InitCommandModbusReg(roleRegs.DeleteUserCommand);
            roleRegs.DeleteUserIndex = FindModbusReg(roleInfo.CommandData, "DeleteUserIndex");
            roleRegs.MaxUserCount = roleInfo.UsersData.RegCount;
            roleRegs.UserCount = PackageDataConverter.ConvertToModbusReg(roleInfo.UsersData.CountPoniter);

            roleRegs.UsersInfo = new List<ModbusReg>();
            // UsersInfo is flat, ordered slot by slot with all templates in each slot. For
            // example, 4 slots with 3 templates give 12 entries, and entry k belongs to slot k /
            // 3. A field's address is StartAddr + slot × RegNum + Offset; with StartAddr 1000,
            // RegNum 20, slot 2 and Offset 4 it is 1044.
            for (int index = 0; index < roleRegs.MaxUserCount; index++)
            {
                for (int userTmpIndex = 0; userTmpIndex < roleInfo.UsersData.UsersPermissions.Count; userTmpIndex++)
                {
                    roleRegs.UsersInfo.Add(BuildUserInfoRegs(roleInfo.UsersData.UsersPermissions[userTmpIndex], (ushort)(roleInfo.UsersData.StartAddr + index * roleInfo.UsersData.RegNum)));
                }
            }

            // These two user names are always returned as read-only, whatever the package
            // contains.
            roleRegs.ReadOnlyUsers = new List<string> { "admin", "auditor"};

            return roleRegs;
        }

        public IList<UserRoleInfo> QureyAllRoles(string supportPackageId)
        {
            var roleInfo = _devSupportService.GetRoleInfoData(supportPackageId);

            // RoleDesc becomes the displayed role name; each permission entry gives one role, in
            // list order.
            return roleInfo.PermissionDictionary.ConvertAll(r => new UserRoleInfo
                   {
                        RoleId = r.RoleId,
                        RoleName = r.RoleDesc,
                    });
        }

        public bool ValidatePassword(string supportPackageId, string password)
        {
            // Length must be 8 to 18 characters inclusive.
            if (password.Length < 8 || password.Length > 18)
            {
                return false;
            }
            bool isInclude_Letters = false;
            bool isInclude_Numbers = false;
            bool isInclude_Combinations = false;
            for(int i = 0; i < password.Length; i++)
            {
                var letter = password[i];
                // Only ASCII letters count as letters, and char.IsDigit accepts any Unicode
                // decimal digit. Everything else, including spaces and non-ASCII letters, counts
                // toward the third class. So "abc12345" fails because it has no third-class
                // character, and "abc123!@" passes.
                if ((letter>='a'&&letter<='z')||(letter>='A'&&letter<='Z'))
                {
                    isInclude_Letters = true;//包含字母
                }
                else if(char.IsDigit(letter))
                {
                    isInclude_Numbers = true;//包含数字
                }
                else
                {
                    isInclude_Combinations = true;//包含组合字符
                }
            }
            if (isInclude_Letters && isInclude_Numbers && isInclude_Combinations)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private ModbusReg FindModbusReg(List<CommandTemplate> commands, string regName)
        {
            // Linear scan with exact, case-sensitive matching on Type; the first match wins.
            for (int index = 0; index < commands.Count; index++)
            {
                if (commands[index].Type == regName)
                {
                    return PackageDataConverter.ConvertToModbusReg(commands[index].CommadRegister);
                }
            }

            return null;
        }

        private void InitCommandModbusReg(ModbusReg reg)
        {
            // Registers that are absent or have no data words are left untouched.
            if (null == reg || reg.Data.Count < 1)
            {
                return;
            }
            reg.StoreWords(new ushort[] { (ushort)0xFF00 });
        }

        private ModbusReg BuildUserInfoRegs(UserTemplate userTemplate, ushort startAddr)
        {
            // The register starts at the slot base plus the template offset and spans Count words.
            // Only single-word fields are given the Uint16 format; wider fields keep the default
            // format.
            ModbusReg modbusReg = new ModbusReg((ushort)(startAddr + userTemplate.Offset), userTemplate.Count);
            if (userTemplate.Count == 1)
            {
                modbusReg.Format = DataFormat.Uint16;
            }
            return modbusReg;
        }
    }
}
