/*
 * Reads a package's role information through IDevSupportService. From it, the code builds Modbus
 * register descriptions for login, logout, audit log, config export and import, and client expiry,
 * and it lists the device authorities granted to a role id. Registers are found by exact type name
 * in the package's command list and converted by PackageDataConverter. Those used as commands are
 * preset to the word 0xFF00.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARDERA.DRALAVIA.SupportPackage.Interface;
using GARDERA.DRALAVIA.EasyConfig.Properties;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public class SupportPackageSessionControl:ISupportPackageSessionControl
    {
        private readonly IDevSupportService _devSupportService;

        public SupportPackageSessionControl(IDevSupportService service)
        {
            _devSupportService = service;
        }

        public SessionControlModbusInfo QuerySessionControlModbusInfo(string supportPackageId)
        {
            var info = _devSupportService.GetRoleInfoData(supportPackageId);
            var modbus = new SessionControlModbusInfo();
            // A package without RoleDataInfo.xml defines no session control.
            if (info == null)
                return modbus;
            // A name missing from the command list leaves its property null, and
            // InitCommandModbusReg skips nulls. The login name, password and authority registers
            // are not preset because they carry data rather than a command word.
            modbus.LogInCommand = FindModbusReg(info.CommandData,"LogInCommand");
            InitCommandModbusReg ( modbus.LogInCommand);
            modbus.LogInName =FindModbusReg(info.CommandData,"LogInName");
            modbus.LogInPassword = FindModbusReg(info.CommandData, "LogInPassword");
            modbus.LogInUserAuthority = FindModbusReg(info.CommandData, "LogInUserAuthority");
            modbus.LogOut = FindModbusReg(info.CommandData, "LogOut");
            InitCommandModbusReg(modbus.LogOut);
            modbus.ExportAuditLog = FindModbusReg(info.CommandData, "ExportAuditLog");
            InitCommandModbusReg(modbus.ExportAuditLog);
            modbus.ClearAuditLog = FindModbusReg(info.CommandData, "ClearAuditLog");
            InitCommandModbusReg(modbus.ClearAuditLog);
            modbus.ExportConfig = FindModbusReg(info.CommandData, "ExportConfig");
            InitCommandModbusReg(modbus.ExportConfig);
            modbus.Importconfig = FindModbusReg(info.CommandData, "Importconfig");
            InitCommandModbusReg(modbus.Importconfig);
            modbus.ClientExpire = FindModbusReg(info.CommandData, "ClientExpire");
            InitCommandModbusReg(modbus.ClientExpire);
            // The timeout is fixed at 5 minutes here and is not read from the package.
            modbus.SessionTimeoutMinutes = 5;
            return modbus;
        }

        public IList<AuthorityOnDevice> QueryAuthorityOnDevicesByRoleId(string supportPackageId, int roleId)
        {
            var info = _devSupportService.GetRoleInfoData(supportPackageId);
            // The first template whose RoleId matches wins, and each of its ValidFuncs integers is
            // cast to AuthorityOnDevice. A role with no template gets an empty list.
            for (int index = 0; index < info.PermissionDictionary.Count; index++)
            {
                PermissionTemplate template = info.PermissionDictionary[index];
                if (template.RoleId == roleId)
                {
                    return new List<int>(template.ValidFuncs).ConvertAll(a => (AuthorityOnDevice) a);
                }
            }

            return new List<AuthorityOnDevice>();
        }

        private ModbusReg FindModbusReg(List<CommandTemplate> commands, string regName)
        {
           // Type names are compared with ==, which is an exact, case-sensitive match, and the
           // first match is returned.
           for(int i=0;i<commands.Count;i++)
	        {
                if (commands[i].Type == regName)
                {
                    return PackageDataConverter.ConvertToModbusReg(commands[i].CommadRegister);
                }
	        }

            return null;
        }

        private void InitCommandModbusReg(ModbusReg reg)
        {
            // A register with no data words is left as it is; otherwise its words are replaced
            // with 0xFF00.
            if (reg==null||reg.Data.Count<1)
                return;
            reg.StoreWords(new ushort[]{0xFF00});
        }
    }
}
