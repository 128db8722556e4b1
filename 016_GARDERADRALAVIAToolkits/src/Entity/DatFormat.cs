/*
 * Selects whether recording sample data is written as binary or comma-separated text.
 */
namespace GARDERA.DRALAVIA.Toolkits.Src.Entity
{
    public enum DatFormat
    {
        kBinary = 0,
        kAscii
    }
}
