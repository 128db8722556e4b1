/*
 * A plain data holder for the Modbus registers used in user management: the user count and
 * per-user info registers, plus command and parameter registers for changing a password, adding a
 * user and deleting one, along with a user limit and read-only user names.
 */
using System;
using System.Collections.Generic;

using GARDERA.DRALAVIA.Toolkits;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public class UserManagementModbusInfo
    {
        public int MaxUserCount { get; set; }

        public IList<String> ReadOnlyUsers { get; set; }

        public ModbusReg UserCount { get; set; }

        public List<ModbusReg> UsersInfo { get; set; }

        public ModbusReg ModifyPasswordCommand { get; set; }

        public ModbusReg NewPassword { get; set; }

        public ModbusReg AddUserCommand { get; set; }

        public ModbusReg AddUserAuthority { get; set; }

        public ModbusReg AddUserName { get; set; }

        public ModbusReg AddUserPassword { get; set; }

        public ModbusReg DeleteUserCommand { get; set; }

        public ModbusReg DeleteUserIndex { get; set; }
    }
}
