/*
 * A group of parameters filtered together in the UI, with a check for whether any of them is still
 * open for input.
 */
using System;
using System.Collections.Generic;

namespace IxvaRix.Base.Entity
{
    /// <summary>
    /// 过滤组
    /// 常用于对界面中的参数进行组合过滤以获取相应的值
    /// </summary>
    [Serializable]
    public class ParameterElementGroup : EntityBaseInfo
    {
        public ParameterElementGroup()
        {
            Id = 0;
            ParameterElements = new List<ParameterElement>();
        }

        /// <summary>
        /// 所有参数的列表
        /// </summary>
        public List<ParameterElement> ParameterElements { get; set; }

        /// <summary>
        /// 判断是否是空组
        /// 所有参数都是EditStatusType.Hide/EditStatusType.Show/EditStatusType.Disabled即为空列表
        /// </summary>
        public Boolean IsEmpty
        {
            get
            {
                // True when no element has an EditStatus below Hide in the enum's order, which
                // also holds for an empty list.
                return !ParameterElements.Exists(r => r.EditStatus < EditStatusType.Hide);
            }
        }
    }
}
