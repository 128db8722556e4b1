/*
 * Plain data holders that describe a character bitmap matrix (size, format, mode, byte order, font
 * and byte count) and a character encoding with its byte count and byte order; neither class has
 * any logic.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    public class CharacterMatrix
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public int Format { get; set; }
        public int Mode { get; set; }
        public int ByteOrder { get; set; }
        public string FontName { get; set; }
        public int FontSize { get; set; }
        public int MatrixBytesCount { get; set; }
    }

    public class CharacterEncoding
    {
        public string Encoding { get; set; }
        public int BytesCount { get; set; }
        public int ByteOrder { get; set; }
    }
}
