/*
 * Extends the numeric setting with a time stamp, which Clone copies into a new object and
 * GetTimeFormat prints as text.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GARDERA.DRALAVIA.SupportPackage.Interface
{
    /// <summary>
    /// 带时间标记的可编辑数值类
    /// </summary>
    public class NumericalConfigContentWithTime : NumericalConfigContent,IDateTimeConfig
    {
        /// <summary>
        /// 时间标志
        /// </summary>
        public DateTime_T Time { get; set; }

        /// <summary>
        /// Type is set to Numerical here, while the full constructor sets NumericalWithTime.
        /// </summary>
        public NumericalConfigContentWithTime()
            : base()
        {
            Type = ConfigContentType.Numerical;
        }
        public NumericalConfigContentWithTime(string name, string nameEn, string desc, RegisterBase reg, string format, object max, object min, object defaultVal, string unit, object mag, object step, List<ConfigContentBase> childrenLst, DateTime_T time, byte hide = 0, string cmd = null)
            : base(name, nameEn, desc, reg, format, max, min, defaultVal, unit, mag, step, childrenLst, hide, cmd)
        {
            Type = ConfigContentType.NumericalWithTime;
            Time = time;
        }

        /// <summary>
        /// Builds a new DateTime_T from the stamp's fields so the clone and the original do not
        /// share it. Children are cloned recursively, as in the base class.
        /// </summary>
        public override ConfigContentBase Clone()
        {
            ConfigContentBase content = new NumericalConfigContentWithTime(Name, Name_En, Desc, Reg, Format, MaxVal, MinVal, DefaultVal, Unit, Mag, Step, new List<ConfigContentBase>(), new DateTime_T(Time.Year, Time.Month,Time.Day,Time.Hour,Time.Min,Time.Sec,Time.MSec), Hide, Command);
            foreach (ConfigContentBase childContent in ChildrenLst)
            {
                content.ChildrenLst.Add(childContent.Clone());
            }
            return content;
        }
       
        /// <summary>
        /// Joins the fields without zero padding: hour 9, minute 5, second 7 and millisecond 30
        /// give "9:5:7.30".
        /// </summary>
        public string GetTimeFormat()
        {
            return Time.Year.ToString() + "/" + Time.Month.ToString() + "/" + Time.Day.ToString() + " " + Time.Hour.ToString() + ":" + Time.Min.ToString() + ":" + Time.Sec.ToString() + "." + Time.MSec.ToString();
        }

        /// <summary>
        /// Returns an empty string, the same as the base class.
        /// </summary>
        public override string GetValStr()
        {
            string str = "";
            return str;
        }
    }
}
