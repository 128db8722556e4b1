/*
 * Factory methods, each of which builds a new formula element for one operator, function,
 * parenthesis, constant or variable. Every element gets a localized name and help text from the
 * project resources, the symbol shown to the user, a format template with {0} and {1} operand
 * placeholders, a priority level and a FormulaEnum kind. Binary operators are plain FormulaElement
 * objects of kind DualisticOperator that carry no operands, while Sqrt, Sqr and Abs return
 * UnitaryFunction objects holding their operand. Levels are 1 for logical and bitwise operators
 * and parentheses, 2 for comparisons, 3 for addition and subtraction, 4 for multiplication,
 * division and remainder, 5 for power and two functions, 6 for Abs, 7 for not and 9 for constants
 * and variables.
 */
using System;
using System.Globalization;

namespace IxvaRix.Base.Entity
{
    /// <summary>
    /// 运算符
    /// </summary>
    [Serializable]
    public static class Operators
    {
        /// <summary>
        /// 加法
        /// </summary>
        /// <returns>一个加法</returns>
        public static FormulaElement AdditionOperator()
        {
            // A new element is created on every call, so one use can be changed without affecting
            // another. This template has no spaces around the plus sign, unlike the other
            // arithmetic templates.
            return new FormulaElement(
                Properties.Resources.FormulaAdditionOperatorName,
                "+",
                "{0}+{1}",
                3,
                Properties.Resources.FormulaAdditionOperator,
                FormulaEnum.DualisticOperator);
        }

        /// <summary>
        /// 减法
        /// </summary>
        /// <returns>一个减法</returns>
        public static FormulaElement SubtractionOperator()
        {
            // Level 3, the same as addition, so the two share a priority.
            return new FormulaElement(
                Properties.Resources.FormulaSubtractionOperatorName,
                "-",
                "{0} - {1}",
                3,
                Properties.Resources.FormulaSubtractionOperator,
                FormulaEnum.DualisticOperator);
        }

        /// <summary>
        /// 乘法
        /// </summary>
        /// <returns>一个乘法</returns>
        public static FormulaElement MultiplicationOperator()
        {
            // Level 4 puts multiplication one step above addition and subtraction.
            return new FormulaElement(
                Properties.Resources.FormulaMultiplicationOperatorName,
                "*",
                "{0} * {1}",
                4,
                Properties.Resources.FormulaMultiplicationOperator,
                FormulaEnum.DualisticOperator);
        }

        /// <summary>
        /// 除法
        /// </summary>
        /// <returns>一个除法</returns>
        public static FormulaElement DivisionOperator()
        {
            return new FormulaElement(
                Properties.Resources.FormulaDivisionOperatorName,
                "/",
                "{0} / {1}",
                4,
                Properties.Resources.FormulaDivisionOperator,
                FormulaEnum.DualisticOperator);
        }

        /// <summary>
        /// 求余
        /// </summary>
        /// <returns>一个求余</returns>
        public static FormulaElement ModuleOperator()
        {
            // The user sees % but the template writes the word rem, so operands a and b give "a
            // rem b".
            return new FormulaElement(
                Properties.Resources.FormulaModuleOperatorName,
                "%",
                "{0} rem {1}",
                4,
                Properties.Resources.FormulaModuleOperator,
                FormulaEnum.DualisticOperator);
        }

        /// <summary>
        /// 次幂
        /// </summary>
        /// <returns>一个次幂</returns>
        public static FormulaElement PowerOperator()
        {
            // Both the symbol and the template use the word Power; level 5 is one above
            // multiplication.
            return new FormulaElement(
                Properties.Resources.FormulaPowerOperatorName,
                "Power",
                "{0} Power {1}",
                5,
                Properties.Resources.FormulaPowerOperator,
                FormulaEnum.DualisticOperator);
        }

        /// <summary>
        /// 大于
        /// </summary>
        /// <returns>一个大于</returns>
        public static FormulaElement GreaterOperator()
        {
            // The template stores > as the XML entity &gt;, so operands a and b give "a &gt; b",
            // while the shown symbol stays >.
            return new FormulaElement(
                Properties.Resources.FormulaGreaterOperatorName,
                ">",
                "{0} &gt; {1}",
                2,
                Properties.Resources.FormulaGreaterOperator,
                FormulaEnum.DualisticOperator);
        }

        /// <summary>
        /// 小于
        /// </summary>
        /// <returns>一个小于</returns>
        public static FormulaElement LessOperator()
        {
            // Escaped in the same way, using &lt; for <.
            return new FormulaElement(
                Properties.Resources.FormulaLessOperatorName,
                "<",
                "{0} &lt; {1}",
                2,
                Properties.Resources.FormulaLessOperator,
                FormulaEnum.DualisticOperator);
        }

        /// <summary>
        /// 大于等于
        /// </summary>
        /// <returns>一个大于等于</returns>
        public static FormulaElement GreaterOrEqualOperator()
        {
            // Only the > is escaped; the = that follows stays plain text. All comparisons share
            // level 2, below addition.
            return new FormulaElement(
                Properties.Resources.FormulaGreaterOrEqualOperatorName,
                ">=",
                "{0} &gt;= {1}",
                2,
                Properties.Resources.FormulaGreaterOrEqualOperator,
                FormulaEnum.DualisticOperator);
        }

        /// <summary>
        /// 小于等于
        /// </summary>
        /// <returns>一个小于等于</returns>
        public static FormulaElement LessOrEqualOperator()
        {
            return new FormulaElement(
                Properties.Resources.FormulaLessOrEqualOperatorName,
                "<=",
                "{0} &lt;= {1}",
                2,
                Properties.Resources.FormulaLessOrEqualOperator,
                FormulaEnum.DualisticOperator);
        }

        /// <summary>
        /// 等于
        /// </summary>
        /// <returns>一个等于</returns>
        public static FormulaElement EqualOperator()
        {
            // Equality uses == in both the symbol and the template, and needs no escaping.
            return new FormulaElement(
                Properties.Resources.FormulaEqualOperatorName,
                "==",
                "{0} == {1}",
                2,
                Properties.Resources.FormulaEqualOperator,
                FormulaEnum.DualisticOperator);
        }

        /// <summary>
        /// 逻辑与
        /// </summary>
        /// <returns>一个逻辑与</returns>
        public static FormulaElement AndOperator()
        {
            // Each & is escaped as &amp; in the template, while the shown symbol keeps the raw &&.
            return new FormulaElement(
                Properties.Resources.FormulaAndOperatorName,
                "&&",
                "{0} &amp;&amp; {1}",
                1,
                Properties.Resources.FormulaAndOperator,
                FormulaEnum.DualisticOperator);
        }

        /// <summary>
        /// 逻辑或
        /// </summary>
        /// <returns>一个逻辑或</returns>
        public static FormulaElement OrOperator()
        {
            // No escaping is needed; level 1 matches logical and, the lowest operator level used
            // here.
            return new FormulaElement(
                Properties.Resources.FormulaOrOperatorName,
                "||",
                "{0} || {1}",
                1,
                Properties.Resources.FormulaOrOperator,
                FormulaEnum.DualisticOperator);
        }

        /// <summary>
        /// 逻辑非
        /// </summary>
        /// <param name="firstVariable">公式元素</param>
        /// <returns>一个逻辑非</returns>
        public static FormulaElement NotOperator(FormulaElement firstVariable)
        {
            // Kind UnitaryOperator with a single placeholder; the template pads " !{0} " with
            // spaces, and level 7 is the highest of any operator here.
            return new FormulaElement(
                Properties.Resources.FormulaNotOperatorName,
                "!",
                " !{0} ",
                7,
                Properties.Resources.FormulaNotOperator,
                FormulaEnum.UnitaryOperator);
        }

        /// <summary>
        /// 位于
        /// </summary>
        /// <returns>一个位于</returns>
        public static FormulaElement BitAndOperator()
        {
            // Escaped like logical and, and placed at level 1 with the logical operators rather
            // than with the comparisons.
            return new FormulaElement(
                Properties.Resources.FormulaBitAndOperatorName,
                "&",
                "{0} &amp; {1}",
                1,
                Properties.Resources.FormulaBitAndOperator,
                FormulaEnum.DualisticOperator);
        }

        /// <summary>
        /// 位或
        /// </summary>
        /// <returns>一个位或</returns>
        public static FormulaElement BitOrOperator()
        {
            return new FormulaElement(
                Properties.Resources.FormulaBitOrOperatorName,
                "|",
                "{0} | {1}",
                1,
                Properties.Resources.FormulaBitOrOperator,
                FormulaEnum.DualisticOperator);
        }

        /// <summary>
        /// 位异或
        /// </summary>
        /// <returns>一个位异或</returns>
        public static FormulaElement XorOperator()
        {
            // ^ is used unescaped at level 1; exponentiation is written as Power, not ^.
            return new FormulaElement(
                Properties.Resources.FormulaXorOperatorName,
                "^",
                "{0} ^ {1}",
                1,
                Properties.Resources.FormulaXorOperator,
                FormulaEnum.DualisticOperator);
        }

        /// <summary>
        /// 左括号
        /// </summary>
        /// <returns>一个左括号</returns>
        public static FormulaElement LfetParentheses()
        {
            // The template has only {0}, placed after the bracket, and the element has its own
            // FormulaEnum kind instead of an operator kind.
            return new FormulaElement(
                Properties.Resources.FormulaLfetParenthesesName,
                "(",
                "({0}",
                1,
                Properties.Resources.FormulaLfetParentheses,
                FormulaEnum.LfetParentheses);
        }

        /// <summary>
        /// 右括号
        /// </summary>
        /// <returns>一个右括号</returns>
        public static FormulaElement RightParentheses()
        {
            // Mirrors the opening parenthesis, with {0} before the closing bracket.
            return new FormulaElement(
                Properties.Resources.FormulaRightParenthesesName,
                ")",
                "{0})",
                1,
                Properties.Resources.FormulaRightParentheses,
                FormulaEnum.RightParentheses);
        }

        /// <summary>
        /// 平方根
        /// </summary>
        /// <param name="firstVariable">公式元素</param>
        /// <returns>一个平方根</returns>
        public static FormulaElement SquareRootOperator(Expression firstVariable)
        {
            // Returns a UnitaryFunction, so IsValid also needs the given expression to be non-null
            // and valid; a null argument is stored as is.
            return new UnitaryFunction(
                Properties.Resources.FormulaSquareRootOperatorName,
                "Sqrt",
                "Sqrt({0})",
                5,
                Properties.Resources.FormulaSquareRootOperator,
                firstVariable);
        }

        /// <summary>
        /// 平方
        /// </summary>
        /// <param name="firstVariable">公式元素</param>
        /// <returns>一个平方</returns>
        public static FormulaElement SquareOperator(Expression firstVariable)
        {
            // Sqr is a different symbol from Sqrt, at the same level 5.
            return new UnitaryFunction(
                Properties.Resources.FormulaSquareOperatorName,
                "Sqr",
                "Sqr({0})",
                5,
                Properties.Resources.FormulaSquareOperator,
                firstVariable);
        }

        /// <summary>
        /// 绝对值
        /// </summary>
        /// <param name="firstVariable">公式元素</param>
        /// <returns>一个绝对值</returns>
        public static FormulaElement AbsoluteOperator(Expression firstVariable)
        {
            // Abs sits at level 6, one above the other functions.
            return new UnitaryFunction(
                Properties.Resources.FormulaAbsoluteOperatorName,
                "Abs",
                "Abs({0})",
                6,
                Properties.Resources.FormulaAbsoluteOperator,
                firstVariable);
        }

        /// <summary>
        /// 一个常量
        /// </summary>
        /// <param name="value">值</param>
        /// <returns>一个常量</returns>
        public static FormulaElement ConstantVariable(Double value)
        {
            // The number is formatted with the current culture, so 2.5 becomes "2,5" under a
            // culture that uses a comma decimal separator. The same text serves as both symbol and
            // template, which has no placeholder.
            return new FormulaElement(
                Properties.Resources.ConstantVariableName,
                value.ToString(CultureInfo.CurrentCulture),
                value.ToString(CultureInfo.CurrentCulture),
                9,
                Properties.Resources.ConstantVariable,
                FormulaEnum.ConstantVariable);
        }

        /// <summary>
        /// 一个变量
        /// </summary>
        /// <param name="value">值</param>
        /// <returns>一个变量</returns>
        public static FormulaElement CustomizedVariable(EntityBaseInfo value)
        {
            // The entity's Name becomes the symbol, and the object initializer copies its Id and
            // ParentId after the constructor has set them to 0, so the element carries that
            // entity's identity.
            var formulaElement = new FormulaElement(
                Properties.Resources.CustomizedVariableName,
                value.Name,
                "var({0})",
                9,
                Properties.Resources.CustomizedVariable,
                FormulaEnum.CustomizedVariable) { Id = value.Id, ParentId = value.ParentId };
            return formulaElement;
        }
    }
}
