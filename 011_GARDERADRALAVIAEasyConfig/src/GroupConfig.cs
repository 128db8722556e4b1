/*
 * Holds an ordered list of child parameters that may be of any ParameterConfig type. Clone copies
 * the tree deeply, and CloneConfigFrom copies settings into the existing children pairwise by
 * index. EqualsTo compares the children's values, and Relocate moves the group and each child to a
 * new host.
 */
using System;
using System.Collections.Generic;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 组合参数
    /// </summary>
    public class GroupConfig : ParameterConfig
    {
        /// <summary>
        /// 子项（组合参数的子项，可以具有不同的类型，让应用层自己去转换）
        /// </summary>
        public List<ParameterConfig> SubConfigs { get; private set; }

        /// <summary>
        /// 组合参数的子项是否都是值类型，比如都是字节，位型或者枚举
        /// </summary>
        public bool IsValueCombination
        {
            get 
            {
                // An empty group yields true. The is-checks also accept subclasses of the four
                // listed types.
                foreach(var subConfig in SubConfigs)
                {
                    if(!(subConfig is BitsConfig || subConfig is BitsEnumerableConfig || subConfig is ByteConfig
                        || subConfig is ByteEnumerableConfig))
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public GroupConfig(Uri uri)
            : base(uri)
        {
            // The list is created once and its setter is private, so callers add or remove
            // children on this same instance.
            SubConfigs = new List<ParameterConfig>();
        }

        public override ParameterConfig Clone()
        {
            GroupConfig config = new GroupConfig(this.Uri);
            for (int i = 0; i < SubConfigs.Count; i++)
            {
                config.SubConfigs.Add(SubConfigs[i].Clone());
            }
            CopyConfigTo(config);
            return config;
        }

        public override void CloneConfigFrom(ParameterConfig sourceConfig)
        {
            base.CloneConfigFrom(sourceConfig);
            var groupConfig = sourceConfig as GroupConfig;
            if (groupConfig != null)
            {
                // Children are matched by position over this group's count. Extra source children
                // are ignored, and a source with fewer children throws
                // ArgumentOutOfRangeException.
                for (int i = 0; i < SubConfigs.Count; i++)
                {
                    SubConfigs[i].CloneConfigFrom(groupConfig.SubConfigs[i]);
                }
            }
        }

        /// <summary>
        /// Only the children's Values are compared, in order, and the group's own Value is ignored.
        /// Groups with different numbers of children are not equal.
        /// </summary>
        public override bool EqualsTo(object obj)
        {
            GroupConfig target = obj as GroupConfig;
            if (target == null)
                return false;
            else
            {
                if (target.SubConfigs.Count != this.SubConfigs.Count)
                    return false;
                for (int i = 0; i < target.SubConfigs.Count; i++)
                {
                    // Plain string comparison, so two null values count as equal.
                    if (target.SubConfigs[i].Value != this.SubConfigs[i].Value)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public override void Relocate(UriHost newHost)
        {
            // The group's own Uri moves first, then each child's, so a nested group repeats the
            // walk over its own children.
            base.Relocate(newHost);

            for (int i = 0; i < SubConfigs.Count; i++)
            {
                SubConfigs[i].Relocate(newHost);
            }
        }

    }
}
