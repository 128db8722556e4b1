using System;
using System.Collections.Generic;
using GARDERA.DRALAVIA.SupportPackage.Interface;
using GARDERA.DRALAVIA.SupportPackage.Src.Util;

namespace GARDERA.DRALAVIA.SupportPackage.Interface
{
    /// <summary>
    /// 用于脚本引擎的读取的规则的信息
    /// </summary>
    public class ReadRuleInfo
    {
        /// <summary>
        /// 寄存器的地址，主要是UINT16类型的数据，大端高位在前
        /// </summary>
        public int Addr { get; set; }

        /// <summary>
        /// 寄存器的访问类型，读写属性
        /// </summary>
        public RWType AccessType { get; set; }

        /// <summary>
        /// 寄存器数据类型
        /// </summary>
        public VarType DataType { get; set; }

        /// <summary>
        /// 读取规则的属性（表示规则是用于哪方面的）
        /// </summary>
        public ReadRuleProperty RuleProperty { get; set; }

        /// <summary>
        /// 对读规则的简要描述
        /// </summary>
        public string Desc { get; set; }

        public ReadRuleInfo()
        {
        }
    }

    /// <summary>
    /// 录波类型
    /// </summary>
    public class ParsedRecordDataBase : IParsedRawData
    {
        /// <summary>
        /// 录波的变量
        /// </summary>
        public Dictionary<string, float> RecordValDict;

        /// <summary>
        /// 构造函数
        /// </summary>
        public ParsedRecordDataBase()
        {
            // Derived classes overwrite this value after the base constructor runs, so
            // kGeneralRecord is only the default.
            DataType       = RecordDataType.kGeneralRecord;
            RecordValDict = new Dictionary<string, float>();
        }

        /// <summary>
        /// 记录的时间戳
        /// </summary>
        public DateTime StampTime { get; set; }

        /// <summary>
        /// 数据的类型，在派生类中进行了不同的赋值，一般为kGeneralRecord
        /// </summary>
        public RecordDataType DataType { get; set; }
    }
}
