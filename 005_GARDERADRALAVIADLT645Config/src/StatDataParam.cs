using System;
using System.Collections.Generic;
using GARDERA.DRALAVIA.EasyConfig;

namespace GARDERA.DRALAVIA.DLT645Config {
    /// <summary>
    /// 指示状态的数字参数项（开始，结束）之间的设备信息
    /// </summary>
    public class StatDataParam : DataParam {
        /// <summary>
        /// 属性访问状态ON的说明
        /// </summary>
        public String StateOnDesc { get; set; }
        /// <summary>
        /// 属性访问状态OFF的说明
        /// </summary>
        public String StateOffDesc { get; set; }
        /// <summary>
        /// Bit标记功能定义表（含义）
        /// </summary>
        public Dictionary<Int64, String> BitFunction { get; set; }

        /// <summary>
        /// 以标识符、长度、权限级和字节序属性的构造器
        /// </summary>
        /// <param name="indentifier">需要构建的参数项的标识符</param>
        /// <param name="length">需要构建的参数的长度</param>
        /// <param name="authority">需要构建的参数的权限级</param>
        /// <param name="needBcd">需要构建的参数的字节序属性（高字节优先，低字节优先）</param>
        public StatDataParam(Int32 indentifier, Int32 length, AccessAuthority authority, Boolean needBcd)
            : base(indentifier, length, authority, needBcd) {
            // The table is created empty here, so callers can add entries without checking for
            // null.
            BitFunction = new Dictionary<Int64, String>();
        }

        /// <summary>
        /// 以标识符、长度、权限级和字节序属性的构造器
        /// </summary>
        /// <param name="indentifier">需要构建的参数项的标识符</param>
        /// <param name="length">需要构建的参数的长度</param>
        /// <param name="authority">需要构建的参数的权限级</param>
        /// <param name="needBcd">需要构建的参数的字节序属性（高字节优先，低字节优先）</param>
        public StatDataParam(Int32 indentifier, Int32 length, AccessAuthority authority, Boolean needBcd, Boolean needAuthority)
            : base(indentifier, length, authority, needBcd, needAuthority) {
            // Both constructors create the table, so BitFunction is never null after construction.
            BitFunction = new Dictionary<Int64, String>();
        }
    }
}
