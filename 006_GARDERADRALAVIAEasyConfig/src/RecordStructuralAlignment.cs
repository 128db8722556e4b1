namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// Values of RecordsRegInfo.RecordStructuralAlignment: with Actual (0) a record holds only the
    /// group's configured variables; any other value reserves room for the maximum number.
    /// </summary>
    public static class RecordStructuralAlignment
    {
        public const int Actual = 0;
    }
}
