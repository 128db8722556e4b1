using System;
using System.Collections.Generic;

namespace IxvaRix.Base.Entity
{
    /// <summary>
    /// 表达式
    /// </summary>
    [Serializable]
    public class Expression
    {
        /// <summary>
        /// FormulaElements is never null after construction, so Add and Remove need no null check.
        /// </summary>
        public Expression()
        {
            FormulaElements = new List<FormulaElement>();
        }

        /// <summary>
        /// 组成表达式的列表
        /// </summary>
        public List<FormulaElement> FormulaElements { get; set; }

        /// <summary>
        /// 把一个公式元素加到列表最后
        /// </summary>
        /// <param name="formulaElement">公式元素</param>
        public void Add(FormulaElement formulaElement)
        {
            FormulaElements.Add(formulaElement);
        }

        /// <summary>
        /// 把一个公式元素加到列表最后
        /// </summary>
        /// <param name="expression">公式元素</param>
        public void Add(Expression expression)
        {
            // Adds the same element instances, not copies, so both expressions share them.
            FormulaElements.AddRange(expression.FormulaElements);
        }

        /// <summary>
        /// 将一个公式元素从列表最后移除
        /// </summary>
        /// <param name="formulaElement">公式元素</param>
        public void Remove(FormulaElement formulaElement)
        {
            // Removes the first matching element wherever it is in the list, not only the last
            // one.
            FormulaElements.Remove(formulaElement);
        }

        /// <summary>
        /// 公式是否有效
        /// </summary>
        /// <returns>有效性检验结果</returns>
        public virtual Boolean IsValid()
        {
            // The base expression accepts any content, including an empty list.
            return true;
        }
    }
}
