/*
 * Defines a DataParam that also holds a two-level map of sub-parameters, keyed by int at each
 * level. Both constructors pass their arguments straight to the DataParam base and then start that
 * map empty.
 */
using System.Collections.Generic;
using GARDERA.DRALAVIA.EasyConfig;


namespace GARDERA.DRALAVIA.DLT645Config
{
    /// <summary>
    /// 标准中，多组数据由分隔符组成，每组中的数据都表示的是独立的逻辑，因此为了便于区分此类多组数据，单独提出
    /// </summary>
    public class ByteMultiGroupDataParam : DataParam
    {

        /// <summary>
        /// The setter can replace the whole map, including with null.
        /// </summary>
        public Dictionary<int, Dictionary<int, DataParam>> SubParams
        {
            get;
            set;
        }


        public ByteMultiGroupDataParam(int indentifier, int length, AccessAuthority authority, bool needBcd)
            : base(indentifier, length, authority, needBcd)
        {
            SubParams = new Dictionary<int, Dictionary<int, DataParam>>();
        }

        /// <summary>
        /// Same as the first constructor, but also forwards needAuthority to the base.
        /// </summary>
        public ByteMultiGroupDataParam(int indentifier, int length, AccessAuthority authority, bool needBcd, bool needAuthority)
            : base(indentifier, length, authority, needBcd, needAuthority)
        {
            SubParams = new Dictionary<int, Dictionary<int, DataParam>>();
        }


    }
}
