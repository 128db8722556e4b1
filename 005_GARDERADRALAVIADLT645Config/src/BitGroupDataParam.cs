/*
 * A device parameter holding sub-parameters keyed by their start bit, which BitGroupConvert packs
 * into and unpacks from one integer.
 */
using System.Collections.Generic;
using GARDERA.DRALAVIA.EasyConfig;

namespace GARDERA.DRALAVIA.DLT645Config
{
    public class BitGroupDataParam: DataParam
    {
        public Dictionary<int, DataParam> SubParams { get; set; }

        public BitGroupDataParam(int indentifier, int length, AccessAuthority authority, bool needBcd) : 
            base(indentifier, length, authority, needBcd)
        {
            SubParams = new Dictionary<int, DataParam>();
        }
    }
}
