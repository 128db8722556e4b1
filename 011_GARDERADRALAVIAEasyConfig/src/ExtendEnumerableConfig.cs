/*
 * Combines an enumerated choice with a group of sub-parameters whose availability depends on the
 * current choice. Candidates maps keys to display texts, and EnableSubConfigKey names the entry
 * that must be selected for the sub-parameters to be enabled. Clone copies the settings, shares
 * Candidates and clones each sub-config. CloneConfigFrom copies its own settings before delegating
 * to GroupConfig, which copies the common fields, Value and the children by index.
 */
using System.Collections.Generic;
using System;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 扩展的枚举值配置
    /// </summary>
    public class ExtendEnumerableConfig : GroupConfig
    {      
        /// <summary>
        /// 参数的有效选择枚举值集合
        /// </summary>
        public Dictionary<Int64, string> Candidates { get; set; }

        /// <summary>
        /// 子参数是否可以输入
        /// </summary>
        public Int64 EnableSubConfigKey { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        /// 判断子参数是否应使能的bool值
        /// </summary>
        public bool IsSubConfigEnabled
        {
            get
            {
            // Value holds the candidate's text, not its key. For example, with Candidates
            // {0:"Off", 1:"On"} and EnableSubConfigKey 1, the result is true only while Value is
            // "On". If the key is absent, the result is always true. A null Candidates throws
            // here.
            return !Candidates.ContainsKey(EnableSubConfigKey) || Candidates[EnableSubConfigKey] == Value;
            }
        }

        /// <summary>
        /// 是否需要分组（频繁切换页面的别名，框架会在识别不同枚举值对应的含义后，自动分组。如果GUI显示器支持这样功能才设置该属性为true）
        /// </summary>
        public bool NeedGrouping { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="uri">参数标识</param>
        public ExtendEnumerableConfig(Uri uri)
            : base(uri)
        {
            // An empty dictionary keeps IsSubConfigEnabled from throwing on a new instance; with
            // no entries it returns true.
            Candidates = new Dictionary<long, string>();
        }

        /// <summary>
        /// 克隆方法
        /// </summary>
        /// <returns>克隆出来的新的ExtendEnumerableConfig</returns>
        public override ParameterConfig Clone()
        {
            ExtendEnumerableConfig config = new ExtendEnumerableConfig(this.Uri);
            config.Unit = this.Unit;
            config.NeedGrouping = this.NeedGrouping;
            config.EnableSubConfigKey = this.EnableSubConfigKey;
            config.Candidates = this.Candidates;
            for (int i = 0; i < SubConfigs.Count; i++)
            {
                // Each child is cloned, so the copy gets its own sub-configs.
                config.SubConfigs.Add(SubConfigs[i].Clone());
            }
            CopyConfigTo(config);
            return config;
        }

        /// <summary>
        /// 对ExtendEnumerableConfig中Unit、NeedGrouping、EnableSubConfigKey、Candidates这4个属性进行设置，如果存在ExtendEnumerableConfig的父类的属性，会复制父类参数的设置
        /// </summary>
        /// <param name="sourceConfig">源参数</param>
        public override void CloneConfigFrom(ParameterConfig sourceConfig)
        {
            ExtendEnumerableConfig config = sourceConfig as ExtendEnumerableConfig;
            if (config != null)
            {
                this.Unit = config.Unit;
                NotifyPropertyChanged("Unit");
                this.NeedGrouping = config.NeedGrouping;
                NotifyPropertyChanged("NeedGrouping");
                this.EnableSubConfigKey = config.EnableSubConfigKey;
                NotifyPropertyChanged("EnableSubConfigKey");
                this.Candidates = config.Candidates;
                NotifyPropertyChanged("Candidates");
            }
            // Runs last, so notifications for these four fields come before those for Name, Value
            // and the children.
            base.CloneConfigFrom(sourceConfig);
        }

        /// <summary>
        /// 在GroupConfig判断等价的规则上，还比较Value值
        /// </summary>
        /// <param name="obj">比较的对象</param>
        /// <returns>两对象相等返回true</returns>
        public override bool EqualsTo(object obj)
        {
            ExtendEnumerableConfig target = obj as ExtendEnumerableConfig;
            if (target == null)
                return false;
            else if (target.Value != this.Value)
            {
                return false;
            }
            return base.EqualsTo(obj);
        }
    }

}
