/*
 * Holds the communication model of a device and its per-device records. DeviceModelInfo carries
 * the model, protocol, protocol version, option dictionary and support package id, and can compare
 * or switch its options. DeviceInfo pairs a CommService with a SessionManager and reports the
 * service's state. WaveFile and SerialNumberRegInfo are plain property bags. Switching options
 * asks the support package management business for the commands the new options need, runs each
 * one through the device support package business against a register accessor, and only then
 * records the new options.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 通讯配置模型信息
    /// </summary>
    public class DeviceModelInfo
    {
        /// <summary>
        /// Starts with an empty option dictionary, so OptionsEqual on a fresh instance is true only
        /// for an empty dictionary.
        /// </summary>
        public DeviceModelInfo(string model, string protocol, string protocolVersion, string supportPackageId)
        {
            Model = model;
            Protocol = protocol;
            ProtocolVersion = protocolVersion;
            OptionType = new Dictionary<string, string>();
            SupportPackageId = supportPackageId;
        }

        public DeviceModelInfo(DeviceModel model,string supportPackageId)
        {
            Model = model.Model;
            Protocol = model.Protocol;
            ProtocolVersion = model.ProtocolVersion;
            OptionType = model.Options;
            SupportPackageId = supportPackageId;
        }

        /// <summary>
        /// 设备型号
        /// </summary>
        public string Model { get; private set; }
        /// <summary>
        /// 协议类型
        /// </summary>
        public string Protocol { get; private set; }
        /// <summary>
        /// 协议版本
        /// </summary>
        public string ProtocolVersion { get; set; }
        /// <summary>
        /// 辅助参数
        /// </summary>
        public IDictionary<string, string> OptionType { get; private set; }
        /// <summary>
        /// 支持包id
        /// </summary>
        public string SupportPackageId { get; private set; }

        public DeviceModelInfo Clone()
        {
            // Rebuilds the instance through a DeviceModel that carries the current model,
            // protocol, version and options, and keeps the same support package id.
            return new DeviceModelInfo(new DeviceModel(OptionType){Model = Model,Protocol = Protocol, ProtocolVersion = ProtocolVersion}, SupportPackageId);
        }

        /// <summary>
        /// The comparison ignores order. The counts must match, then every key here must exist in
        /// options with an equal string value; with equal counts this also rules out extra keys in
        /// options. Example: {a:1,b:2} against {b:2,a:1} is true, and against {a:1,b:3} is false.
        /// options must not be null.
        /// </summary>
        public bool OptionsEqual(IDictionary<string, string> options)
        {
            if (OptionType.Count != options.Count)
            {
                return false;
            }
            foreach (var key in OptionType.Keys)
            {
                if(!options.ContainsKey(key))
                    return false;
                if(OptionType[key]!=options[key])
                    return false;
            }
            return true;
        }

        public void SwitchOptions(IDictionary<string, string> options, IRegisterAccessor regAccessor)
        {
            // The commands depend on the model and the requested options; when none are needed,
            // the options are recorded without touching the device.
            var switchCommands =
                BusinessInstanceCreator.Instance<ISupportPackageManagementBusiness>().GetSwitchOptionCommand(Model,options);
            if (switchCommands.Count == 0)
            {
                OptionType = options;
                return;
            }
            var devSupportPckgManaBiz = BusinessInstanceCreator.Instance<IDeviceSupportPackageBusiness>();
            // Commands run in the returned order against this device's support package; if one
            // throws, the loop stops and OptionType keeps the old options.
            foreach (var switchCommand in switchCommands)
            {
                devSupportPckgManaBiz.ExecuteCommand(SupportPackageId,switchCommand, regAccessor);
            }

            // Stores the caller's dictionary itself, not a copy.
            OptionType = options;
        }
    }
    /// <summary>
    /// 通讯配置设备信息模型
    /// </summary>
    public class DeviceInfo
    {
        /// <summary>
        /// 通讯服务
        /// </summary>
        public CommService DevCommService { get; set; }

        /// <summary>
        /// 设备通讯状态
        /// </summary>
        public CommState DevCommState
        {
            // Reports Idle whenever no communication service is attached, so callers need not
            // null-check DevCommService.
            get
            {
                if (DevCommService != null)
                    return DevCommService.State;
                return CommState.Idle;
            }
        }

        /// <summary>
        /// 通讯会话管理
        /// </summary>
        public SessionManager DevSessionManager { get; set; }

        /// <summary>
        /// 序列号（不要使用，现在使用的地方是老的代码，为了兼容先保留）
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// 软件版本（不要使用，现在使用的地方是老的代码，为了兼容先保留）
        /// </summary>
        public string SoftwareVersion { get; set; }

        /// <summary>
        /// 软件日期（不要使用，现在使用的地方是老的代码，为了兼容先保留）
        /// </summary>
        public string SoftwareDate { get; set; }
    }
    /// <summary>
    /// 从设备获取的COMTARDE文件信息
    /// </summary>
    public class WaveFile
    {
        /// <summary>
        /// 记录是否有效
        /// </summary>
        public bool IsValid { get; set; }
        /// <summary>
        /// 文件序号
        /// </summary>
        public int Index { get; set; }
        /// <summary>
        /// 故障触发时间
        /// </summary>
        public DateTime TriggerTime { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 波形文件
        /// </summary>
        public string FileName { get; set; }
        /// <summary>
        /// 录波持续时间表达式
        /// </summary>
        public string DurationBeforeFailureExp { get; set; }
        /// <summary>
        /// 频率
        /// </summary>
        public string FrequencyExp { get; set; }
        /// <summary>
        /// 间隔时间
        /// </summary>
        public string IntervalExp { get; set; }
        /// <summary>
        /// 间隔时间单位
        /// </summary>
        public string IntervalUnit { get; set; }
        /// <summary>
        /// 采样值类型
        /// </summary>
        public string SampleValueType { get; set; }
    }

    /// <summary>
    /// 序列号寄存器的信息
    /// </summary>
    public class SerialNumberRegInfo
    {
        /// <summary>
        /// 序列号寄存器的起始地址
        /// </summary>
        public ushort StartAddress { get; set; }

        /// <summary>
        /// 序列号的寄存器数量
        /// </summary>
        public ushort RegCount { get; set; }

        /// <summary>
        /// 接受到值后运行的脚本，脚本参数是得到的寄存器的值，返回值是序列号的字符串
        /// </summary>
        public string ParserScriptName { get; set; }
    }
}
