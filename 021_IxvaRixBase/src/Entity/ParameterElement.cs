/*
 * A parameter entity that holds a value with help text, type, unit, edit status, drop-down
 * choices, a verification rule and a coefficient, and that validates and converts that value.
 * Validation flows from CheckValue(out) through CheckValue(ref, out) to CheckValue(ref), which
 * consults Rule only for Text parameters and turns any exception into a logged false.
 * GetUlongValue extracts a number from either a key-value choice or the raw value and passes it
 * through Coefficient.FormatValue.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using IxvaRix.Base.Bll;
using IxvaRix.Base.Common;

namespace IxvaRix.Base.Entity
{
    /// <summary>
    /// 参数
    /// </summary>
    [Serializable]
    public class ParameterElement : EntityBaseInfo
    {
        /// <summary>
        /// 默认显示值
        /// </summary>
        [NonSerialized]
        public const String InvalidDisplayValue = "--";

        /// <summary>
        /// 验证值有效性
        /// </summary>
        public static bool VerifyGetValue = true;

        /// <summary>
        /// Default parameter: ID 0, type Text, null value, editable, no rule, empty strings.
        /// </summary>
        public ParameterElement()
            : this(0, String.Empty, String.Empty, ParameterType.Text, null, EditStatusType.ShowAndEdit, null, String.Empty)
        {

        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="id">唯一标识符</param>
        /// <param name="name">名称</param>
        /// <param name="help">帮助信息</param>
        /// <param name="type">类型</param>
        /// <param name="value">值</param>
        /// <param name="editStatus">编辑状态</param>
        /// <param name="rule">规则</param>
        /// <param name="unit">值单位</param>
        public ParameterElement(UInt64 id, String name, String help, ParameterType type, Object value, EditStatusType editStatus, VerifyRuleInfo rule, String unit)
            : base(id, 0, name, 0, 0)
        {
            Help = help;
            Type = type;
            Value = value;
            EditStatus = editStatus;
            Rule = rule;
            Unit = unit;
            // Values and Coefficient are created fresh for each instance, so neither is null after
            // construction and no two instances share them.
            Values = new List<KeyValueElement<Object, string>>();
            DefaultValue = 0;
            ValueType = ElementValueType.ValueFromSelf;
            Coefficient =new CoefficientInfo();
        }

        /// <summary>
        /// 缺省值
        /// </summary>
        public object DefaultValue { get; set; }

        /// <summary>
        /// 帮助信息
        /// </summary>
        public String Help { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        public ParameterType Type { get; set; }

        /// <summary>
        /// 标识符名称
        /// </summary>
        public String Identify { get; set; }

        /// <summary>
        /// 值
        /// </summary>
        public virtual Object Value { get; set; }

        /// <summary>
        /// 值单位
        /// </summary>
        public String Unit { get; set; }

        /// <summary>
        /// 值取值方式
        /// </summary>
        public ElementValueType ValueType { get; set; }

        /// <summary>
        /// 编辑状态
        /// </summary>
        public virtual EditStatusType EditStatus { get; set; }

        /// <summary>
        /// 下拉列表的取值
        /// </summary>
        public virtual List<KeyValueElement<object, string>> Values { get; set; }

        /// <summary>
        /// 验证规则
        /// </summary>
        public virtual VerifyRuleInfo Rule { get; set; }

        /// <summary>
        /// 系数
        /// </summary>
        public virtual CoefficientInfo Coefficient { get; set; }

        /// <summary>
        /// 格式化
        /// </summary>
        public string ValueFormat { get; set; }

        /// <summary>
        /// 进行数据有效性验证
        /// </summary>
        /// <param name="value">值</param>
        /// <returns>验证结果</returns>
        public Boolean CheckValue(ref Object value)
        {
            var result = true;
            try
            {
                // Only Text parameters with a Rule are checked; every other type, or a missing
                // rule, passes. The value is passed by ref, so the rule may replace it.
                if (Type == ParameterType.Text && Rule != null)
                {
                    result = Rule.CheckValue(ref value);
                }
            }
            catch (Exception ex)
            {
                // Any exception from the rule is logged to file and reported as a failed check
                // instead of being thrown.
                result = false;
                LogHelper.WriteToFile(MethodBase.GetCurrentMethod(), LogType.ToFileError, ex);
            }

            return result;
        }

        /// <summary>
        /// 进行数据有效性验证
        /// </summary>
        /// <param name="value">值</param>
        /// <returns>验证结果</returns>
        public Boolean CheckValue(ref Object value, out String errorMessage)
        {
            var result = CheckValue(ref value);
            // On failure the message comes from the rule; on success it is empty.
            errorMessage = result ? string.Empty : Rule.RuleMessage;
            return result;
        }

        /// <summary>
        /// 进行数据有效性验证
        /// </summary>
        /// <returns>验证结果</returns>
        public Boolean CheckValue(out String errorMessage)
        {
            // Only ShowAndEdit parameters are validated; any other edit status counts as valid
            // with an empty message.
            if (EditStatus != EditStatusType.ShowAndEdit)
            {
                errorMessage = string.Empty;
                return true;
            }

            // A property cannot be passed by ref, so a local copy is used, and any value the rule
            // writes back is not stored in Value.
            var value = Value;
            return CheckValue(ref value, out errorMessage);
        }

        /// <summary>
        /// 获取值
        /// </summary>
        /// <returns>uint型值</returns>
        public UInt64 GetUlongValue()
        {
            UInt64 result;
            var kvalue = Value as KeyValueElement<object, string>;
            if (kvalue != null)
            {
                // For a key-value choice, a non-zero InnerValue is used directly. A zero
                // InnerValue falls back to parsing the Key text and then the Value's own text.
                result = kvalue.InnerValue;
                if (result == 0)
                {
                    if (!ulong.TryParse(kvalue.Key.ToString(), out result))
                    {
                        ulong.TryParse(Value.ToString(), out result);
                    }
                }
            }
            else
            {
                // TryParse leaves 0 on failure, so "42" gives 42 while "abc" or "-1" give 0 before
                // the coefficient is applied.
                ulong.TryParse(Value.ToString(), out result);
            }

            return Coefficient.FormatValue(result);
        }
    }
}
