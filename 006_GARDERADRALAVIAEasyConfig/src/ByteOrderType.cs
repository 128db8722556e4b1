namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// Values of CharacterEncoding.ByteOrder: SmallEndian (1) stores the character code bytes in
    /// reverse order.
    /// </summary>
    public static class ByteOrderType
    {
        public const int SmallEndian = 1;
    }
}
