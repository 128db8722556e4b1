/*
 * Plain data holder that pairs a read and a write CommCode with file, group and per-group counts
 * and a list of FontGroupConfig entries; FileNum and GroupNum start at -1 and the list starts
 * empty.
 */
using GARDERA.DRALAVIA.SupportPackage.Src.XmlParser;
using System.Collections.Generic;

namespace GARDERA.DRALAVIA.SupportPackage.Interface
{
    public class FontBasicInfo
    {
        public CommCode ReadCode { get; set; }
        public CommCode WriteCode { get; set; }
        public int FileNum { get; set; }
        public int GroupNum { get; set; }
        public int CountPerGroup { get; set; }
        public List<FontGroupConfig> GroupLst { get; set; }
        public FontBasicInfo()
        {
            FileNum = -1;
            GroupNum = -1;

            GroupLst = new List<FontGroupConfig>();
        }
    }
}
