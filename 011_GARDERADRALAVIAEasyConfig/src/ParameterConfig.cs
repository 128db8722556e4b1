/*
 * Base for all parameter kinds. It holds the fields common to every parameter, a Value string that
 * notifies on change, and static helpers that walk a list of parameters and their group children.
 * Subclasses build copies with Clone, calling CopyConfigTo for the shared fields, and update an
 * existing instance with CloneConfigFrom, calling the base first or last. The walkers descend into
 * every GroupConfig, so a VectorConfig or ExtendEnumerableConfig is searched too.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 抽象类——参数配置，所有不同具体类型的参数对应一个不同的具体派生类。
    /// </summary>
    public abstract class ParameterConfig : DeviceFunction
    {
        /// <summary>
        /// 克隆出一个副本
        /// </summary>
        /// <returns></returns>
        public abstract ParameterConfig Clone();

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        private string _value;
        /// <summary>
        /// 参数当前值（以字符串形式表达）
        /// </summary>
        public string Value
        {
            get
            {
                return _value;
            }
            set
            {
                // Ordinal string comparison; assigning the same text, or null over null, raises
                // nothing.
                if (_value != value)
                {
                    _value = value;
                    // Called only after _value already holds the new text.
                    OnValueChanged();
                }
            }
        }

        /// <summary>
        /// 默认值（用来和当前值进行比）
        /// </summary>
        public string DefaultValue { get; set; }
        /// <summary>
        /// 备注信息
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 当前参数配置项的可访问类型，只读、只写抑或可读可写
        /// </summary>
        public AccessAuthority Authority { get; set; }

        /// <summary>
        /// 优先权，数字越小权值越高
        /// </summary>
        public int Priority { get; set; }

        /// <summary>
        /// 是否略过写命令。个别参数需要带值访问且值不可被改变，例如：设备地址（但是又需要保存在文件中）
        /// </summary>
        public bool SkipToWrite { get; set; }

        /// <summary>
        /// 带路径的参数名，便于在多级树状图中定位
        /// </summary>
        public string DisplayPath { get; set; }


        /// <summary>
        /// The uris list is appended to and never cleared, so repeated calls accumulate results,
        /// duplicates included.
        /// </summary>
        public static void FindAllConfigUri(IList<ParameterConfig> configData, IList<AccessAuthority> authorities,
            IList<Uri> uris, bool filterOutDisabledConfig = true)
        {
            foreach (ParameterConfig config in configData)
            {
                // A config is added when its Authority is in the list and, with filtering on, its
                // state is not Disable. Its children are visited whatever the parent's own
                // authority or state.
                if (authorities.Contains(config.Authority))
                {
                    if (!filterOutDisabledConfig || config.State != ConfigableState.Disable)
                    {
                        uris.Add(config.Uri);
                    }
                }
                if (config is GroupConfig)
                {
                    FindAllConfigUri(((GroupConfig)config).SubConfigs, authorities, uris, filterOutDisabledConfig);
                }
            }
        }

        public static void FindAllWritingConfigs(IList<ParameterConfig> writingConfigs, IList<ParameterConfig> configData, bool filterOutDisabledConfig = true)
        {
            // Only ReadWrite and WriteOnly qualify, and SkipToWrite also excludes a config, though
            // its children are still searched. The writingConfigs list is appended to and never
            // cleared.
            IList<AccessAuthority> writingAuthorities = new List<AccessAuthority>()
            {
                AccessAuthority.ReadWrite,
                AccessAuthority.WriteOnly,
            };
            foreach (ParameterConfig config in configData)
            {
                if (writingAuthorities.Contains(config.Authority))
                {
                    if (!filterOutDisabledConfig || config.State != ConfigableState.Disable)
                    {
                        if (!config.SkipToWrite)
                        {
                            writingConfigs.Add(config);
                        }
                    }
                }
                if (config is GroupConfig)
                {
                    FindAllWritingConfigs(writingConfigs, ((GroupConfig)config).SubConfigs, filterOutDisabledConfig);
                }
            }
        }

        /// <summary>
        /// Depth-first in list order: returns the first config whose Uri == configUri, checking a
        /// group before its children, and returns null when none matches.
        /// </summary>
        public static ParameterConfig FindConfig(IList<ParameterConfig> configData, Uri configUri)
        {
            foreach (var config in configData)
            {
                var r = FindConfig(config, configUri);
                if (r != null)
                    return r;
            }
            return null;
        }

        private static ParameterConfig FindConfig(ParameterConfig config, Uri configUri)
        {
            if (config.Uri == configUri)
            {
                return config;
            }

            var grp = config as GroupConfig;
            if (grp != null)
            {
                foreach (var c in grp.SubConfigs)
                {
                    var r = FindConfig(c, configUri);
                    if (r != null)
                        return r;
                }
            }
            return null;
        }

        protected ParameterConfig(Uri uri)
            : base(uri)
        {
        }

        /// <summary>
        /// Copies the shared fields into a new clone. Value goes straight to _value, so cloning
        /// raises no Value notification.
        /// </summary>
        protected void CopyConfigTo(ParameterConfig cloneConfig)
        {
            cloneConfig.Name = Name;
            cloneConfig.DefaultValue = DefaultValue;
            cloneConfig.Remark = Remark;
            cloneConfig.State = State;
            cloneConfig.Authority = Authority;
            cloneConfig.Priority = Priority;
            cloneConfig.SkipToWrite = SkipToWrite;
            cloneConfig.DisplayPath = DisplayPath;
            cloneConfig._value = Value;
        }

        public virtual void CloneConfigFrom(ParameterConfig sourceConfig)
        {
            // Each field is assigned and then announced by name, even when the value did not
            // change.
            this.Name = sourceConfig.Name;
            NotifyPropertyChanged("Name");
            this.DefaultValue = sourceConfig.DefaultValue;
            NotifyPropertyChanged("DefaultValue");
            this.Remark = sourceConfig.Remark;
            NotifyPropertyChanged("Remark");
            this.State = sourceConfig.State;
            NotifyPropertyChanged("State");
            this.Authority = sourceConfig.Authority;
            NotifyPropertyChanged("Authority");
            this.Priority = sourceConfig.Priority;
            NotifyPropertyChanged("Priority");
            this.SkipToWrite = sourceConfig.SkipToWrite;
            NotifyPropertyChanged("SkipToWrite");
            this.DisplayPath = sourceConfig.DisplayPath;
            NotifyPropertyChanged("DisplayPath");
            // Set through the property last, so a Value notification comes only if the text
            // changed and, with the base OnValueChanged, the host is not a support package.
            this.Value = sourceConfig.Value;
        }

        /// <summary>
        /// Parameters of a support package change silently; those of files and devices broadcast Value changes.
        /// </summary>
        protected virtual void OnValueChanged()
        {
            if(Uri.HostKind == Uri.UriHostKind.SupportPackage)
            {
                return;
            }
            NotifyPropertyChanged("Value");
        }

        public virtual bool EqualsTo(object obj)
        {
            var config = obj as ParameterConfig;
            // Compares only Value as strings. Name, Uri and other settings are ignored, and an
            // object that is not a ParameterConfig gives false.
            return config != null && config.Value == this.Value;
        }
    }
}
