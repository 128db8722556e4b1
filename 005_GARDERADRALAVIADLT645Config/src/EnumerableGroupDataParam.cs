using System.Collections.Generic;

namespace GARDERA.DRALAVIA.DLT645Config
{
    /// <summary>
    /// 组合属性
    /// </summary>
    public class EnumerableGroupDataParam : DataParam
    {
        /// <summary>
        /// 组中的简单属性
        /// </summary>
        public Dictionary<int, DataParam> SubParams { get; set; }

        /// <summary>
        /// Number of low decimal digits dropped when a raw value is matched against the candidates;
        /// -1 or 0 means exact matching only.
        /// </summary>
        public int SubGetInvalidNum = -1; // 获取属性是否合法需要忽略的位数

        /// <summary>
        /// 选项
        /// </summary>
        public Dictionary<long, string> Candidates { get; set; }

        /// <summary>
        /// 属性启用的Key
        /// </summary>
        public long EnableSubConfigKey { get; set; }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="indentifier"></param>
        /// <param name="length"></param>
        /// <param name="authority"></param>
        /// <param name="needBcd"></param>
        public EnumerableGroupDataParam(int indentifier, int length, DRALAVIA.EasyConfig.AccessAuthority authority, bool needBcd = true)
            : base(indentifier, length, authority, needBcd)
        {
            // SubParams and Candidates start empty; the creators add candidates after construction.
            SubParams = new Dictionary<int, DataParam>();
            Candidates = new Dictionary<long, string>();
        }

        public EnumerableGroupDataParam(int indentifier, int length, DRALAVIA.EasyConfig.AccessAuthority authority, bool needBcd, bool needAuthority)
            : base(indentifier, length, authority, needBcd, needAuthority)
        {
            SubParams = new Dictionary<int, DataParam>();
        }


        /// <summary>
        /// Flags read by EnumerableGroupConvert: Ox99Compacity controls what GetDeviceRawData
        /// returns for a non-enable option, and OxFF0000Compacity enables a special match for raw
        /// bytes FF 00 00 00.
        /// </summary>
        public bool Ox99Compacity;
        public bool OxFF0000Compacity;
    }
}
