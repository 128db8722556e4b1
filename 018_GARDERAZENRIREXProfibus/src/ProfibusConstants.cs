/*
 * Holds shared protocol values: the retry count and delay, the read and write control words, the
 * SD2 and SD5 frame start bytes, the default master address and the line terminator.
 */
namespace GARDERA.ZENRIREX.Profibus
{
    /// <summary>
    /// Constant values
    /// </summary>
    internal static class ProfibusConstants
    {
        public const int DefaultRetries = 3;
        public const int DefaultWaitToRetryMilliseconds = 500;
        public const ushort ReadControl = 0x6301; //读数据控制,传递过程状态中的数据
        public const ushort WriteControl = 0x6302; //写数据控制

        public const byte SD2Code = 0x68;
        public const byte SD5Code = 0xE5;
        public const byte DefaultSourceAddress = 0x01;
        public const string NewLine = "\r\n";
    }
}
