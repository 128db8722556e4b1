using GARDERA.DRALAVIA.SupportPackage.Src.XmlParser;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GARDERA.DRALAVIA.SupportPackage.Interface
{
    /// <summary>
    /// 变量名定义： _I_HDx.xxx 正向；
    /// </summary>
    public class HarmonicData_Common
    {
        /// <summary>
        /// Sized in the constructor to one row per harmonic order from 2 up to _hdCount and one
        /// column per channel, or a single column when there are no channels.
        /// </summary>
        public float[,] HarmonicData;

        private int _iCount;
        private int _uCount;
        private bool _uiOrder;
        private int _hdCount;
        private VarType _uVarType;
        private VarType _iVarType;
        private int _uInterval;
        private int _iInterval;
        private int _resInterval;

        /// <summary>
        /// Up to four channels per kind can be named: counts above four make the name and
        /// description lookups throw IndexOutOfRangeException.
        /// </summary>
        private string[] _iPreNames = new string[] { "_Ia_HD", "_Ib_HD", "_Ic_HD", "_I4_HD" };
        private string[] _iDescNames = new string[] { Properties.Resources.IAH, Properties.Resources.IBH, Properties.Resources.ICH, Properties.Resources.I0H };
        private string[] _uPreNames = new string[] { "_Ua_HD", "_Ub_HD", "_Uc_HD", "_U4_HD" };
        private string[] _uDescNames = new string[] { Properties.Resources.VAABH, Properties.Resources.VBBCH, Properties.Resources.VCCAH, Properties.Resources.V0H };

        private string _unitOfU = "%";
        private string _uintOfI = "%";

        public HarmonicData_Common(string pattern)
        {
            var patterns = pattern.Split('_').ToArray();
            // SingleOrDefault throws if more than one part ends in "I"; a missing part falls back
            // to "0I", which means no current channels.
            var iPattern = patterns.SingleOrDefault(r => r.EndsWith("I")) ?? "0I";
            _iCount = ParseCount(iPattern);
            _uintOfI = ParseUnit(iPattern, "I");
            var uPattern = patterns.SingleOrDefault(r => r.EndsWith("U")) ?? "0U";
            _uCount = ParseCount(uPattern);
            _unitOfU = ParseUnit(uPattern, "U");
            var resPattern = patterns.SingleOrDefault(r => r.EndsWith("RES"));
            // "2RES" gives a gap of 2 addresses after each order; without a RES part the gap is 0.
            _resInterval = resPattern == null ? 0 : int.Parse(resPattern.Remove(resPattern.IndexOf("RES")));

            _uiOrder = false;
            if (_iCount > 0 && _uCount > 0)
            {
                _uiOrder = patterns[1].Contains("U");
            }

            // The harmonic count sits right after the leading part, the present I/U parts and the
            // optional RES part. For "X_4I_4U_2RES_63_FP32" the index is 1 + 1 + 2 = 4, so
            // _hdCount is 63.
            var hdIndex = (_iCount > 0 ? 1 : 0) + (_uCount > 0 ? 1 : 0) + (resPattern == null ? 1 : 2);
            _hdCount = int.Parse(patterns[hdIndex]);

            // One type part applies to both kinds. Two parts are taken in the same I/U order as
            // the registers. Any other number of trailing parts falls back to FP32 with a
            // two-address step.
            if (patterns.Count() == hdIndex + 2)
            {
                _uVarType = converType(patterns[hdIndex + 1], out _uInterval);
                _iVarType = converType(patterns[hdIndex + 1], out _iInterval);
            }
            else if (patterns.Count() == hdIndex + 3)
            {
                if (_uiOrder)
                {
                    _uVarType = converType(patterns[hdIndex + 1], out _uInterval);
                    _iVarType = converType(patterns[hdIndex + 2], out _iInterval);
                }
                else
                {
                    _iVarType = converType(patterns[hdIndex + 1], out _iInterval);
                    _uVarType = converType(patterns[hdIndex + 2], out _uInterval);
                }
            }
            else
            {
                _iVarType = VarType.FP32;
                _uVarType = VarType.FP32;
                _iInterval = 2;
                _uInterval = 2;
            }

            // Because '+' binds tighter than '>', this reads as (_iCount + _uCount > 0) ? sum : 1;
            // a harmonic count of 63 gives 62 rows.
            HarmonicData = new float[_hdCount - 1, _iCount + _uCount>0?_iCount + _uCount:1];
        }

        /// <summary>
        /// Returns the leading digits as a number: "4I" gives 4 and "3AI" gives 3. A part with no
        /// leading digit makes int.Parse throw a FormatException.
        /// </summary>
        private int ParseCount(string pattern)
        {
            for (int i = 0; i < pattern.Length; i++)
            {
                if(!char.IsDigit(pattern[i]))
                {
                    return int.Parse(pattern.Substring(0, i));
                }
            }

            return 0;
        }

        /// <summary>
        /// Returns the characters between the leading digits and the first occurrence of type as
        /// the unit. With type "I", "4AI" gives "A", while "4I" has nothing in between and falls
        /// back to "%".
        /// </summary>
        private string ParseUnit(string pattern, string type)
        {
            var index = pattern.IndexOf(type);

            for (int i = 0; i < pattern.Length; i++)
            {
                if (!char.IsDigit(pattern[i])&&i<index)
                {
                    return pattern.Substring(i, index - i);
                }
            }

            return "%";
        }

        /// <summary>
        /// Maps a type name, case-insensitively, to its VarType and to the address step one value
        /// occupies: 1 for the 16-bit types, 2 for the 32-bit ones, 4 for the 64-bit ones. Unknown
        /// names become FP32 with a step of 2.
        /// </summary>
        private VarType converType(string typeStr, out int regInterval)
        {
            switch (typeStr.ToUpper())
            {
                case "INT16":
                    regInterval = 1;
                    return VarType.INT16;
                case "UINT16":
                    regInterval = 1;
                    return VarType.UINT16;
                case "INT32":
                    regInterval = 2;
                    return VarType.INT32;
                case "UINT32":
                    regInterval = 2;
                    return VarType.UINT32;
                case "INT64":
                    regInterval = 4;
                    return VarType.INT64;
                case "UINT64":
                    regInterval = 4;
                    return VarType.UINT64;
                case "FP32":
                    regInterval = 2;
                    return VarType.FP32;
                case "FP64":
                    regInterval = 4;
                    return VarType.FP64;
                default:
                    regInterval = 2;
                    return VarType.FP32;
            }
        }

        /// <summary>
        /// As in the fixed harmonic classes, regPrefix must contain exactly one '.' and the text
        /// after it becomes the register name; otherwise every order is skipped and the list comes
        /// back empty.
        /// </summary>
        public List<RegisterBase> GenerateClassRegLst(SupportPackage.Src.XmlParser.RegisterRegion regRegion, ushort addrStart, string regPrefix, RWType rw)
        {
            List<RegisterBase> retRegs = new List<RegisterBase>();
            ushort addrGen = addrStart;
            for (int i = 0; i < _hdCount - 1; i++)
            {
                if (_iCount == 0 && _uCount == 0)
                {
                    string varName = regPrefix + "_HD" + (i + 2);
                    string[] varNameSplit = varName.Split('.');

                    if (varNameSplit.Count() == 2)
                    {
                        Register reg = new Register(regRegion.RegionName, varNameSplit[1], _iVarType, rw, regRegion.RegionType, addrGen);
                        addrGen += (ushort)_iInterval;
                        retRegs.Add(reg);
                        addrGen += (ushort)_resInterval;
                    }

                    continue;
                }

                List<string[]> iCollection = new List<string[]>();
                for (int iIndex = 0; iIndex < _iCount; iIndex++)
                {
                    string varName = regPrefix + _iPreNames[iIndex] + (i + 2);
                    iCollection.Add(varName.Split('.'));
                }
                List<string[]> uCollection = new List<string[]>();
                for (int uIndex = 0; uIndex < _uCount; uIndex++)
                {
                    string varName = regPrefix + _uPreNames[uIndex] + (i + 2);
                    uCollection.Add(varName.Split('.'));
                }

                // The suffixes contain no '.', so these checks depend only on regPrefix; a skipped
                // order does not advance addrGen.
                if (iCollection.Exists(r => r.Length != 2))
                {
                    continue;
                }
                if (uCollection.Exists(r => r.Length != 2))
                {
                    continue;
                }

                // Worked layout for 4I, 4U, FP32 and 2RES from address 0: order 2 puts Ia to I4 at
                // 0, 2, 4, 6 and Ua to U4 at 8 to 14, then the gap moves order 3 to 18.
                if (_uiOrder)
                {
                    foreach (var item in uCollection)
                    {
                        Register reg = new Register(regRegion.RegionName, item[1], _uVarType, rw, regRegion.RegionType, addrGen);
                        addrGen += (ushort)_uInterval;
                        retRegs.Add(reg);
                    }

                    foreach (var item in iCollection)
                    {
                        Register reg = new Register(regRegion.RegionName, item[1], _iVarType, rw, regRegion.RegionType, addrGen);
                        addrGen += (ushort)_iInterval;
                        retRegs.Add(reg);
                    }
                }
                else
                {
                    foreach (var item in iCollection)
                    {
                        Register reg = new Register(regRegion.RegionName, item[1], _iVarType, rw, regRegion.RegionType, addrGen);
                        addrGen += (ushort)_iInterval;
                        retRegs.Add(reg);
                    }

                    foreach (var item in uCollection)
                    {
                        Register reg = new Register(regRegion.RegionName, item[1], _uVarType, rw, regRegion.RegionType, addrGen);
                        addrGen += (ushort)_uInterval;
                        retRegs.Add(reg);
                    }
                }
                // The reserved gap follows every order, including the last, and GetRegCount counts
                // it too.
                addrGen += (ushort)_resInterval;
            }

            return retRegs;
        }

        /// <summary>
        /// 返回某次谐波的所有变量的名称和变量描述（$开头，非Reg格式）；
        /// 例：string{var,desc}{"$CurHdI.ValA_1","基波A相电流"}
        /// </summary>
        /// <param name="regNamePrefix"></param>
        /// <param name="intervalNumber"></param>
        /// <returns></returns>
        public string[][] GetRegNames(string regNamePrefix, int intervalNumber)
        {
            // No '.' split is done here: the full prefix is kept, intervalNumber is used as the
            // order, and the HarmNo resource serves as the description.
            if (_iCount == 0 && _uCount == 0)
            {
                var varName = regNamePrefix + "_" + "HD" + intervalNumber;
                return new string[][] { new string[] { varName, Properties.Resources.HarmNo } };
            }

            var retStrs = new List<string[]>();
            // Pairs come out in the same U-first or I-first order as GenerateClassRegLst, so
            // position k matches GetUnit(k).
            if (_uiOrder)
            {
                for (int i = 0; i < _uCount; i++)
                {
                    retStrs.Add(new string[] { regNamePrefix + _uPreNames[i] + intervalNumber, _uDescNames[i] });
                }

                for (int i = 0; i < _iCount; i++)
                {
                    retStrs.Add(new string[] { regNamePrefix + _iPreNames[i] + intervalNumber, _iDescNames[i] });
                }
            }
            else
            {
                for (int i = 0; i < _iCount; i++)
                {
                    retStrs.Add(new string[] { regNamePrefix + _iPreNames[i] + intervalNumber, _iDescNames[i] });
                }

                for (int i = 0; i < _uCount; i++)
                {
                    retStrs.Add(new string[] { regNamePrefix + _uPreNames[i] + intervalNumber, _uDescNames[i] });
                }
            }

            return retStrs.ToArray();
        }

        public string GetUnit(int index)
        {
            if (_uiOrder)
            {
                if (index >= _uCount)
                {
                    return _uintOfI;
                }
                else
                {
                    return _unitOfU;
                }
            }

            if (index >= _iCount)
            {
                return _unitOfU;
            }
            else
            {
                return _uintOfI;
            }
        }

        /// <summary>
        /// Gives the total address span of GenerateClassRegLst's output: for 63 orders with 4I, 4U,
        /// FP32 and 2RES it is 62 × (8 + 8 + 2) = 1116. The result is cast to ushort, so spans over
        /// 65535 are truncated.
        /// </summary>
        public ushort GetRegCount()
        {
            if (_iCount == 0 && _uCount == 0)
            {
                // With no channels, each order holds one value plus the gap.
                return (ushort)((_hdCount - 1) * (_uInterval + _resInterval));
            }
            else
            {
                return (ushort)((_hdCount - 1) * (_uCount * _uInterval + _iCount * _iInterval + _resInterval));
            }
        }
    }
}
