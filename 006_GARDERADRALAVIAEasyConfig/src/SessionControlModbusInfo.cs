/*
 * Property bag that groups the Modbus registers for session control (login fields, logout,
 * audit-log export and clear, configuration export and import, client expiry) together with a
 * session timeout in minutes.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    public class SessionControlModbusInfo
    {
        public ModbusReg LogInCommand { get; set; }

        public ModbusReg LogInName { get; set; }

        public ModbusReg LogInPassword { get; set; }

        public ModbusReg LogInUserAuthority { get; set; }

        public ModbusReg LogOut { get; set; }

        public ModbusReg ExportAuditLog { get; set; }

        public ModbusReg ClearAuditLog { get; set; }

        public ModbusReg ExportConfig { get; set; }

        public ModbusReg Importconfig { get; set; }
        public ModbusReg ClientExpire { get; set; }
        public int SessionTimeoutMinutes { get; set; }
    }
}
