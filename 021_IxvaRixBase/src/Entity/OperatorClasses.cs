/*
 * Formula element types. FormulaElement carries a shown symbol or value, a format template, a
 * priority level, help text and a kind. UnitaryFunction adds one operand expression and
 * DualisticFunction adds a second. Validity chains upward: each subclass requires the base check
 * plus a non-null, valid operand.
 */
using System;

namespace IxvaRix.Base.Entity
{
    /// <summary>
    /// 双元运算符
    /// </summary>
    [Serializable]
    public class DualisticFunction : UnitaryFunction
    {
        public DualisticFunction()
        {
            // A default instance has no symbol and neither operand, so IsValid stays false until
            // all three are set.
            SecondVariable = null;
        }

        public DualisticFunction(
            String name,
            String symbolOrValue,
            String innerSymbol,
            Int32 level,
            String help,
            Expression firstVariable,
            Expression secondVariable)
            : base(name, symbolOrValue, innerSymbol, level, help, firstVariable)
        {
            SecondVariable = secondVariable;
        }

        /// <summary>
        /// 变量
        /// </summary>
        public Expression SecondVariable { get; set; }

        /// <summary>
        /// 公式是否有效
        /// </summary>
        /// <returns>有效性检验结果</returns>
        public override Boolean IsValid()
        {
            return base.IsValid()
                    && SecondVariable != null
                    && SecondVariable.IsValid();
        }
    }

    /// <summary>
    /// FormulaElement
    /// 公式元素实体
    /// </summary>
    [Serializable]
    public class FormulaElement : EntityBaseInfo
    {
        /// <summary>
        /// Default element: empty strings, level 0, kind ConstantVariable.
        /// </summary>
        public FormulaElement()
            : this(String.Empty, String.Empty, String.Empty, 0, String.Empty, FormulaEnum.ConstantVariable)
        {
        }

        /// <summary>
        /// Id, ParentId, InnerIdentity and Index all start at 0, so only Name comes from the
        /// caller; an ID must be assigned afterwards if needed, as CustomizedVariable does.
        /// </summary>
        public FormulaElement(
            String name,
            String symbolOrValue,
            String innerSymbol,
            Int32 level,
            String help,
            FormulaEnum type)
            : base(0, 0, name, 0, 0)
        {
            SymbolOrValue = symbolOrValue;
            InnerSymbol = innerSymbol;
            PriorityLevel = level;
            Help = help;
            Type = type;
        }

        /// <summary>
        /// 符号值
        /// </summary>
        public String SymbolOrValue { get; set; }

        /// <summary>
        /// 内置符号
        /// </summary>
        public String InnerSymbol { get; set; }

        /// <summary>
        /// 优先等级
        /// </summary>
        public Int32 PriorityLevel { get; set; }

        /// <summary>
        /// 辅助信息
        /// </summary>
        public String Help { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        public FormulaEnum Type { get; set; }

        /// <summary>
        /// 公式是否有效
        /// </summary>
        /// <returns>有效性检验结果</returns>
        public virtual Boolean IsValid()
        {
            // Only the symbol-or-value text decides validity here: null or empty fails.
            return !String.IsNullOrEmpty(SymbolOrValue);
        }
    }

    /// <summary>
    /// 一元运算符
    /// </summary>
    [Serializable]
    public class UnitaryFunction : FormulaElement
    {
        public UnitaryFunction()
        {
            // Without FirstVariable, IsValid returns false whatever the symbol.
            FirstVariable = null;
        }

        public UnitaryFunction(String name, String symbolOrValue, String innerSymbol, Int32 level, String help, Expression variable)
            : base(name, symbolOrValue, innerSymbol, level, help, FormulaEnum.UnitaryFunction)
        {
            FirstVariable = variable;
        }

        /// <summary>
        /// 变量
        /// </summary>
        public Expression FirstVariable { get; set; }

        /// <summary>
        /// 公式是否有效
        /// </summary>
        /// <returns>有效性检验结果</returns>
        public override Boolean IsValid()
        {
            // Expression.IsValid itself returns true, so for a plain Expression operand only the
            // null check can fail.
            return base.IsValid()
                    && FirstVariable != null
                    && FirstVariable.IsValid();
        }
    }
}
