/*
 * Holds an editable numeric setting whose limits, default, multiplier and step are kept as untyped
 * objects, with its value type worked out from the printf-style format string. The full
 * constructor stores every field and then calls SetDataType. Clone rebuilds through that same
 * constructor, so the type is derived again for the copy. Children are cloned one by one, while
 * the register and the limit objects are shared by reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GARDERA.DRALAVIA.SupportPackage.Interface
{
    /// <summary>
    /// 可编辑的数值类
    /// </summary>
    public class NumericalConfigContent : ConfigContentBase
    {
        /// <summary>
        /// 格式化输出
        /// </summary>
        public String Format { get; set; }
        /// <summary>
        /// 数据类型
        /// </summary>
        public VarType DataType { get; set; }
        /// <summary>
        /// 最小值
        /// </summary>
        public object MinVal { get; set; }
        /// <summary>
        /// 最大值
        /// </summary>
        public object MaxVal { get; set; }
        /// <summary>
        /// 默认值
        /// </summary>
        public object DefaultVal { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        public string Unit { get; set; }
        /// <summary>
        /// 乘数
        /// </summary>
        public object Mag { get; set; }
        /// <summary>
        /// 步长
        /// </summary>
        public object Step { get; set; }
        /// <summary>
        /// Leaves Format null and DataType unset, since SetDataType is not called here.
        /// </summary>
        public NumericalConfigContent() : base()
        {
            Type = ConfigContentType.Numerical;
        }

        public NumericalConfigContent(string name, string nameEn, string desc, RegisterBase reg, string format,  object max, object min, object defaultVal, string unit, object mag, object step, List<ConfigContentBase> childrenLst, byte hide = 0, string cmd = null)
            : base(name, nameEn, desc, reg, childrenLst, hide, cmd)
        {
            Type = ConfigContentType.Numerical;
            MaxVal = max;
            MinVal = min;
            DefaultVal = defaultVal;
            Unit = unit;
            Mag = mag;
            Step = step;
            // Format must be assigned before SetDataType runs, because that method reads it.
            Format = format;
            SetDataType();
        }

        /// <summary>
        /// DisplayPath and Priority are not passed on, so the copy gets the base constructor
        /// defaults of an empty path and zero.
        /// </summary>
        public override ConfigContentBase Clone()
        {
            ConfigContentBase content = new NumericalConfigContent(Name, Name_En,Desc, Reg, Format, MaxVal, MinVal, DefaultVal, Unit, Mag, Step, new List<ConfigContentBase>(), Hide, Command);
            foreach (ConfigContentBase childContent in ChildrenLst)
            {
                content.ChildrenLst.Add(childContent.Clone());
            }
            return content;
        }

        /// <summary>
        /// Always returns false and stores nothing from the bytes.
        /// </summary>
        public override bool SetValue(byte[] data)
        {
            return false;
        }

        /// <summary>
        /// Returns an empty string rather than a formatted value.
        /// </summary>
        public override string GetValStr()
        {
            string str = "";
            return str;
        }

        /// <summary>
        /// Tests the lower-cased format in order: "%d" gives INT32, "%ld" gives INT64, and any
        /// remaining format containing the letter f gives FP32. For "%.2f" the third test matches.
        /// For "%5d" no test matches, because the text has no "%d" substring, so DataType keeps its
        /// previous value.
        /// </summary>
        protected void SetDataType()
        {
            if (Format.ToLowerInvariant().Contains("%d"))
            {
                DataType = VarType.INT32;
            }
            else if (Format.ToLowerInvariant().Contains("%ld"))
            {
                DataType = VarType.INT64;
            }
            else if (Format.ToLowerInvariant().Contains("f"))
            {
                DataType = VarType.FP32;
            }
        }
    }
}
