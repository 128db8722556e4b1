/*
 * Holds a main and a sub header string for a report sheet.
 */
namespace GARDERA.DRALAVIA.Toolkits.Src.Entity
{
    public class HeaderInfo
    {
        public string MainHeader { get; set; }

        public string SubHeader { get; set; }
    }
}
