/*
 * Describes a device type for the batch download: topic patterns for reaching it, the registers
 * that can be written with their address, size and value type, and template information such as
 * sample values, device kind, protocol and protocol versions. ModelBussiniss looks up each
 * spreadsheet cell's code in Registers to decide where and how its value is written. Init350
 * returns a built-in model with 13 registers and 13 sample strings. It leaves DevType, DevProtocol
 * and ProtocolVer unset, and DeviceModelFactory uses this model when its JSON file cannot be
 * loaded.
 */
using System.Collections.Generic;

namespace GARDERA.DRALAVIA.BatchMultyDownload
{
    public class DeviceModel
    {
        /// <summary>
        /// DeviceModelFactory keys its dictionary by this value, and GetModel compares it without
        /// regard to case.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Pattern with a {0} slot for string.Format.
        /// </summary>
        public string PubTopic { get; set; }

        /// <summary>
        /// Pattern with a {0} slot for string.Format, like PubTopic.
        /// </summary>
        public string SubTopic { get; set; }

        /// <summary>
        /// A cell whose RegisterCode has no entry here makes TransferToRegisterParam throw. The
        /// matching entry's Address, RegisterCount, RegisterType and Mag decide where the value
        /// goes and how it is encoded.
        /// </summary>
        public List<ModbusRegister> Registers { get; set; }

        #region Template Info
        /// <summary>
        /// Sample cell values; Init350 supplies 13 of them, the same number as its registers.
        /// </summary>
        public List<string> Examples { get; set; }

        /// <summary>
        /// 设备种类
        /// </summary>
        public string DevType { get; set; }

        /// <summary>
        /// 设备协议
        /// </summary>
        public string DevProtocol { get; set; }

        /// <summary>
        /// 设备协议版本号
        /// </summary>
        public List<string> ProtocolVer { get; set; }

        #endregion

        /// <summary>
        /// Mag is left at 0 in every register, so NUMERIC cells are read as plain integers without
        /// scaling.
        /// </summary>
        public static DeviceModel Init350()
        {

            // SN, ID, IP, IP_LENGTH and IP_PORT are the codes CreateRegisterParam handles
            // specially. SN and ID are only validated and are never written, and the three address
            // codes are written together as one block.
            return new DeviceModel
            {
                Name = "PMC-350-Meter",
                PubTopic = "garderaMeter/PMC350/{0}/down",
                SubTopic = "garderaMeter/PMC350/{0}/up",
                Registers = new List<ModbusRegister>
                {
                    new ModbusRegister
                    {
                        // RegisterCount counts 16-bit registers and ValueCreator doubles it to get
                        // bytes. The 2 registers here give a 4-byte number, and each 0x19-register
                        // STRING entry holds up to 50 ASCII bytes, which matches the 0 to 50 limit
                        // that VerifyIpParams puts on IP_LENGTH.
                        Address = 0x2661,
                        Name = "序列号",
                        RegisterCount= 2,
                        RegisterCode = "SN",
                        RegisterType = "NUMERIC"
                    },
                    new ModbusRegister
                    {
                        Address = 0x1839,
                        Name = "通信ID地址",
                        RegisterCount= 1,
                        RegisterCode = "ID",
                        RegisterType = "NUMERIC"
                    },
                    new ModbusRegister
                    {
                        Address = 0x184C,
                        Name = "通信服务器IP",
                        RegisterCount= 0x19,
                        RegisterCode = "IP",
                        RegisterType = "STRING",

                    },
                    new ModbusRegister
                    {
                        Address = 0x1851,
                        Name = "服务器域名长度",
                        RegisterCount= 0x1,
                        RegisterCode = "IP_LENGTH",
                        RegisterType = "NUMERIC"
                    },
                    new ModbusRegister
                    {
                        Address = 0x1852,
                        Name = "服务器端口",
                        RegisterCount= 0x1,
                        RegisterCode = "IP_PORT",
                        RegisterType = "NUMERIC"
                    },
                    new ModbusRegister
                    {
                        Address = 0x1C2A,
                        Name = "设备MN标识码",
                        RegisterCount= 0x19,
                        RegisterCode = "MN",
                        RegisterType = "STRING",
                    },
                    new ModbusRegister
                    {
                        Address = 0x1C43,
                        Name = "编码分类",
                        RegisterCount= 0x4,
                        RegisterCode = "TN",
                        RegisterType = "STRING"
                    },
                    new ModbusRegister
                    {
                        Address = 0x1C47,
                        Name = "监测设备编码",
                        RegisterCount= 0x4,
                        RegisterCode = "MONITOR_CODE",
                        RegisterType = "STRING"
                    },
                    new ModbusRegister
                    {
                        Address = 0x1770,
                        Name = "电压一次侧额定值",
                        RegisterCount= 0x2,
                        RegisterCode = "PT1",
                        RegisterType = "NUMERIC"
                    },
                    new ModbusRegister
                    {
                        Address = 0x1772,
                        Name = "电压二次侧额定值",
                        RegisterCount= 0x2,
                        RegisterCode = "PT2",
                        RegisterType = "NUMERIC"
                    },
                    new ModbusRegister
                    {
                        Address = 0x1774,
                        Name = "电流一次侧额定值",
                        RegisterCount= 0x2,
                        RegisterCode = "CT1",
                        RegisterType = "NUMERIC"
                    },
                    new ModbusRegister
                    {
                        Address = 0x1776,
                        Name = "电流二次侧额定值",
                        RegisterCount= 0x2,
                        RegisterCode = "CT2",
                        RegisterType = "NUMERIC"
                    },
                                        new ModbusRegister
                    {
                        Address = 0x1778,
                        Name = "外接CT类型",
                        RegisterCount= 0x2,
                        RegisterCode = "CT_TYPE",
                        RegisterType = "NUMERIC"
                    },
                },
                Examples = new List<string>
                {
                    "1000000001",
                    "100",
                    "192.168.0.100",
                    "13",
                    "1884",
                    "123400000012345678901234",
                    "tn",
                    "1",
                    "100",
                    "100",
                    "2",
                    "200",
                    "200",
                }
            };
        }
    }
}
