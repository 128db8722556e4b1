/*
 * Builds and caches the validation rules for configuration fields. Each rule is a VerifyRuleInfo
 * that pairs a Validator (an ordered list of rule objects, each carrying a resource or literal
 * error message) with a value kind and a numeric identity. Almost every public property creates
 * its rule on first read, stores it in a private static field and returns that same instance
 * afterwards; Manufacturer and GetForwardChannelComAddressRule build a new one on every call.
 * Identities come from one shared counter, so a rule's number depends on the order in which rules
 * are first requested. Text fields mostly combine length limits, the shared forbidden-symbol list
 * and regular expressions, while numeric fields pair a digit pattern with an inclusive range.
 */
using System;
using System.Collections.Generic;
using IxvaRix.Infrastructure.Log;

namespace IxvaRix.Base.Entity
{
    // Declared inside the namespace so that it wins over the IxvaRix.Base.Properties namespace.
    using Properties = IxvaRix.Base.Properties.Resources;

    /// <summary>
    /// 充当配置文件相关验证源的静态类
    /// 提供为所有配置文件生成正式配置文件的能力
    /// 正式配置文件生成时，提供错误信息并提供合法的默认值
    /// </summary>
    [Serializable]
    public static class VerifySources
    {
        /// <summary>
        /// Shared counter behind every rule identity. Because _getNextIdentity pre-increments, the
        /// first rule built in a process gets 65537, the next 65538, and so on. A given property's
        /// number therefore depends on which rules were built before it, so identities are not
        /// fixed values that can be stored and compared across runs.
        /// </summary>
        private static ulong _lastIdentity = 65536;

        /// <summary>
        /// 获得下个异常标识
        /// </summary>
        /// <returns></returns>
        private static ulong _getNextIdentity()
        {
            // Pre-increment returns the new value, so the starting value 65536 itself is never
            // handed out. Every rule construction in this class consumes one number, including
            // each read of Manufacturer and each call to GetForwardChannelComAddressRule.
            return ++_lastIdentity;
        }

        /// <summary>
        /// 无效的任意字符
        /// </summary>
        public static readonly List<string> InvalidCharacter = new List<string>()
        {
            "%",
            "$",
            "!",
            "~",
            "?",
            "*",
            "|",
            "/",
            "\\",
            "<",
            ">",
            "&",
            "\"",
            ":"
        };

        /// <summary>
        /// 文件名的长度
        /// </summary>
        public const int FileNameLength = 128;

        #region 通用
        /// <summary>
        /// 设备类型
        /// </summary>
        private static VerifyRuleInfo _deviceType;

        /// <summary>
        /// 驱动名称 的规则信息
        /// </summary>
        private static VerifyRuleInfo _driverName;

        /// <summary>
        /// 驱动描述 的规则信息
        /// </summary>
        private static VerifyRuleInfo _deviceDescrible;

        /// <summary>
        /// 协议版本 的规则信息
        /// </summary>
        private static VerifyRuleInfo _protocolVersion;

        /// <summary>
        /// 作者 的规则信息
        /// </summary>
        private static VerifyRuleInfo _author;

        /// <summary>
        /// 驱动导出路径 的规则信息
        /// </summary>
        private static VerifyRuleInfo _driverExportFileName;

        /// <summary>
        /// 厂家 
        /// </summary>
        private static VerifyRuleInfo _manufacturer;

        /// <summary>
        /// 项目名称
        /// </summary>
        private static VerifyRuleInfo _projectName;
        #endregion

        #region 以太网
        /// <summary>
        /// Ip 的规则信息
        /// </summary>
        private static VerifyRuleInfo _ipTiming;

        /// <summary>
        /// Ip 的规则信息
        /// </summary>
        private static VerifyRuleInfo _ip;

        /// <summary>
        /// Ip 的规则信息
        /// 内容可以为零的版本
        /// </summary>
        private static VerifyRuleInfo _ipZore;

        /// <summary>
        /// 子网掩码 的规则信息
        /// </summary>
        private static VerifyRuleInfo _subMask;

        /// <summary>
        /// 网关 的规则信息
        /// </summary>
        private static VerifyRuleInfo _gateWay;

        /// <summary>
        /// 以太网参数模型 的规则信息
        /// </summary>
        private static VerifyRuleInfo _ethernet;

        /// <summary>
        /// 对时间隔的规则
        /// </summary>
        private static VerifyRuleInfo _timingInterval;

        /// <summary>
        /// Dns参数 的规则信息
        /// </summary>
        private static VerifyRuleInfo _dnsParam;
        #endregion

        #region 采集通道
        /// <summary>
        /// 备注的规则信息
        /// </summary>
        private static VerifyRuleInfo _remark;

        /// <summary>
        /// 配置文件备注的规则信息
        /// </summary>
        private static VerifyRuleInfo _pointregRemark;

        /// <summary>
        /// 采集通道名称 的规则信息
        /// </summary>
        private static VerifyRuleInfo _acquisitionChannelName;

        /// <summary>
        /// 服务端口 的规则信息
        /// </summary>
        private static VerifyRuleInfo _servicePort;

        /// <summary>
        /// 字符间延时 的规则信息
        /// </summary>
        private static VerifyRuleInfo _charTimeout;

        /// <summary>
        /// 网络设备切换延时
        /// </summary>
        private static VerifyRuleInfo _deviceSwitch;

        /// <summary>
        /// 首字节延时 的规则信息
        /// </summary>
        private static VerifyRuleInfo _firstByteWait;

        /// <summary>
        /// 字节间延时 的规则信息
        /// </summary>
        private static VerifyRuleInfo _byteInterval;

        /// <summary>
        /// 发送延时 的规则信息
        /// </summary>
        private static VerifyRuleInfo _sendWait;

        /// <summary>
        /// 系统对时周期 的规则信息
        /// </summary>
        private static VerifyRuleInfo _systemTimeCycle;

        /// <summary>
        /// 采样周期 VerifyRuleInfo
        /// </summary>
        private static VerifyRuleInfo _sampleCycle;

        /// <summary>
        /// 重连时间（s）VerifyRuleInfo
        /// </summary>
        private static VerifyRuleInfo _reconnectTime;

        /// <summary>
        /// 重试次数 VerifyRuleInfo
        /// </summary>
        private static VerifyRuleInfo _retryTimes;
        #endregion

        #region 采集设备
        /// <summary>
        /// 采集通道所属设备名称
        /// </summary>
        private static VerifyRuleInfo _acquisitionChannelDeviceName;

        /// <summary>
        /// 通讯地址端口 VerifyRuleInfo
        /// </summary>
        private static VerifyRuleInfo _commAddressPort;

        /// <summary>
        /// 设备通讯端口 的规则信息
        /// </summary>
        private static VerifyRuleInfo _deviceCommPort;

        /// <summary>
        /// 1304J设备通讯端口 的规则信息
        /// </summary>
        private static VerifyRuleInfo _device1304JCommPort;

        /// <summary>
        /// 设备设备ID 
        /// </summary>
        private static VerifyRuleInfo _devicePnID;

        /// <summary>
        /// 能源类型 的规则信息
        /// </summary>
        private static VerifyRuleInfo _deviceEnergyType;
        #endregion

        #region 计量测点
        /// <summary>
        /// 测量点名称(AISgl)
        /// </summary>
        private static VerifyRuleInfo _measurePointName;
        #endregion

        #region 转发站
        /// <summary>
        /// 转发通道名称
        /// </summary>
        private static VerifyRuleInfo _forwardChannelName;

        /// <summary>
        /// 转发 通讯端口 规则信息
        /// </summary>
        private static VerifyRuleInfo _forwardChannelCommPort;

        /// <summary>
        /// 转发通道扩展参数
        /// </summary>
        private static VerifyRuleInfo _forwardChannelAdvance;
        #endregion

        #region IMD模板使用的
        /// <summary>
        /// 转发通道的令牌参数
        /// </summary>
        private static VerifyRuleInfo _tokenParam;

        /// <summary>
        /// 账期，0~10个数字或者为空
        /// </summary>
        private static VerifyRuleInfo _aiband;

        /// <summary>
        /// AES数据的MD5信息，32字母数字混合组合或者为空
        /// </summary>
        private static VerifyRuleInfo _aesmd5;

        /// <summary>
        /// 集中器地址，2个数字或字母构成或者为空
        /// </summary>
        private static VerifyRuleInfo _collectorId;

        /// <summary>
        /// 搭建类型，3个数字或字母构成或者为空
        /// </summary>
        private static VerifyRuleInfo _buildId;

        /// <summary>
        /// 建立方式，1个数字或字母或者为空
        /// </summary>
        private static VerifyRuleInfo _buildType;

        /// <summary>
        ///  行政区划代码，6个数字或字母构成或者为空
        /// </summary>
        private static VerifyRuleInfo _divisionCode;

        /// <summary>
        /// 是否保存原始数据
        /// </summary>
        private static VerifyRuleInfo _dataKeep;
        #endregion

        #region 线路设备搜索器
        /// <summary>
        /// 范围，表示生成整数，精确到小数点后3位
        /// </summary>
        private static VerifyRuleInfo _forwardChannelRange;

        /// <summary>
        /// 系数参数
        /// </summary>
        private static VerifyRuleInfo _forwardChannelCoefficient;
        #endregion

        #region 省中心
        /// <summary>
        /// 省中心主站ip
        /// </summary>
        private static VerifyRuleInfo _clientAddress;

        /// <summary>
        /// 省中心主站备用ip
        /// </summary>
        private static VerifyRuleInfo _clientLimitPort;

        /// <summary>
        /// 省中心通讯端口
        /// </summary>
        private static VerifyRuleInfo _clientPort;

        /// <summary>
        /// 数据发送轮循间隔
        /// </summary>
        private static VerifyRuleInfo _forwardInterval;
        #endregion

        #region 新国网D5000
        /// <summary>
        /// 行政区划代码  0~15个数字，可为空
        /// </summary>
        private static VerifyRuleInfo _regionCode;

        /// <summary>
        /// 终端通讯地址  0~15个字符，可为空
        /// </summary>
        private static VerifyRuleInfo _terminalAddr;

        /// <summary>
        /// 填报对象编码
        /// </summary>
        private static VerifyRuleInfo _regCode;

        /// <summary>
        /// 数据上报接入系统－注册名称
        /// </summary>
        private static VerifyRuleInfo _regName;

        /// <summary>
        /// 注册密码 -注册，0~63个字符
        /// </summary>
        private static VerifyRuleInfo _regPwd;

        /// <summary>
        /// 备注
        /// </summary>
        private static VerifyRuleInfo _regRemark;

        /// <summary>
        /// 国网编码描述
        /// </summary>
        private static VerifyRuleInfo _regGdwDesc;

        /// <summary>
        /// 冻结时标-小时 冻结时标＋填报周期＞ 要求平台达到的理不时间
        /// </summary>
        private static VerifyRuleInfo _frozenHourLimit;

        /// <summary>
        /// 冻结时标-日 冻结日
        /// </summary>
        private static VerifyRuleInfo _frozenDayLimit;

        /// <summary>
        /// 登录报文 0~64个字符[0-9a-zA-Z_]
        /// </summary>
        private static VerifyRuleInfo _loginPackLimit;

        /// <summary>
        /// 心跳间隔时长
        /// </summary>
        private static VerifyRuleInfo _heartIntervalLimit;

        /// <summary>
        /// 心跳报文 0~64个字符[0-9a-zA-Z_]
        /// </summary>
        private static VerifyRuleInfo _heartPackLimit;

        /// <summary>
        /// 自定义点名称
        /// </summary>
        private static VerifyRuleInfo _customizedName;

        /// <summary>
        /// 自定义点初始值
        /// </summary>
        private static VerifyRuleInfo _customizedInitValue;

        /// <summary>
        /// 自定义mv点初始值
        /// </summary>
        private static VerifyRuleInfo _customizedInitValueMv;

        /// <summary>
        /// 自定义sps点初始值
        /// </summary>
        private static VerifyRuleInfo _customizedInitValueSps;

        /// <summary>
        /// 自定义bcr点初始值
        /// </summary>
        private static VerifyRuleInfo _customizedInitValueBcr;

        /// <summary>
        /// 自定义点单位
        /// </summary>
        private static VerifyRuleInfo _customizedUnit;

        /// <summary>
        /// 拨号号码
        /// </summary>
        private static VerifyRuleInfo _dialNum;

        /// <summary>
        /// 接入点名称
        /// </summary>
        private static VerifyRuleInfo _apmName;

        /// <summary>
        /// 用户名
        /// </summary>
        private static VerifyRuleInfo _apnUser;

        /// <summary>
        /// 接入点号码
        /// </summary>
        private static VerifyRuleInfo _apnNum;

        /// <summary>
        /// ICMP探测间隔(ms)
        /// </summary>
        private static VerifyRuleInfo _icmpInterval;

        /// <summary>
        /// 冻结时标-日 冻结日 1~28
        /// </summary>
        private static VerifyRuleInfo _dayNum;

        /// <summary>
        /// 冻结时标-小时 冻结日 0~23
        /// </summary>
        private static VerifyRuleInfo _hourNum;

        /// <summary>
        ///取值为浮点数 -2147483648.0~2147483647.0
        /// </summary>
        private static VerifyRuleInfo _limitFloatValue;

        /// <summary>
        ///取值为整数 0~9999
        /// </summary>
        private static VerifyRuleInfo _limitIntValue;

        /// <summary>
        /// 取值为整数 1~9999
        /// </summary>
        private static VerifyRuleInfo _delayTmValue;

        /// <summary>
        /// 取值为浮点数 0~600.0 ， 精确到0.1
        /// </summary>
        private static VerifyRuleInfo _doTmValue;

        /// <summary>
        ///  字符串类型，31字节长度，不能包含特殊字符
        /// </summary>
        private static VerifyRuleInfo _aiUnitValue;

        /// <summary>
        /// 问询报文 取值范围：-999999 ~ 999999 的整数
        /// </summary>
        private static VerifyRuleInfo _aiValue;

        /// <summary>
        /// 报文内容 不超过20个字节的16进制值，以空格作为字节的分隔符，可以为空
        /// </summary>
        private static VerifyRuleInfo _packetContentValue;

        /// <summary>
        /// 本端身份识别 1~63个，用数字和字母表示
        /// </summary>
        private static VerifyRuleInfo _ikeIdentifyValue;

        /// <summary>
        /// ### IKE共享密钥配置 0~63个，用数字和字母表示
        /// </summary>
        private static VerifyRuleInfo _ikeKeyValue;

        /// <summary>
        /// IKE Phase1生命周期  取值范围：60 ~ 86400 的整数
        /// </summary>
        private static VerifyRuleInfo _ikeParamValue;

        /// <summary>
        /// IKE对端IP地址和掩码 取值范围：1.x.x.x~223.x.x.x
        /// </summary>
        private static VerifyRuleInfo _ipMask;

        /// <summary>
        /// IedName 1~25个数字或字母
        /// </summary>
        private static VerifyRuleInfo _iedName;

        /// <summary>
        /// 交互地址
        /// </summary>
        private static VerifyRuleInfo _platformUrl;
        #endregion

        #region 设备类型
        /// <summary>
        /// 设备类型
        /// </summary>
        public static VerifyRuleInfo DeviceType
        {
            // First read builds the rule and later reads reuse it, so every caller shares one
            // Validator and one identity for the device type.
            get
            {
                // A null field means the rule has not been requested yet; once assigned it is
                // never reset in this class.
                if (_deviceType == null)
                {
                    // Rules are appended to validator.Rules in the order below. All of them report
                    // the invalid-device-type message except the length rule, which has its own
                    // length message.
                    Validator validator = new Validator();
                    // The shared InvalidCharacter list holds fourteen symbols, including both
                    // slash kinds, the colon and the double quote, so a device type such as 'A/B'
                    // or 'A:B' is refused here.
                    validator.Rules.Add(new NotContainsValidator(InvalidCharacter,
                        Properties.ValidatorDriverDeviceTypeInvalid));

                    // PathValidator and AsciiCharValidator reuse the invalid message, so a bad
                    // symbol, a path problem and a non-ASCII character all show the same text to
                    // the user.
                    validator.Rules.Add(new PathValidator(Properties.ValidatorDriverDeviceTypeInvalid));
                    validator.Rules.Add(new AsciiCharValidator(Properties.ValidatorDriverDeviceTypeInvalid));
                    // Minimum length 1 makes the device type required even though no
                    // NotEmptyValidator is added; at most 31 characters.
                    validator.Rules.Add(new LengthValidator(1, 31, Properties.ValidatorDriverDeviceTypeLength));
                    //不带任何字符
                    validator.Rules.Add(new DontHaveBackspaceValidator(Properties.ValidatorDriverDeviceTypeInvalid));
                    // ClassType.String marks the value as text, unlike the ClassType.Int rules
                    // further down that pair a digit pattern with a numeric range.
                    _deviceType = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _deviceType;
            }
        }
        #endregion

        #region 通用

        /// <summary>
        /// 驱动名称 的规则信息
        /// </summary>
        public static VerifyRuleInfo DriverName
        {
            get
            {
                // Same lazy pattern as DeviceType: built once, then the cached instance is
                // returned.
                if (_driverName == null)
                {
                    Validator validator = new Validator();
                    // The upper bound is the shared FileNameLength constant, 128, the same ceiling
                    // ProjectName uses.
                    validator.Rules.Add(new LengthValidator(1, FileNameLength, Properties.ValidatorDriverNameLength));
                    // The forbidden-symbol rule and the path rule share one message, so the user
                    // cannot tell which of the two rejected the name.
                    validator.Rules.Add(new NotContainsValidator(InvalidCharacter, Properties.ValidatorDriverNameInvalid));
                    validator.Rules.Add(new PathValidator(Properties.ValidatorDriverNameInvalid));
                    _driverName = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _driverName;
            }
        }

        /// <summary>
        /// 驱动描述 的规则信息
        /// </summary>
        public static VerifyRuleInfo DeviceDescrible
        {
            get
            {
                if (_deviceDescrible == null)
                {
                    // Three checks in order: 1 to 51 characters, no listed symbol, then the path
                    // rule; the last two share the describe message.
                    Validator validator = new Validator();
                    //32个现在避免跟pc exe文件描述排斥
                    validator.Rules.Add(new LengthValidator(1, 51, Properties.ValidatorDriverDeviceDescribleLength));
                    //防止日志路径不能生成
                    validator.Rules.Add(new NotContainsValidator(InvalidCharacter, Properties.ValidatorDriverDeviceDescrible));
                    validator.Rules.Add(new PathValidator(Properties.ValidatorDriverDeviceDescrible)); 

                    // The description rule gets its identity only when first read, so its number
                    // varies with the order of earlier reads.
                    _deviceDescrible = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _deviceDescrible;
            }
        }

        /// <summary>
        /// 协议版本 的规则信息
        /// </summary>
        public static VerifyRuleInfo ProtocolVersion
        {
            get
            {
                if (_protocolVersion == null)
                {
                    Validator validator = new Validator();
                    // 1 to 16 characters; the pattern on the next line also demands at least one
                    // character, so an empty version fails both rules with the same message.
                    validator.Rules.Add(new LengthValidator(1, 16, Properties.ValidatorVersion));
                    // Only letters, digits, dot and underscore are allowed: '2.1_a' passes,
                    // '2.1-a' fails on the hyphen and '2 1' fails on the space.
                    validator.Rules.Add(new RegularExpressionValidator(@"^[A-Za-z0-9._]+$", Properties.ValidatorVersion));
                    _protocolVersion = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _protocolVersion;
            }
        }

        /// <summary>
        /// 作者 的规则信息
        /// </summary>
        public static VerifyRuleInfo Author
        {
            get
            {
                if (_author == null)
                {
                    Validator validator = new Validator();
                    // Both the length rule and the forbidden-symbol rule report
                    // ValidatorAuthorLength as their message.
                    validator.Rules.Add(new LengthValidator(1, 31, Properties.ValidatorAuthorLength));
                    validator.Rules.Add(new NotContainsValidator(InvalidCharacter, Properties.ValidatorAuthorLength));
                    // No path or ASCII rule is added for the author, so the only limits are 1 to
                    // 31 characters and none of the listed symbols.
                    _author = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _author;
            }
        }

        /// <summary>
        /// 驱动导出路径 的规则信息
        /// </summary>
        public static VerifyRuleInfo DriverExportFileName
        {
            get
            {
                if (_driverExportFileName == null)
                {
                    // Length must be 5 to 248 characters.
                    Validator validator = new Validator();
                    //x:\1.dll 最少7个字
                    validator.Rules.Add(new LengthValidator(5, 248, Properties.ValidatorDriverExportFilename));
                    // FindAll returns a new list without ':' and '\\', so a full path such as
                    // 'C:\\out\\a.dll' is not refused for its drive colon or backslashes, while
                    // the remaining twelve symbols, including '/', stay forbidden.
                    validator.Rules.Add(new NotContainsValidator(InvalidCharacter.FindAll(c => c != ":" && c != "\\"), Properties.ValidatorDriverExportFilename));
                    // Non-ASCII characters are refused, so a path containing CJK folder names
                    // fails with the export-filename message.
                    validator.Rules.Add(new AsciiCharValidator(Properties.ValidatorDriverExportFilename));

                    _driverExportFileName = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _driverExportFileName;
            }
        }

        /// <summary>
        /// 厂家
        /// </summary>
        public static VerifyRuleInfo Manufacturer
        {
            // No null check guards this getter: each read builds a fresh Validator and
            // VerifyRuleInfo, overwrites _manufacturer and draws a new identity, so two reads
            // return different instances with different numbers.
            get
            {
                Validator validator = new Validator();
                // 1 to 51 characters, then the shared forbidden symbols, the path rule and the
                // ASCII rule, the last three all reporting the invalid-manufacturer message.
                validator.Rules.Add(new LengthValidator(1, 51, Properties.ValidatorManufacturerLength));
                validator.Rules.Add(new NotContainsValidator(InvalidCharacter, Properties.ValidatorManufacturerInvalid));
                validator.Rules.Add(new PathValidator(Properties.ValidatorManufacturerInvalid));
                validator.Rules.Add(new AsciiCharValidator(Properties.ValidatorManufacturerInvalid));
                _manufacturer = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                return _manufacturer;
            }
        }

        /// <summary>
        /// 项目名称
        /// </summary>
        public static VerifyRuleInfo ProjectName
        {
            get
            {
                if (_projectName == null)
                {
                    Validator validator = new Validator();
                    // Same shape as DriverName: 1 to FileNameLength (128) characters, no listed
                    // symbol, then the path rule, each with a project-name message.
                    validator.Rules.Add(new LengthValidator(1, FileNameLength, Properties.ValidatorProjectNameLength));
                    validator.Rules.Add(new NotContainsValidator(InvalidCharacter, Properties.ValidatorProjectName));
                    validator.Rules.Add(new PathValidator(Properties.ValidatorProjectName));

                    _projectName = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _projectName;
            }
        }

        #endregion

        #region 以太网
        /// <summary>
        /// IP 的规则信息
        /// </summary>
        public static VerifyRuleInfo IpTiming
        {
            get
            {
                if (_ipTiming == null)
                {
                    Validator validator = new Validator();
                    // Built with the same mode 0 and message as Ip, but it is a separate instance
                    // with its own identity, so the two identities differ even though the checks
                    // match.
                    validator.Rules.Add(new IpAddressValidator(0, Properties.ValidatorIp));

                    _ipTiming = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _ipTiming;
            }
        }

        /// <summary>
        /// Ip 的规则信息
        /// </summary>
        public static VerifyRuleInfo Ip
        {
            get
            {
                if (_ip == null)
                {
                    Validator validator = new Validator();
                    // Mode 0 with no flags; IpZore and DnsParam use the same mode with two extra
                    // flags set to true.
                    validator.Rules.Add(new IpAddressValidator(0, Properties.ValidatorIp));

                    _ip = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _ip;
            }
        }

        /// <summary>
        /// 内容可以为零的Ip
        /// </summary>
        public static VerifyRuleInfo IpZore
        {
            get
            {
                if (_ipZore == null)
                {
                    // Same mode as Ip but with both flags set and a zero-specific message, so this
                    // field shows different text from Ip when rejected.
                    Validator validator = new Validator();
                    // 允许为空或者0.0.0.0
                    validator.Rules.Add(new IpAddressValidator(0, true, true, Properties.ValidatorIpZero));
                    _ipZore = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _ipZore;
            }
        }

        /// <summary>
        /// 子网掩码 的规则信息
        /// </summary>
        public static VerifyRuleInfo SubMask
        {
            get
            {
                if (_subMask == null)
                {
                    Validator validator = new Validator();
                    // Mode 1 appears only here in this class, giving the subnet mask a check
                    // distinct from the address rules.
                    validator.Rules.Add(new IpAddressValidator(1, Properties.ValidatorSubMask));

                    _subMask = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _subMask;
            }
        }

        /// <summary>
        /// 网关 的规则信息
        /// </summary>
        public static VerifyRuleInfo GateWay
        {
            get
            {
                if (_gateWay == null)
                {
                    // Mode 2 is used only for the gateway; of the two flags, the first is false
                    // and the second true, whereas IpZore sets both.
                    Validator validator = new Validator();
                    //可以为零
                    validator.Rules.Add(new IpAddressValidator(2, false, true, Properties.ValidatorGateWay));

                    _gateWay = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _gateWay;
            }
        }

        /// <summary>
        /// 以太网参数模型 的规则信息
        /// </summary>
        public static VerifyRuleInfo Ethernet
        {
            get
            {
                if (_ethernet == null)
                {
                    Validator validator = new Validator();
                    // One validator checks the whole ethernet model instead of a single text
                    // value.
                    validator.Rules.Add(new EthernetValidator(Properties.ValidatorEthernet));
                    // ClassType.Class is used only here; every other rule in this class describes
                    // a text or numeric field.
                    _ethernet = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.Class);
                }

                return _ethernet;
            }
        }

        /// <summary>
        /// 对时间隔的规则
        /// </summary>
        public static VerifyRuleInfo TimingInterval
        {
            get
            {
                if (_timingInterval == null)
                {
                    // The three rules layer emptiness, a one-to-three-digit pattern and the range
                    // 1 to 300: '0' matches the pattern but not the range, '300' passes all three,
                    // and '1000' is already outside the pattern.
                    Validator validator = new Validator();

                    //不能为空
                    validator.Rules.Add(new NotEmptyValidator(Properties.ValidatorTimingIntervalEmpty));
                    //值的格式
                    validator.Rules.Add(new RegularExpressionValidator(@"^\d{1,3}$", Properties.ValidatorTimingInterval));
                    //值的范围
                    validator.Rules.Add(new InclusiveBetweenValidator(1, 300, Properties.ValidatorTimingInterval));

                    //增加验证器
                    _timingInterval = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.Int);
                }

                return _timingInterval;
            }
        }

        /// <summary>
        /// Dns参数 的规则信息
        /// </summary>
        public static VerifyRuleInfo DnsParam
        {
            get
            {
                if (_dnsParam == null)
                {
                    Validator validator = new Validator();
                    // Same mode and flags as IpZore; only the message resource differs, giving DNS
                    // entries their own text.
                    validator.Rules.Add(new IpAddressValidator(0, true, true, Properties.ValidatorDnsZero));

                    _dnsParam = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _dnsParam;
            }
        }
        #endregion

        #region 采集通道
        /// <summary>
        /// 备注的规则信息
        /// </summary>
        public static VerifyRuleInfo Remark
        {
            get
            {
                if (_remark == null)
                {
                    Validator validator = new Validator();
                    // Minimum length 0 makes the remark optional; it may hold up to 31 characters.
                    validator.Rules.Add(new LengthValidator(0, 31, Properties.ValidatorRemark));
                    // The listed symbols still apply, so a short remark such as '50%' is refused.
                    validator.Rules.Add(new NotContainsValidator(InvalidCharacter, Properties.ValidatorRemark));

                    _remark = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _remark;
            }
        }

        /// <summary>
        /// 备注的规则信息
        /// </summary>
        public static VerifyRuleInfo PointRegRemark
        {
            get
            {
                if (_pointregRemark == null)
                {
                    var validator = new Validator();

                    // The length rule and the pattern's {0,63} quantifier both cap the remark at
                    // 63 characters.
                    validator.Rules.Add(new LengthValidator(0, 63, Properties.ValidatorPointRemark));
                    // Only digits, ASCII letters, underscore and CJK ideographs from U+4E00 to
                    // U+9FA5 are allowed, so 'pump_1' passes while 'pump 1' fails on the space.
                    validator.Rules.Add(new RegularExpressionValidator(@"^[0-9a-zA-Z_\u4e00-\u9fa5]{0,63}$", Properties.ValidatorPointRemark));
                    // Any value that matches the pattern above contains none of the listed
                    // symbols, since they all lie outside its character class.
                    validator.Rules.Add(new NotContainsValidator(InvalidCharacter, Properties.ValidatorPointRemark));

                    _pointregRemark = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _pointregRemark;
            }
        }

        /// <summary>
        /// 采集通道名称 的规则信息
        /// </summary>
        public static VerifyRuleInfo AcquisitionChannelName
        {
            get
            {
                if (_acquisitionChannelName == null)
                {
                    Validator validator = new Validator();

                    // Emptiness has its own resource message, while the length and symbol rules
                    // share the channel-name message.
                    validator.Rules.Add(new NotEmptyValidator(Properties.ValidatorAcquisitionChannelNameEmpty));
                    // Channel names are 1 to 31 characters.
                    validator.Rules.Add(new LengthValidator(1, 31, Properties.ValidatorAcquisitionChannelName));
                    validator.Rules.Add(new NotContainsValidator(InvalidCharacter, Properties.ValidatorAcquisitionChannelName));

                    _acquisitionChannelName = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _acquisitionChannelName;
            }
        }

        /// <summary>
        /// 服务端口 的规则信息
        /// </summary>
        public static VerifyRuleInfo ServicePort
        {
            get
            {
                if (_servicePort == null)
                {
                    // Up to five digits, then 1 to 60000: '65535' matches the pattern but exceeds
                    // this range, unlike DeviceCommPort and ClientPort, which accept up to 65535.
                    Validator validator = new Validator();

                    //不能为空
                    validator.Rules.Add(new NotEmptyValidator(Properties.ValidatorServicePort));
                    //值为整数
                    validator.Rules.Add(new RegularExpressionValidator(@"^\d{1,5}$", Properties.ValidatorServicePort));
                    //值的范围
                    validator.Rules.Add(new InclusiveBetweenValidator(1, 60000, Properties.ValidatorServicePort));

                    // ClassType.Int pairs with the digit pattern and range, so the same text is
                    // checked both as characters and as a number.
                    _servicePort = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.Int);
                }

                return _servicePort;
            }
        }

        /// <summary>
        /// 字符间延时 的规则信息
        /// </summary>
        public static VerifyRuleInfo CharTimeout
        {
            get
            {
                if (_charTimeout == null)
                {
                    // Same rule set as ServicePort under its own message: digits only and 1 to
                    // 60000, so '0' is refused here while DeviceSwitch and the wait rules below
                    // allow it.
                    Validator validator = new Validator();

                    //不能为空
                    validator.Rules.Add(new NotEmptyValidator(Properties.ValidatorCharTimeout));
                    //值为整数
                    validator.Rules.Add(new RegularExpressionValidator(@"^\d{1,5}$", Properties.ValidatorCharTimeout));
                    //值的范围
                    validator.Rules.Add(new InclusiveBetweenValidator(1, 60000, Properties.ValidatorCharTimeout));

                    _charTimeout = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.Int);
                }

                return _charTimeout;
            }
        }

        /// <summary>
        /// 网络设备切换延时 的规则信息
        /// </summary>
        public static VerifyRuleInfo DeviceSwitch
        {
            get
            {
                if (_deviceSwitch == null)
                {
                    // The lower bound is 0, so a zero delay is accepted; '60001' matches the
                    // five-digit pattern and fails the range.
                    Validator validator = new Validator();

                    //不能为空
                    validator.Rules.Add(new NotEmptyValidator(Properties.ValidatorDeviceSwitch));
                    //值为整数
                    validator.Rules.Add(new RegularExpressionValidator(@"^\d{1,5}$", Properties.ValidatorDeviceSwitch));
                    //值的范围
                    validator.Rules.Add(new InclusiveBetweenValidator(0, 60000, Properties.ValidatorDeviceSwitch));

                    _deviceSwitch = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.Int);
                }

                return _deviceSwitch;
            }
        }

        /// <summary>
        /// 首字符延时 的规则信息
        /// </summary>
        public static VerifyRuleInfo FirstByteWait
        {
            get
            {
                if (_firstByteWait == null)
                {
                    // Same bounds as DeviceSwitch, 0 to 60000, under the first-byte message.
                    Validator validator = new Validator();

                    //不能为空
                    validator.Rules.Add(new NotEmptyValidator(Properties.ValidatorFirstByteWait));
                    //值为整数
                    validator.Rules.Add(new RegularExpressionValidator(@"^\d{1,5}$", Properties.ValidatorFirstByteWait));
                    //值的范围
                    validator.Rules.Add(new InclusiveBetweenValidator(0, 60000, Properties.ValidatorFirstByteWait));

                    _firstByteWait = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.Int);
                }

                return _firstByteWait;
            }
        }

        /// <summary>
        /// 字节间延时 的规则信息
        /// </summary>
        public static VerifyRuleInfo ByteInterval
        {
            get
            {
                if (_byteInterval == null)
                {
                    // 0 to 60000 as well; a negative value such as '-5' already fails the
                    // digits-only pattern.
                    Validator validator = new Validator();

                    //不能为空
                    validator.Rules.Add(new NotEmptyValidator(Properties.ValidatorByteInterval));
                    //值为整数
                    validator.Rules.Add(new RegularExpressionValidator(@"^\d{1,5}$", Properties.ValidatorByteInterval));
                    //值的范围
                    validator.Rules.Add(new InclusiveBetweenValidator(0, 60000, Properties.ValidatorByteInterval));

                    _byteInterval = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.Int);
                }

                return _byteInterval;
            }
        }

        /// <summary>
        /// 发送延时 的规则信息
        /// </summary>
        public static VerifyRuleInfo SendWait
        {
            get
            {
                if (_sendWait == null)
                {
                    // Same 0 to 60000 window; a decimal such as '1.5' fails the pattern because
                    // only digits are allowed.
                    Validator validator = new Validator();

                    //不能为空
                    validator.Rules.Add(new NotEmptyValidator(Properties.ValidatorSendWait));
                    //值为整数
                    validator.Rules.Add(new RegularExpressionValidator(@"^\d{1,5}$", Properties.ValidatorSendWait));
                    //值的范围
                    validator.Rules.Add(new InclusiveBetweenValidator(0, 60000, Properties.ValidatorSendWait));

                    _sendWait = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.Int);
                }

                return _sendWait;
            }
        }

        /// <summary>
        /// 系统对时周期 的规则信息
        /// </summary>
        public static VerifyRuleInfo SystemTimeCycle
        {
            get
            {
                if (_systemTimeCycle == null)
                {
                    // 0 to 60000 again; five digits is the most the pattern accepts, so '100000'
                    // is refused by the pattern alone.
                    Validator validator = new Validator();

                    //不能为空
                    validator.Rules.Add(new NotEmptyValidator(Properties.ValidatorSystemTimeCycle));
                    //值为整数
                    validator.Rules.Add(new RegularExpressionValidator(@"^\d{1,5}$", Properties.ValidatorSystemTimeCycle));
                    //值的范围
                    validator.Rules.Add(new InclusiveBetweenValidator(0, 60000, Properties.ValidatorSystemTimeCycle));

                    _systemTimeCycle = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.Int);
                }

                return _systemTimeCycle;
            }
        }

        /// <summary>
        /// 采样周期 的规则信息
        /// </summary>
        public static VerifyRuleInfo SampleCycle
        {
            get
            {
                if (_sampleCycle == null)
                {
                    // 0 to 60000; the largest five-digit string, '99999', matches the pattern and
                    // is stopped by the range.
                    Validator validator = new Validator();

                    //不能为空
                    validator.Rules.Add(new NotEmptyValidator(Properties.ValidatorSampleCycle));
                    //值为整数
                    validator.Rules.Add(new RegularExpressionValidator(@"^\d{1,5}$", Properties.ValidatorSampleCycle));
                    //值的范围
                    validator.Rules.Add(new InclusiveBetweenValidator(0, 60000, Properties.ValidatorSampleCycle));

                    _sampleCycle = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.Int);
                }

                return _sampleCycle;
            }
        }


        /// <summary>
        /// 重新连接轮循时间 的规则信息
        /// </summary>
        public static VerifyRuleInfo ReconnectTime
        {
            get
            {
                if (_reconnectTime == null)
                {
                    // The pattern allows up to five digits but the range stops at 60, so '61'
                    // matches the pattern and fails the range.
                    Validator validator = new Validator();

                    //不能为空
                    validator.Rules.Add(new NotEmptyValidator(Properties.ValidatorReconnectTime));
                    //值为整数
                    validator.Rules.Add(new RegularExpressionValidator(@"^\d{1,5}$", Properties.ValidatorReconnectTime));
                    //值的范围
                    validator.Rules.Add(new InclusiveBetweenValidator(0, 60, Properties.ValidatorReconnectTime));

                    _reconnectTime = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.Int);
                }

                return _reconnectTime;
            }
        }

        /// <summary>
        /// 重试次数 的规则信息
        /// </summary>
        public static VerifyRuleInfo RetryTimes
        {
            get
            {
                if (_retryTimes == null)
                {
                    // A two-digit pattern with range 0 to 60: '99' matches the pattern and fails
                    // the range, and '100' fails the pattern.
                    Validator validator = new Validator();

                    //不能为空
                    validator.Rules.Add(new NotEmptyValidator(Properties.ValidatorRetryTime));
                    //值为整数
                    validator.Rules.Add(new RegularExpressionValidator(@"^\d{1,2}$", Properties.ValidatorRetryTime));
                    //值的范围
                    validator.Rules.Add(new InclusiveBetweenValidator(0, 60, Properties.ValidatorRetryTime));

                    _retryTimes = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.Int);
                }

                return _retryTimes;
            }
        }
        #endregion

        #region 采集设备
        /// <summary>
        /// 采集通道所属设备名称
        /// </summary>
        public static VerifyRuleInfo AcquisitionChannelDeviceName
        {
            get
            {
                if (_acquisitionChannelDeviceName == null)
                {
                    // Same three-rule shape as AcquisitionChannelName (required, length, listed
                    // symbols) but allowing up to 51 characters.
                    Validator validator = new Validator();

                    validator.Rules.Add(new NotEmptyValidator(Properties.ValidatorAcquisitionChannelDeviceNameEmpty));
                    validator.Rules.Add(new LengthValidator(1, 51, Properties.ValidatorAcquisitionChannelDeviceName));
                    validator.Rules.Add(new NotContainsValidator(InvalidCharacter, Properties.ValidatorAcquisitionChannelDeviceName));

                    _acquisitionChannelDeviceName = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _acquisitionChannelDeviceName;
            }
        }

        /// <summary>
        /// 通讯地址端口 VerifyRuleInfo
        /// </summary>
        public static VerifyRuleInfo CommAddressPort
        {
            get
            {
                if (_commAddressPort == null)
                {
                    // The address is a hexadecimal string of 1 to 31 digits kept as
                    // ClassType.String: '0A1f' passes and '0x1F' fails on the 'x'.
                    Validator validator = new Validator();

                    //不能为空
                    validator.Rules.Add(new NotEmptyValidator(Properties.ValidatorCommAddressPort));
                    //值的格式
                    validator.Rules.Add(new RegularExpressionValidator(@"^[A-Fa-f0-9]{1,31}$", Properties.ValidatorCommAddressPort));
                    //字符串长度
                    validator.Rules.Add(new LengthValidator(1, 31, Properties.ValidatorCommAddressPort));

                    _commAddressPort = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _commAddressPort;
            }
        }

        /// <summary>
        /// 设备通讯端口 的规则信息
        /// </summary>
        public static VerifyRuleInfo DeviceCommPort
        {
            get
            {
                if (_deviceCommPort == null)
                {
                    // Range 1 to 65535: '0' fails the range, and '70000' matches the five-digit
                    // pattern but fails the range.
                    Validator validator = new Validator();

                    //不能为空
                    validator.Rules.Add(new NotEmptyValidator(Properties.ValidatorDeviceCommPort));
                    //值为整数
                    validator.Rules.Add(new RegularExpressionValidator(@"^\d{1,5}$", Properties.ValidatorDeviceCommPort));
                    //值的范围
                    validator.Rules.Add(new InclusiveBetweenValidator(1, 65535, Properties.ValidatorDeviceCommPort));

                    _deviceCommPort = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.Int);
                }

                return _deviceCommPort;
            }
        }

        /// <summary>
        /// 1304J设备通讯端口 的规则信息
        /// </summary>
        public static VerifyRuleInfo Device1304JCommPort
        {
            get
            {
                if (_device1304JCommPort == null)
                {
                    // Same pattern as DeviceCommPort, but the upper bound is 60000 and the message
                    // resource is specific to this device model.
                    Validator validator = new Validator();

                    //不能为空
                    validator.Rules.Add(new NotEmptyValidator(Properties.ValidatorDeviceCommPort1304J));
                    //值为整数
                    validator.Rules.Add(new RegularExpressionValidator(@"^\d{1,5}$", Properties.ValidatorDeviceCommPort1304J));
                    //值的范围
                    validator.Rules.Add(new InclusiveBetweenValidator(1, 60000, Properties.ValidatorDeviceCommPort1304J));

                    _device1304JCommPort = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.Int);
                }

                return _device1304JCommPort;
            }
        }

        /// <summary>
        /// 设备设备ID 
        /// </summary>
        public static VerifyRuleInfo DevicePnID
        {
            get
            {
                if (_devicePnID == null)
                {
                    // Up to nine digits and 1 to 999999999, so the largest nine-digit value is
                    // also the range maximum; '0' matches the pattern and fails the range.
                    Validator validator = new Validator();

                    //不能为空
                    validator.Rules.Add(new NotEmptyValidator(Properties.ValidatorDevicePnCode));
                    //值为整数
                    validator.Rules.Add(new RegularExpressionValidator(@"^\d{1,9}$", Properties.ValidatorDevicePnCode));
                    //值的范围
                    validator.Rules.Add(new InclusiveBetweenValidator(1, 999999999, Properties.ValidatorDevicePnCode));

                    _devicePnID = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.Int);
                }

                return _devicePnID;
            }
        }

        /// <summary>
        /// 能源类型 的规则信息
        /// </summary>
        public static VerifyRuleInfo DeviceEnergyType
        {
            get
            {
                if (_deviceEnergyType == null)
                {
                    Validator validator = new Validator();

                    // Energy type is optional text of at most 15 characters.
                    validator.Rules.Add(new LengthValidator(0, 15, Properties.ValidatorDeviceEnergyType));
                    // Symbols from InvalidCharacter are refused, so 'gas/water' fails on the
                    // slash.
                    validator.Rules.Add(new NotContainsValidator(InvalidCharacter, Properties.ValidatorDeviceEnergyType));

                    _deviceEnergyType = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _deviceEnergyType;
            }
        }
        #endregion

        #region 计量测点
        /// <summary>
        /// 测量点名称(AISgl)
        /// </summary>
        public static VerifyRuleInfo MeasurePointName
        {
            get
            {
                if (_measurePointName == null)
                {
                    Validator validator = new Validator();

                    // Emptiness check with its own message, then the same 51-character limit and
                    // symbol rule as AcquisitionChannelDeviceName.
                    validator.Rules.Add(new NotEmptyValidator(Properties.ValidatorMeasurePointNameEmty));
                    validator.Rules.Add(new LengthValidator(1, 51, Properties.ValidatorMeasurePointName));
                    validator.Rules.Add(new NotContainsValidator(InvalidCharacter, Properties.ValidatorMeasurePointName));

                    _measurePointName = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _measurePointName;
            }
        }
        #endregion

        #region 转发站
        /// <summary>
        /// 转发通道名称
        /// </summary>
        public static VerifyRuleInfo ForwardChannelName
        {
            get
            {
                if (_forwardChannelName == null)
                {
                    Validator validator = new Validator();

                    // Same limits as AcquisitionChannelName: required, 1 to 31 characters, none of
                    // the listed symbols.
                    validator.Rules.Add(new NotEmptyValidator(Properties.ValidatorForwardChannelNameEmpty));

                    //名称长度
                    validator.Rules.Add(new LengthValidator(1, 31, Properties.ValidatorForwardChannelName));

                    //不包含无效的字符串
                    validator.Rules.Add(new NotContainsValidator(InvalidCharacter, Properties.ValidatorForwardChannelName));

                    _forwardChannelName = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _forwardChannelName;
            }
        }

        /// <summary>
        /// 转发 通讯端口 规则信息
        /// </summary>
        public static VerifyRuleInfo ForwardChannelCommPort
        {
            get
            {
                if (_forwardChannelCommPort == null)
                {
                    Validator validator = new Validator();

                    // Port 1 to 60000 like ServicePort, so values from 60001 to 65535 fail here.
                    validator.Rules.Add(new NotEmptyValidator(Properties.ValidatorForwardChannelCommPort));

                    //值为整数
                    validator.Rules.Add(new RegularExpressionValidator(@"^\d{1,5}$", Properties.ValidatorForwardChannelCommPort));

                    //值的范围
                    validator.Rules.Add(new InclusiveBetweenValidator(1, 60000, Properties.ValidatorForwardChannelCommPort));

                    _forwardChannelCommPort = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.Int);
                }

                return _forwardChannelCommPort;
            }
        }

        /// <summary>
        /// 转发通道扩展参数
        /// </summary>
        public static VerifyRuleInfo ForwardChannelAdvance
        {
            get
            {
                if (_forwardChannelAdvance == null)
                {
                    // Only a length limit applies: any content from empty up to 2047 characters
                    // satisfies this validator.
                    Validator validator = new Validator();

                    //大小限制
                    validator.Rules.Add(new LengthValidator(0, 2047, Properties.ValidatorForwardChannelAdvance));

                    _forwardChannelAdvance = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.Int);
                }

                return _forwardChannelAdvance;
            }
        }
        #endregion

        #region IMD模板使用的
        /// <summary>
        /// 转发通道的令牌参数
        /// </summary>
        public static VerifyRuleInfo TokenParam
        {
            get
            {
                if (_tokenParam == null)
                {
                    // Hex digits must come in pairs: '0a1B' (two pairs) passes, 'abc' fails for
                    // its odd length and the empty string matches zero pairs; 32 pairs means at
                    // most 64 characters.
                    Validator validator = new Validator();

                    //令牌16进制字符串最长是32个字节或者为空
                    validator.Rules.Add(new RegularExpressionValidator(@"^([0-9a-fA-F][0-9a-fA-F]){0,32}$", Properties.ValidatorToken));

                    _tokenParam = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _tokenParam;
            }
        }

        /// <summary>
        /// U32 类型，格式要求数字0~4294967295
        /// </summary>
        public static VerifyRuleInfo AiBand
        {
            get
            {
                if (_aiband == null)
                {
                    // The pattern allows an empty value or up to ten digits; the range then caps
                    // the number at int.MaxValue, 2147483647, so '3000000000' matches the pattern
                    // but lies above the bound.
                    Validator validator = new Validator();

                    //账期格式要求
                    validator.Rules.Add(new RegularExpressionValidator(@"^\d{0,10}$", Properties.ValidatorAiBand));

                    //账期值的范围
                    validator.Rules.Add(new InclusiveBetweenValidator(0, int.MaxValue, Properties.ValidatorAiBand));

                    _aiband = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.Int);
                }

                return _aiband;
            }
        }

        /// <summary>
        /// AES数据的MD5信息格式要求，0-32字母数字混合组合
        /// </summary>
        public static VerifyRuleInfo AesMd5
        {
            get
            {
                if (_aesmd5 == null)
                {
                    // 0 to 32 letters or digits of either case: an empty value or a 32-character
                    // hex digest passes, and a 33rd character fails.
                    Validator validator = new Validator();

                    //AESMD5格式要求
                    validator.Rules.Add(new RegularExpressionValidator(@"^[0-9a-zA-Z]{0,32}$", Properties.ValidatorAesMd5));

                    _aesmd5 = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _aesmd5;
            }
        }

        /// <summary>
        /// 集中器地址，2个数字或字母构成或者为空
        /// </summary>
        public static VerifyRuleInfo CollectorId
        {
            get
            {
                if (_collectorId == null)
                {
                    Validator validator = new Validator();

                    // The {0,0} branch matches only the empty string, so the value is either empty
                    // or exactly two letters or digits: 'A1' passes while 'A' and 'A12' fail.
                    validator.Rules.Add(new RegularExpressionValidator(@"^(([0-9a-zA-Z]{0,0})|([0-9a-zA-Z]{2,2}))$", Properties.ValidatorCollector));

                    _collectorId = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _collectorId;
            }
        }

        /// <summary>
        /// 搭建类型，3个数字或字母构成或者为空
        /// </summary>
        public static VerifyRuleInfo BuildId
        {
            get
            {
                if (_buildId == null)
                {
                    Validator validator = new Validator();
                    // Empty or exactly three letters or digits: 'X01' passes and 'X0' fails.
                    validator.Rules.Add(new RegularExpressionValidator(@"^(([0-9a-zA-Z]{0,0})|([0-9a-zA-Z]{3,3}))$", Properties.ValidatorBuildId));

                    _buildId = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _buildId;
            }
        }
        /// <summary>
        /// 建立方式，1个数字或字母或者为空
        /// </summary>
        public static VerifyRuleInfo BuildType
        {
            get
            {
                if (_buildType == null)
                {
                    Validator validator = new Validator();
                    // Empty or a single letter or digit; 'AB' fails.
                    validator.Rules.Add(new RegularExpressionValidator(@"^(([0-9a-zA-Z]{0,0})|([0-9a-zA-Z]{1,1}))$", Properties.ValidatorBuildType));

                    _buildType = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _buildType;
            }
        }

        /// <summary>
        ///  行政区划代码，6个数字或字母构成或者为空
        /// </summary>
        public static VerifyRuleInfo DivisionCode
        {
            get
            {
                if (_divisionCode == null)
                {
                    Validator validator = new Validator();
                    // Empty or exactly six letters or digits, so '110000' passes and a
                    // five-character code fails.
                    validator.Rules.Add(new RegularExpressionValidator(@"^(([0-9a-zA-Z]{0,0})|([0-9a-zA-Z]{6,6}))$", Properties.ValidatorDivisionCode));

                    _divisionCode = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _divisionCode;
            }
        }

        /// <summary>
        /// 是否保存原始数据
        /// </summary>
        public static VerifyRuleInfo DataKeep
        {
            get
            {
                if (_dataKeep == null)
                {
                    Validator validator = new Validator();
                    // The alternatives are the empty string (the {0,0} branch), 'FALSE' and 'TRUE'
                    // as spelled in upper case in the pattern; the anchors enclose the whole
                    // group, so 'TRUE1' fails.
                    validator.Rules.Add(new RegularExpressionValidator(@"^(([0-9]{0,0})|FALSE|TRUE)$", Properties.ValidatorDataKeep));

                    _dataKeep = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _dataKeep;
            }
        }
        #endregion

        #region 线路设备搜索器
        /// <summary>
        /// 范围，表示生成整数，精确到小数点后3位
        /// </summary>
        public static VerifyRuleInfo ForwardChannelRange
        {
            get
            {
                if (_forwardChannelRange == null)
                {
                    Validator validator = new Validator();

                    // Required value, then a decimal pattern, then the range 0.001 to 100.
                    validator.Rules.Add(new NotEmptyValidator(Properties.ValidatorForwardChannelRange));
                    // The pattern needs at least one digit before any point and allows an
                    // exponent: '12.5' and '1.5e-2' match, while '.5' and '1,5' do not.
                    validator.Rules.Add(new RegularExpressionValidator(@"^(-?\d+)(\.\d+)?$|^(-?\d+)(\.\d+)?[eE]([-+]?\d+)?$", Properties.ValidatorForwardChannelRange));
                    // Float bounds: '0.0005' and '-1' both match the pattern and fall outside
                    // 0.001 to 100.
                    validator.Rules.Add(new InclusiveBetweenValidator(0.001F, 100.0F, Properties.ValidatorForwardChannelRange));

                    _forwardChannelRange = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.Float);
                }

                return _forwardChannelRange;
            }
        }

        /// <summary>
        /// 系数参数
        /// </summary>
        public static VerifyRuleInfo ForwardChannelCoefficient
        {
            get
            {
                if (_forwardChannelCoefficient == null)
                {
                    Validator validator = new Validator();

                    // Same emptiness and decimal-pattern checks as ForwardChannelRange, under the
                    // coefficient message.
                    validator.Rules.Add(new NotEmptyValidator(Properties.ValidatorForwardChannelCoefficient));
                    validator.Rules.Add(new RegularExpressionValidator(@"^(-?\d+)(\.\d+)?$|^(-?\d+)(\.\d+)?[eE]([-+]?\d+)?$", Properties.ValidatorForwardChannelCoefficient));

                    //-1000 ~ -1E-07为负数， 1E-07 ~ 1000.0为正数
                    validator.Rules.Add(new InclusiveBetweenValidator(LogicMode.Or, -1000.0f, -1E-07f, Properties.ValidatorForwardChannelCoefficient));
                    // The two ranges carry LogicMode.Or and LogicMode.And and leave a gap around
                    // zero: 0 and 5E-08 lie in neither range, -2 lies in the first, 0.5 in the
                    // second, and 1500 in neither.
                    validator.Rules.Add(new InclusiveBetweenValidator(LogicMode.And, 1E-07f, 1000f, Properties.ValidatorForwardChannelCoefficient));

                    _forwardChannelCoefficient = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.Float);
                }

                return _forwardChannelCoefficient;
            }
        }
        #endregion

        #region 省中心
        /// <summary>
        /// 省中心主站ip地址
        /// </summary>
        public static VerifyRuleInfo ClientAddress
        {
            get
            {
                if (_clientAddress == null)
                {
                    Validator validator = new Validator();

                    // Up to 63 characters, and may be empty.
                    validator.Rules.Add(new LengthValidator(0, 63, Properties.ValidatorClientAddress));
                    //IP地址或域名随便配置其一或者均不配置
                    validator.Rules.Add(new IpAddressValidator(LogicMode.Or, 0, true, true, Properties.ValidatorClientAddress));
                    // The domain check follows the IP check marked LogicMode.Or, and both report
                    // the client-address message.
                    validator.Rules.Add(new DomainNameValidator(Properties.ValidatorClientAddress));

                    validator.Rules.Add(new NotContainsValidator(InvalidCharacter, Properties.ValidatorClientAddress));

                    _clientAddress = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _clientAddress;
            }
        }

        /// <summary>
        /// 省中心备用ip地址
        /// </summary>
        public static VerifyRuleInfo ClientLimitAddress
        {
            get
            {
                // Same IP-or-domain pair as ClientAddress, but without the 63-character limit or
                // the forbidden-symbol rule.
                if (_clientLimitPort == null)
                {
                    Validator validator = new Validator();

                    //备用IP地址或域名随便配置其一或者均不配置
                    validator.Rules.Add(new IpAddressValidator(LogicMode.Or, 0, true, true, Properties.ValidatorClientLimitAddress));
                    validator.Rules.Add(new DomainNameValidator(Properties.ValidatorClientLimitAddress));

                    _clientLimitPort = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _clientLimitPort;
            }
        }

        /// <summary>
        /// 省中心通讯端口
        /// </summary>
        public static VerifyRuleInfo ClientPort
        {
            get
            {
                if (_clientPort == null)
                {
                    // 1 to 65535, the same bounds as DeviceCommPort.
                    Validator validator = new Validator();

                    //通讯端口
                    validator.Rules.Add(new NotEmptyValidator(Properties.ValidatorClientPort));
                    //值为整数
                    validator.Rules.Add(new RegularExpressionValidator(@"^\d{1,5}$", Properties.ValidatorClientPort));
                    //值的范围
                    validator.Rules.Add(new InclusiveBetweenValidator(1, 65535, Properties.ValidatorClientPort));

                    _clientPort = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.Int);
                }

                return _clientPort;
            }
        }

        /// <summary>
        /// 数据发送轮循间隔
        /// </summary>
        public static VerifyRuleInfo ForwardInterval
        {
            get
            {
                if (_forwardInterval == null)
                {
                    Validator validator = new Validator();

                    // A two-digit pattern with range 1 to 60: '0' and '61' fail the range, and
                    // '100' fails the pattern.
                    validator.Rules.Add(new NotEmptyValidator(Properties.ValidatorForwardInterval));
                    //值为整数
                    validator.Rules.Add(new RegularExpressionValidator(@"^\d{1,2}$", Properties.ValidatorForwardInterval));
                    //值的范围
                    validator.Rules.Add(new InclusiveBetweenValidator(1, 60, Properties.ValidatorForwardInterval));

                    _forwardInterval = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.Int);
                }

                return _forwardInterval;
            }
        }
        #endregion

        #region 新国网D5000
        /// <summary>
        /// 行政区划代码  0~15个数字，可为空
        /// </summary>
        public static VerifyRuleInfo RegionCode
        {
            get
            {
                if (_regionCode == null)
                {
                    // The length, digits-only pattern and symbol rules all report
                    // ValidatorRegionCode, so the user sees one message whichever rule fails; an
                    // empty value satisfies both the length minimum of 0 and the {0,15} pattern.
                    Validator validator = new Validator();

                    validator.Rules.Add(new LengthValidator(0, 15, Properties.ValidatorRegionCode));     //字符长度为 0 ~ 15
                    validator.Rules.Add(new RegularExpressionValidator(@"^\d{0,15}$", Properties.ValidatorRegionCode));      // 填写的字符为纯数字
                    validator.Rules.Add(new NotContainsValidator(InvalidCharacter, Properties.ValidatorRegionCode));

                    _regionCode = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _regionCode;
            }
        }

        /// <summary>
        /// 终端通讯地址  0~15个字符，可为空
        /// </summary>
        public static VerifyRuleInfo TerminalAddr
        {
            get
            {
                if (_terminalAddr == null)
                {
                    // One pattern does all the work: empty or up to 15 hex digits, so '1A2B'
                    // passes and 'G1' fails.
                    Validator validator = new Validator();

                    validator.Rules.Add(new RegularExpressionValidator(@"^[0-9a-fA-F]{0,15}$", Properties.ValidatorTerminalAddr));     // 填写的字符为0~9,a~f,A~F

                    _terminalAddr = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _terminalAddr;
            }
        }

        /// <summary>
        /// 填报对象编码
        /// </summary>
        public static VerifyRuleInfo RegCode
        {
            get
            {
                if (_regCode == null)
                {
                    // Letters, digits and underscore, 0 to 63 characters; the length rule and the
                    // {0,63} quantifier enforce the same cap.
                    Validator validator = new Validator();
                    validator.Rules.Add(new LengthValidator(0, 63, Properties.ValidatorRegCode));
                    validator.Rules.Add(new RegularExpressionValidator(@"^[0-9a-zA-Z_]{0,63}$", Properties.ValidatorRegCode));   // 正则表达式set，字符串只包含数字，下划线和字母

                    _regCode = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _regCode;
            }
        }

        /// <summary>
        /// 数据上报接入系统－注册名称
        /// </summary>
        public static VerifyRuleInfo RegName
        {
            get
            {
                if (_regName == null)
                {
                    // Same character set and 63-character limit as RegCode, under the
                    // registration-name message.
                    Validator validator = new Validator();
                    validator.Rules.Add(new LengthValidator(0, 63, Properties.ValidatorRegName));
                    validator.Rules.Add(new RegularExpressionValidator(@"^[0-9a-zA-Z_]{0,63}$", Properties.ValidatorRegName));

                    _regName = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _regName;
            }
        }

        /// <summary>
        /// 注册密码 -注册，0~63个字符
        /// </summary>
        public static VerifyRuleInfo RegPwd
        {
            get
            {
                if (_regPwd == null)
                {
                    Validator validator = new Validator();
                    validator.Rules.Add(new LengthValidator(0, 63, Properties.ValidatorRegPwd));
                    // Besides letters, digits and underscore, the class admits a fixed set of
                    // punctuation written as hex escapes and ranges, and nothing else; length 0 to
                    // 63, so an empty password passes.
                    validator.Rules.Add(new RegularExpressionValidator(@"^[0-9a-zA-Z_\x21\x23-\x26\x28-\x2b\x2d\x3d\x40\x5e\x7e]{0,63}$", Properties.ValidatorRegPwd));

                    _regPwd = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _regPwd;
            }
        }

        /// <summary>
        /// 备注
        /// </summary>
        public static VerifyRuleInfo RegRemark
        {
            get
            {
                if (_regRemark == null)
                {
                    Validator validator = new Validator();
                    // 0 to 127 characters drawn from digits, letters, underscore and CJK
                    // ideographs U+4E00 to U+9FA5; the symbol list cannot match anything the
                    // pattern allows.
                    validator.Rules.Add(new LengthValidator(0, 127, Properties.ValidatorRegRemark));
                    validator.Rules.Add(new RegularExpressionValidator(@"^[0-9a-zA-Z_\u4e00-\u9fa5]{0,127}$", Properties.ValidatorRegRemark));
                    validator.Rules.Add(new NotContainsValidator(InvalidCharacter, Properties.ValidatorRegRemark));

                    _regRemark = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _regRemark;
            }
        }

        /// <summary>
        /// 国网编码描述
        /// </summary>
        public static VerifyRuleInfo RegGdwDesc
        {
            get
            {
                if (_regGdwDesc == null)
                {
                    // Same rules as RegRemark, under the GdwDesc message.
                    Validator validator = new Validator();
                    validator.Rules.Add(new LengthValidator(0, 127, Properties.ValidatorGdwDesc));
                    validator.Rules.Add(new RegularExpressionValidator(@"^[0-9a-zA-Z_\u4e00-\u9fa5]{0,127}$", Properties.ValidatorGdwDesc));
                    validator.Rules.Add(new NotContainsValidator(InvalidCharacter, Properties.ValidatorGdwDesc));

                    _regGdwDesc = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _regGdwDesc;
            }
        }

        /// <summary>
        /// 冻结时标-小时 冻结时标＋填报周期＞ 要求平台达到的理不时间
        /// </summary>
        public static VerifyRuleInfo FrozenHourLimit
        {
            get
            {
                if (_frozenHourLimit == null)
                {
                    // A two-digit pattern with range 0 to 23, an hour of the day: '7' and '23'
                    // pass, and '24' matches the pattern but fails the range.
                    Validator validator = new Validator();

                    validator.Rules.Add(new NotEmptyValidator(Properties.ValidatorFrozenHour));
                    //值为整数
                    validator.Rules.Add(new RegularExpressionValidator(@"^\d{1,2}$", Properties.ValidatorFrozenHour));
                    //值的范围
                    validator.Rules.Add(new InclusiveBetweenValidator(0, 23, Properties.ValidatorFrozenHour));

                    _frozenHourLimit = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.Int);
                }

                return _frozenHourLimit;
            }
        }

        /// <summary>
        /// 冻结时标-日 冻结日
        /// </summary>
        public static VerifyRuleInfo FrozenDayLimit
        {
            get
            {
                if (_frozenDayLimit == null)
                {
                    // Day 1 to 28, a range that every calendar month contains; '29' matches the
                    // pattern and fails the range, as does '0'.
                    Validator validator = new Validator();

                    validator.Rules.Add(new NotEmptyValidator(Properties.ValidatorFrozenDay));
                    //值为整数
                    validator.Rules.Add(new RegularExpressionValidator(@"^\d{1,2}$", Properties.ValidatorFrozenDay));
                    //值的范围
                    validator.Rules.Add(new InclusiveBetweenValidator(1, 28, Properties.ValidatorFrozenDay));

                    _frozenDayLimit = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.Int);
                }

                return _frozenDayLimit;
            }
        }

        /// <summary>
        /// 登录报文 0~64个字符[0-9a-zA-Z_]
        /// </summary>
        public static VerifyRuleInfo LoginPackLimit
        {
            get
            {
                if (_loginPackLimit == null)
                {
                    // Up to 64 letters, digits or underscores, and may be empty; the bound here is
                    // 64, not the 63 used by the registration fields.
                    Validator validator = new Validator();

                    validator.Rules.Add(new LengthValidator(0, 64, Properties.ValidatorLoginPack));
                    validator.Rules.Add(new RegularExpressionValidator(@"^[0-9a-zA-Z_]{0,64}$", Properties.ValidatorLoginPack));

                    _loginPackLimit = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _loginPackLimit;
            }
        }

        /// <summary>
        /// 心跳间隔时长
        /// </summary>
        public static VerifyRuleInfo HeartIntervalLimit
        {
            get
            {
                if (_heartIntervalLimit == null)
                {
                    Validator validator = new Validator();

                    // Required, up to five digits, and 0 to 60000, so a zero interval is accepted.
                    validator.Rules.Add(new NotEmptyValidator(Properties.ValidatorHeartInterval));
                    validator.Rules.Add(new RegularExpressionValidator(@"^\d{1,5}$", Properties.ValidatorHeartInterval));
                    validator.Rules.Add(new InclusiveBetweenValidator(0, 60000, Properties.ValidatorHeartInterval));

                    _heartIntervalLimit = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.Int);
                }

                return _heartIntervalLimit;
            }
        }

        /// <summary>
        /// 心跳报文 0~64个字符[0-9a-zA-Z_]
        /// </summary>
        public static VerifyRuleInfo HeartPackLimit
        {
            get
            {
                if (_heartPackLimit == null)
                {
                    Validator validator = new Validator();

                    // Same limits as LoginPackLimit, and it reports the login message resource
                    // too.
                    validator.Rules.Add(new LengthValidator(0, 64, Properties.ValidatorLoginPack));
                    validator.Rules.Add(new RegularExpressionValidator(@"^[0-9a-zA-Z_]{0,64}$", Properties.ValidatorLoginPack));

                    _heartPackLimit = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _heartPackLimit;
            }
        }

        /// <summary>
        /// 自定义点名称
        /// </summary>
        public static VerifyRuleInfo CustomizedName
        {
            get
            {
                if (_customizedName == null)
                {
                    Validator validator = new Validator();
                    // Required, 1 to 51 characters, none of the listed symbols, all under one
                    // message.
                    validator.Rules.Add(new NotEmptyValidator(Properties.ValidatorCustomizedName));
                    validator.Rules.Add(new LengthValidator(1, 51, Properties.ValidatorCustomizedName));
                    validator.Rules.Add(new NotContainsValidator(InvalidCharacter, Properties.ValidatorCustomizedName));

                    _customizedName = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _customizedName;
            }
        }

        /// <summary>
        /// 自定义点初始值
        /// </summary>
        public static VerifyRuleInfo CustomizedInitValue
        {
            get
            {
                if (_customizedInitValue == null)
                {
                    Validator validator = new Validator();

                    validator.Rules.Add(new NotEmptyValidator(Properties.ValidatorCustomizedInitValue));
                    // Accepts plain decimals and exponent forms: '-3.25' and '2e5' match, while
                    // '+1' does not because only a leading minus is allowed.
                    validator.Rules.Add(new RegularExpressionValidator(@"^(-?\d+)(\.\d+)?$|^(-?\d+)(\.\d+)?[eE]([-+]?\d+)?$", Properties.ValidatorCustomizedInitValue));
                    // As float literals these bounds round: 2147483647.0f is stored as 2147483648,
                    // the nearest float, so the upper bound is 2^31.
                    validator.Rules.Add(new InclusiveBetweenValidator(-2147483648.0f, 2147483647.0f, Properties.ValidatorCustomizedInitValue));

                    _customizedInitValue = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.Float);
                }

                return _customizedInitValue;
            }
        }

        /// <summary>
        /// 自定义mv点初始值
        /// </summary>
        public static VerifyRuleInfo CustomizedInitValueMv
        {
            get
            {
                if (_customizedInitValueMv == null)
                {
                    Validator validator = new Validator();

                    // Identical rule set to CustomizedInitValue but with the Mv message resources.
                    validator.Rules.Add(new NotEmptyValidator(Properties.ValidatorCustomizedInitValueMv));
                    validator.Rules.Add(new RegularExpressionValidator(@"^(-?\d+)(\.\d+)?$|^(-?\d+)(\.\d+)?[eE]([-+]?\d+)?$", Properties.ValidatorCustomizedInitValueMv));
                    validator.Rules.Add(new InclusiveBetweenValidator(-2147483648.0f, 2147483647.0f, Properties.ValidatorCustomizedInitValueMv));

                    _customizedInitValueMv = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.Float);
                }

                return _customizedInitValueMv;
            }
        }

        /// <summary>
        /// 自定义sps点初始值
        /// </summary>
        public static VerifyRuleInfo CustomizedInitValueSps
        {
            get
            {
                if (_customizedInitValueSps == null)
                {
                    Validator validator = new Validator();

                    // Only '0' or '1' pass: the pattern allows a single digit and the range 0 to 1
                    // refuses '2' through '9'.
                    validator.Rules.Add(new NotEmptyValidator(Properties.ValidatorCustomizedInitValueSps));
                    validator.Rules.Add(new RegularExpressionValidator(@"^\d{1}$", Properties.ValidatorCustomizedInitValueSps));
                    validator.Rules.Add(new InclusiveBetweenValidator(0, 1, Properties.ValidatorCustomizedInitValueSps));

                    _customizedInitValueSps = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.Int);
                }

                return _customizedInitValueSps;
            }
        }

        /// <summary>
        /// 自定义bcr点初始值
        /// </summary>
        public static VerifyRuleInfo CustomizedInitValueBcr
        {
            get
            {
                if (_customizedInitValueBcr == null)
                {
                    Validator validator = new Validator();

                    // Optional minus and up to ten digits, then the full int range: '-2147483648'
                    // passes, while '2147483648' matches the pattern and exceeds the upper bound.
                    validator.Rules.Add(new NotEmptyValidator(Properties.ValidatorCustomizedInitValueBcr));
                    validator.Rules.Add(new RegularExpressionValidator(@"^-?\d{1,10}$", Properties.ValidatorCustomizedInitValueBcr));
                    validator.Rules.Add(new InclusiveBetweenValidator(-2147483648, 2147483647, Properties.ValidatorCustomizedInitValueBcr));

                    _customizedInitValueBcr = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.Int);
                }

                return _customizedInitValueBcr;
            }
        }

        /// <summary>
        /// 自定义点单位
        /// </summary>
        public static VerifyRuleInfo CustomizedUnit
        {
            get
            {
                if (_customizedUnit == null)
                {
                    Validator validator = new Validator();

                    // The unit is optional and at most 15 characters; 'm/s' is refused because '/'
                    // is in the shared list.
                    validator.Rules.Add(new LengthValidator(0, 15, Properties.ValidatorCustomizedUnit));
                    validator.Rules.Add(new NotContainsValidator(InvalidCharacter, Properties.ValidatorCustomizedUnit));

                    _customizedUnit = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _customizedUnit;
            }
        }

        /// <summary>
        /// 拨号号码
        /// </summary>
        public static VerifyRuleInfo DialNum
        {
            get
            {
                if (_dialNum == null)
                {
                    Validator validator = new Validator();

                    // Required, 1 to 19 characters.
                    validator.Rules.Add(new LengthValidator(1, 19, Properties.ValidatorDialPhNum));     //字符长度为 1 ~ 19
                    validator.Rules.Add(new RegularExpressionValidator(@"^[\x00-\x7f]{1,19}$", Properties.ValidatorDialPhNum));      // 填写的字符为ASCII字符

                    _dialNum = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _dialNum;
            }
        }

        /// <summary>
        /// 接入点名称
        /// </summary>
        public static VerifyRuleInfo ApnName
        {
            get
            {
                if (_apmName == null)
                {
                    Validator validator = new Validator();

                    // 1 to 19 characters from letters, digits, underscore and dot, so a dotted
                    // name like 'net.apn' passes; the shared symbols already lie outside that set.
                    validator.Rules.Add(new LengthValidator(1, 19, Properties.ValidatorApnName));       //字符长度为 1 ~ 19
                    validator.Rules.Add(new RegularExpressionValidator(@"^[0-9a-zA-Z_.]{1,19}$", Properties.ValidatorApnName));      // 填写的字符只包含数字和字母
                    validator.Rules.Add(new NotContainsValidator(InvalidCharacter, Properties.ValidatorApnName));


                    _apmName = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _apmName;
            }
        }

        /// <summary>
        /// 用户名
        /// </summary>
        public static VerifyRuleInfo ApnUser
        {
            get
            {
                if (_apnUser == null)
                {
                    Validator validator = new Validator();

                    // Same character set as ApnName but may be empty.
                    validator.Rules.Add(new LengthValidator(0, 19, Properties.ValidatorApnUser));      //字符长度为 最长19，可以为空
                    validator.Rules.Add(new RegularExpressionValidator(@"^[0-9a-zA-Z_.]{0,19}$", Properties.ValidatorApnUser));     // 填写的字符只包含数字和字母
                    validator.Rules.Add(new NotContainsValidator(InvalidCharacter, Properties.ValidatorApnUser));

                    _apnUser = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _apnUser;
            }
        }

        /// <summary>
        /// 接入点号码
        /// </summary>
        public static VerifyRuleInfo ApnNum
        {
            get
            {
                if (_apnNum == null)
                {
                    Validator validator = new Validator();

                    // Same rules as ApnUser, under the APN-code message.
                    validator.Rules.Add(new LengthValidator(0, 19, Properties.ValidatorApnCode));     //字符长度位最长19，可以为空
                    validator.Rules.Add(new RegularExpressionValidator(@"^[0-9a-zA-Z_.]{0,19}$", Properties.ValidatorApnCode));      // 填写的字符为数字与字母
                    validator.Rules.Add(new NotContainsValidator(InvalidCharacter, Properties.ValidatorApnCode));

                    _apnNum = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _apnNum;
            }
        }

        /// <summary>
        /// ICMP探测间隔(ms)
        /// </summary>
        public static VerifyRuleInfo IcmpInterval
        {
            get
            {
                if (_icmpInterval == null)
                {
                    Validator validator = new Validator();

                    // 0 to 60000, so a zero interval passes; '60001' matches the pattern and fails
                    // the range.
                    validator.Rules.Add(new NotEmptyValidator(Properties.ValidatorICMPInterval));
                    //值为整数
                    validator.Rules.Add(new RegularExpressionValidator(@"^\d{1,5}$", Properties.ValidatorICMPInterval));
                    //值的范围
                    validator.Rules.Add(new InclusiveBetweenValidator(0, 60000, Properties.ValidatorICMPInterval));

                    _icmpInterval = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.Int);
                }

                return _icmpInterval;
            }
        }

        /// <summary>
        /// 冻结时标-日 冻结日 1~28
        /// </summary>
        public static VerifyRuleInfo DayNum
        {
            get
            {
                if (_dayNum == null)
                {
                    Validator validator = new Validator();

                    // Same bounds as FrozenDayLimit, 1 to 28, but a separate rule instance with
                    // its own message resource.
                    validator.Rules.Add(new NotEmptyValidator(Properties.ValidatorFrozeDay));
                    //值为整数
                    validator.Rules.Add(new RegularExpressionValidator(@"^\d{1,2}$", Properties.ValidatorFrozeDay));
                    //值的范围
                    validator.Rules.Add(new InclusiveBetweenValidator(1, 28, Properties.ValidatorFrozeDay));

                    _dayNum = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.Int);
                }

                return _dayNum;
            }
        }

        /// <summary>
        /// 冻结时标-小时 冻结日 0~23
        /// </summary>
        public static VerifyRuleInfo HourNum
        {
            get
            {
                if (_hourNum == null)
                {
                    Validator validator = new Validator();

                    // Same bounds as FrozenHourLimit, 0 to 23, under its own message resource.
                    validator.Rules.Add(new NotEmptyValidator(Properties.ValidatorFrozeHour));
                    //值为整数
                    validator.Rules.Add(new RegularExpressionValidator(@"^\d{1,2}$", Properties.ValidatorFrozeHour));
                    //值的范围
                    validator.Rules.Add(new InclusiveBetweenValidator(0, 23, Properties.ValidatorFrozeHour));

                    _hourNum = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.Int);
                }

                return _hourNum;
            }
        }

        /// <summary>
        ///取值为浮点数 -2147483648.0~2147483647.0
        /// </summary>
        public static VerifyRuleInfo LimitFloatValue
        {
            get
            {
                if (_limitFloatValue == null)
                {
                    Validator validator = new Validator();

                    // The message is a literal rather than a resource string, and all three rules
                    // below share it.
                    const string tip = "取值范围：-2147483648.0~2147483647.0";

                    validator.Rules.Add(new NotEmptyValidator(tip));
                    validator.Rules.Add(new RegularExpressionValidator(@"^(-?\d+)(\.\d+)?$|^(-?\d+)(\.\d+)?[eE]([-+]?\d+)?$", tip));
                    // The float upper bound rounds to 2147483648, as in CustomizedInitValue.
                    validator.Rules.Add(new InclusiveBetweenValidator(-2147483648.0F, 2147483647.0F, tip));

                    _limitFloatValue = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.Float);
                }

                return _limitFloatValue;
            }
        }

        /// <summary>
        ///取值为整数 0~9999
        /// </summary>
        public static VerifyRuleInfo LimitIntValue
        {
            get
            {
                if (_limitIntValue == null)
                {
                    Validator validator = new Validator();

                    const string tip = "取值范围：0 ~ 9999";

                    validator.Rules.Add(new NotEmptyValidator(tip));
                    // Up to four digits with range 0 to 9999, so for ASCII digit strings the
                    // pattern alone already keeps the value inside the range.
                    validator.Rules.Add(new RegularExpressionValidator(@"^\d{1,4}$", tip));
                    validator.Rules.Add(new InclusiveBetweenValidator(0, 9999, tip));

                    _limitIntValue = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.Int);
                }

                return _limitIntValue;
            }
        }

        /// <summary>
        /// 取值为整数 1~9999
        /// </summary>
        public static VerifyRuleInfo DelayTmValue
        {
            get
            {
                if (_delayTmValue == null)
                {
                    Validator validator = new Validator();

                    const string tip = "取值范围：1 ~ 9999";

                    validator.Rules.Add(new NotEmptyValidator(tip));
                    validator.Rules.Add(new RegularExpressionValidator(@"^\d{1,4}$", tip));
                    // Lower bound 1: '0' matches the four-digit pattern but falls below the range.
                    validator.Rules.Add(new InclusiveBetweenValidator(1, 9999, tip));

                    _delayTmValue = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.Int);
                }

                return _delayTmValue;
            }
        }

        /// <summary>
        /// 取值为浮点数 0~600.0 ， 精确到0.1
        /// </summary>
        public static VerifyRuleInfo DoTmValue
        {
            get
            {
                if (_doTmValue == null)
                {
                    Validator validator = new Validator();

                    const string tip = "取值范围：0 ~ 600.0，精确到0.1";

                    validator.Rules.Add(new NotEmptyValidator(tip));
                    // The integer part has no leading zeros and at most one decimal digit follows
                    // the point: '600.0' and '0.5' match, '05' and '0.25' do not, and '5.' also
                    // matches because the fraction digit is optional.
                    validator.Rules.Add(new RegularExpressionValidator(@"^(([1-9]{1}\d*)|([0]{1}))(\.(\d){0,1})?$", tip));
                    // The range caps the value at 600, so '600.5' matches the pattern but fails
                    // here.
                    validator.Rules.Add(new InclusiveBetweenValidator(0F, 600.0F, tip));

                    _doTmValue = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.Float);
                }

                return _doTmValue;
            }
        }

        /// <summary>
        ///  字符串类型，31字节长度，不能包含特殊字符
        /// </summary>
        public static VerifyRuleInfo AIUnitValue
        {
            get
            {
                if (_aiUnitValue == null)
                {
                    // The literal message mentions a 31 limit and the cost of CJK characters; the
                    // rules themselves are the symbol list, a 0 to 31 length limit and the
                    // no-backspace rule also used by DeviceType.
                    const string tip = "0~31个字符，不可包含特殊字符，一个汉字占3个字符";
                    Validator validator = new Validator();

                    validator.Rules.Add(new NotContainsValidator(InvalidCharacter, tip));
                    validator.Rules.Add(new LengthValidator(0, 31, tip));
                    validator.Rules.Add(new DontHaveBackspaceValidator(tip));

                    _aiUnitValue = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _aiUnitValue;
            }
        }

        /// <summary>
        /// 问询报文 取值范围：-999999 ~ 999999 的整数
        /// </summary>
        public static VerifyRuleInfo AiValue
        {
            get
            {
                if (_aiValue == null)
                {
                    const string tip = "取值范围：-999999 ~ 999999 的整数";
                    Validator validator = new Validator();

                    validator.Rules.Add(new NotEmptyValidator(tip));
                    // Up to six digits after the leading minus, with range -999999 to 999999:
                    // '-999999' passes and '1000000' fails the pattern.
                    validator.Rules.Add(new RegularExpressionValidator(@"^[-]*\d{1,6}$", tip));
                    validator.Rules.Add(new InclusiveBetweenValidator(-999999, 999999, tip));

                    _aiValue = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.Int);
                }

                return _aiValue;
            }
        }

        /// <summary>
        /// 报文内容 不超过20个字节的16进制值，以空格作为字节的分隔符，可以为空
        /// </summary>
        public static VerifyRuleInfo PacketContentValue
        {
            get
            {
                if (_packetContentValue == null)
                {
                    const string tip = "不超过20个字节的16进制值，以空格作为字节的分隔符，可以为空";
                    Validator validator = new Validator();

                    // Bytes are two hex digits separated by single spaces, from 0 to 20 bytes. "01
                    // A2 FF" passes, and a trailing or doubled space fails.
                    validator.Rules.Add(new RegularExpressionValidator(@"^((([0-9a-fA-F]{2}\x20){0,19}[0-9a-fA-F]{2})?)$", tip));
                    // 59 is the length of the longest string the pattern accepts: 20 bytes of 2
                    // digits each plus 19 separators, 40 + 19.
                    validator.Rules.Add(new LengthValidator(0, 59, tip));

                    _packetContentValue = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _packetContentValue;
            }
        }

        /// <summary>
        /// 本端身份识别 1~63个，用数字和字母表示
        /// </summary>
        public static VerifyRuleInfo IkeIdentifyValue
        {
            get
            {
                if (_ikeIdentifyValue == null)
                {
                    const string tip = "1~63个字符，只包含数字和字母";
                    Validator validator = new Validator();

                    // Required, 1 to 63 letters or digits; unlike RegCode, underscore is not
                    // allowed.
                    validator.Rules.Add(new LengthValidator(1, 63, tip));
                    validator.Rules.Add(new RegularExpressionValidator(@"^[0-9a-zA-Z]{1,63}$", tip));

                    _ikeIdentifyValue = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _ikeIdentifyValue;
            }
        }

        /// <summary>
        /// ### IKE共享密钥配置 0~63个，用数字和字母表示
        /// </summary>
        public static VerifyRuleInfo IkeKeyValue
        {
            get
            {
                if (_ikeKeyValue == null)
                {
                    const string tip = "0~63个字符，只包含数字和字母";
                    Validator validator = new Validator();

                    // Same character set as IkeIdentifyValue but may be empty.
                    validator.Rules.Add(new LengthValidator(0, 63, tip));
                    validator.Rules.Add(new RegularExpressionValidator(@"^[0-9a-zA-Z]{0,63}$", tip));

                    _ikeKeyValue = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _ikeKeyValue;
            }
        }

        /// <summary>
        /// IKE Phase1生命周期  取值范围：60 ~ 86400 的整数
        /// </summary>
        public static VerifyRuleInfo IkeParamValue
        {
            get
            {
                if (_ikeParamValue == null)
                {
                    const string tip = "取值范围：60 ~ 86400 的整数";
                    Validator validator = new Validator();

                    validator.Rules.Add(new NotEmptyValidator(tip));
                    // A five-digit pattern with range 60 to 86400: '59' fails the range, '86400'
                    // passes, and '99999' matches the pattern but fails the range.
                    validator.Rules.Add(new RegularExpressionValidator(@"^[0-9]{1,5}$", tip));
                    validator.Rules.Add(new InclusiveBetweenValidator(60, 86400, tip));

                    _ikeParamValue = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.Int);
                }

                return _ikeParamValue;
            }
        }

        /// <summary>
        /// IKE对端IP地址和掩码 取值范围：1.x.x.x~223.x.x.x, 带有/N掩码信息
        /// </summary>
        public static VerifyRuleInfo IpMask
        {
            get
            {
                if (_ipMask == null)
                {
                    const string tip = "输入不符合IPV4地址规范，IP地址取值：1.x.x.x~223.x.x.x，需要带掩码信息";
                    Validator validator = new Validator();

                    // The mode is chosen by the IpWithMask enum value rather than the integer
                    // modes used elsewhere, with the first flag true and the second false.
                    validator.Rules.Add(new IpAddressValidator(IpMaskValidatorMode.IpWithMask, true, false, tip));
                    
                    _ipMask = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _ipMask;
            }
        }

        /// <summary>
        /// IedName 1~25个数字或字母
        /// </summary>
        public static VerifyRuleInfo IedName
        {
            get
            {
                if (_iedName == null)
                {
                    Validator validator = new Validator();

                    // 1 to 25 letters, digits or underscores; the single pattern also rejects
                    // empty input.
                    validator.Rules.Add(new RegularExpressionValidator(@"^[0-9a-zA-Z_]{1,25}$", Properties.ValidatorIedName));

                    _iedName = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _iedName;
            }
        }

        /// <summary>
        /// 交互地址
        /// </summary>
        public static VerifyRuleInfo PlatformUrl
        {
            get
            {
                if (_platformUrl == null)
                {
                    Validator validator = new Validator();

                    // Only a URL check is applied, with a literal message instead of a resource.
                    validator.Rules.Add(new UrlNameValidator(@"必须符合URL地址规范"));

                    _platformUrl = new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.String);
                }

                return _platformUrl;
            }
        }

        /// <summary>
        /// 得到定制通讯站和线路设备搜索器 所配单通讯地址规则
        /// 其中包括左边界判断与该地址通讯站相应的线路设备搜索器数量
        /// </summary>
        /// <param name="lowerAddress">下限</param>
        /// <param name="upperAddress">上限</param>
        /// <returns>返回匹配信息</returns>
        public static VerifyRuleInfo GetForwardChannelComAddressRule(UInt32 lowerAddress, UInt32 upperAddress)
        {
            // string.Format fills the resource text's placeholders with the two bounds, so the
            // message reflects the range passed in.
            string tip = string.Format(Properties.ValidatorForwardChannelComAddress, lowerAddress, upperAddress);

            // Nothing is cached: each call builds a new validator and draws a new identity, so
            // rules with different bounds never share an instance.
            Validator validator = new Validator();

            // Ten digits covers every UInt32, whose maximum 4294967295 has ten digits; with bounds
            // 1 and 16, '17' matches the pattern and fails the range.
            validator.Rules.Add(new NotEmptyValidator(tip));
            //值为整数
            validator.Rules.Add(new RegularExpressionValidator(@"^\d{1,10}$", tip));
            //值的范围
            validator.Rules.Add(new InclusiveBetweenValidator(lowerAddress, upperAddress, tip));

            // ClassType.UInt is used only here, matching the UInt32 bounds.
            return new VerifyRuleInfo(_getNextIdentity(), validator, ClassType.UInt);
        }

        #endregion


    }
}
