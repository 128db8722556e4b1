/*
 * Describes a device model by its model string, protocol and protocol version, plus free-form
 * options, and compares protocol versions numerically. DeviceQueryInfo holds one ModbusReg for
 * each of model, protocol version, software version, software date and serial number.
 */
using System;
using System.Collections.Generic;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 描述设备的型号信息。
    /// </summary>
    public class DeviceModel
    {
        /// <summary>
        /// 获取或设置设备的型号字符串。
        /// </summary>
        public string Model { get; set; }

        /// <summary>
        /// 获取或设置设备的通信协议。
        /// </summary>
        public string Protocol { get; set; }

        /// <summary>
        /// 获取或设置设备的通信协议版本。
        /// </summary>
        public string ProtocolVersion { get; set; }

        /// <summary>
        /// 构造一个DeviceModel实例。
        /// </summary>
        public DeviceModel()
        {
            // The parameterless constructor gives an empty dictionary; the other constructor keeps
            // the reference it is given.
            Options = new Dictionary<string, string>();
        }

        /// <summary>
        /// 使用指定的配置构造一个DeviceModel实例。
        /// </summary>
        /// <param name="options"></param>
        public DeviceModel(IDictionary<string, string> options)
        {
            Options = options;
        }

        /// <summary>
        /// 获取或设置设备型号的额外描述信息。
        /// </summary>
        public IDictionary<string,string> Options { get; private set; }

        /// <summary>
        /// Compatible when this model's protocol version is at least the given one. For example,
        /// "V1.2" against "1.1" gives 1.2 − 1.1 &gt; 0, so the result is true; an unparsable
        /// version counts as 0.
        /// </summary>
        public bool IsVersionCompatible(string version)
        {
            return !(ParseVersionNumber(ProtocolVersion) - ParseVersionNumber(version) < 0);
        }

        public static float ParseVersionNumber(string version)
        {
            // A leading v or V is stripped, so "V2.1" parses as 2.1. Parsing is numeric and uses
            // the current culture, so "1.10" equals 1.1 and ranks below "1.2"; a null version
            // throws.
            version = version.TrimStart(new char[] {'v','V'});
            float versionNumber;
            if (float.TryParse(version, out versionNumber))
            {
                return versionNumber;
            }

            return 0;
        }
    }

    public class DeviceQueryInfo 
    {
        public ModbusReg Model { get; set; }

        public ModbusReg ProtocolVersion { get; set; }

        public ModbusReg SoftwareVersion { get; set; }

        public ModbusReg SoftwareDate { get; set; }
        public ModbusReg SerialNumber { get; set; }
    }
}
