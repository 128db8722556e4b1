/*
 * Vector node pairing Reg with a second register, AngleReg, each with its own format, Mag value
 * and unit, plus a rated value string. It can hold children. Clone builds a new node from the same
 * settings and clones every child into a fresh list, so the copy's subtree is separate. SetValue
 * returns false and GetValStr returns null.
 */
using System;
using System.Collections.Generic;

namespace GARDERA.DRALAVIA.SupportPackage.Interface
{
    

   

    /// <summary>
    /// 矢量组
    /// </summary>
    public class VectorContent : ConfigContentBase
    {
        public string Format { get; set; }
        public string AngleFormat { get; set; }
        public string Unit { get; set; }
        public RegisterBase AngleReg { get; set; }
        public string RatedValue { get; set; }
        public string AngleUnit { get; set; }
        public object Mag { get; set; }
        public object AngleMag { get; set; }
        public VectorContent()
        {
            Type = ConfigContentType.Vector;
        }

        /// <summary>
        /// The parameter order puts reg and angleReg after the two format strings, and childrenLst
        /// before mag and angleMag; Clone repeats this order exactly.
        /// </summary>
        public VectorContent(string name, string nameEn, string desc, string format, string angleFormat, RegisterBase reg, RegisterBase angleReg, string ratedVal,
            List<ConfigContentBase> childrenLst, object mag, object angleMag, string unit, string angleUnit, byte hide=0, string cmd=null)
            : base(name, nameEn, desc, reg, childrenLst, hide, cmd)
        {
            Type = ConfigContentType.Vector;

            Format = format;
            AngleFormat = angleFormat;
            Mag = mag;
            AngleMag = angleMag;
            AngleReg = angleReg;
            RatedValue = ratedVal;
            Unit = unit;
            AngleUnit = angleUnit;
            Command = cmd;
        }

        public override ConfigContentBase Clone()
        {
            // Reg and AngleReg are handed over as the same references, and only ChildrenLst is
            // rebuilt.
            ConfigContentBase model = new VectorContent(Name, Name_En, Desc, Format, AngleFormat, Reg, AngleReg, RatedValue, new List<ConfigContentBase>(), Mag, AngleMag, Unit, AngleUnit, Hide, Command);
            foreach (var item in ChildrenLst)
            {
                model.ChildrenLst.Add(item.Clone());
            }
            return model;

        }

        public override bool SetValue(byte[] data)
        {
            return false;
        }

        public override string GetValStr()
        {
            return null;
        }
    }
}
