/*
 * Makes a captcha. Each CreateCheckCodeImage call draws a fresh random code of the configured
 * length and kind into a PNG stream and keeps that code in ReturnCode for comparison with what the
 * user types. CreateCode picks the characters, then they are drawn on a white bitmap with jittered
 * glyphs and three random gray lines. ReturnCode stays null until the first image is made.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 验证码：每次生成图片时产生一个新的随机码，ReturnCode为最近一次图片上的码
    /// </summary>
    public class ValidCode
    {
        public enum CodeType
        {
            Numbers,
            Characters,
            NumbersAndCharacters
        }

        private const string NumberChars = "0123456789";
        private const string LetterChars = "ABCDEFGHJKLMNPQRSTUVWXYZ";

        private readonly int _length;
        private readonly CodeType _type;
        /// <summary>
        /// One Random per instance is reused for the code, the glyph offsets and the noise lines.
        /// </summary>
        private readonly Random _random = new Random();

        public ValidCode(int length, CodeType type)
        {
            _length = length;
            _type = type;
        }

        /// <summary>最近一次生成的验证码</summary>
        public string ReturnCode { get; private set; }

        /// <summary>
        /// 生成新的验证码并返回其PNG图片流
        /// </summary>
        public Stream CreateCheckCodeImage()
        {
            ReturnCode = CreateCode();

            const int charWidth = 16;
            const int height = 24;
            // Each character gets a 16-pixel cell plus 4 pixels of margin on each side, so a
            // length of 4 gives 4*16+8 = 72 by 24 pixels.
            int width = _length * charWidth + 8;
            var visual = new DrawingVisual();
            using (DrawingContext context = visual.RenderOpen())
            {
                context.DrawRectangle(Brushes.White, null, new Rect(0, 0, width, height));
                for (int i = 0; i < ReturnCode.Length; i++)
                {
                    var text = new FormattedText(ReturnCode[i].ToString(), CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
                        new Typeface("Arial"), 18, Brushes.Black);
                    // Glyph i starts at x = 4 + 16*i and at a random y of 0 to 3, so the
                    // characters sit slightly out of line.
                    context.DrawText(text, new Point(4 + i * charWidth, _random.Next(0, 4)));
                }
                for (int i = 0; i < 3; i++)
                {
                    context.DrawLine(new Pen(Brushes.Gray, 1),
                        new Point(_random.Next(width), _random.Next(height)), new Point(_random.Next(width), _random.Next(height)));
                }
            }

            // Rendered at 96 DPI, so one device-independent unit is one pixel and the bitmap
            // matches the drawn size.
            var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            var stream = new MemoryStream();
            encoder.Save(stream);
            // Rewound so the caller reads the PNG from the start; the returned stream belongs to
            // the caller.
            stream.Position = 0;
            return stream;
        }

        private string CreateCode()
        {
            string chars;
            switch (_type)
            {
                case CodeType.Characters:
                    chars = LetterChars;
                    break;
                case CodeType.NumbersAndCharacters:
                    chars = NumberChars + LetterChars;
                    break;
                // Numbers, and any other value, fall back to digits only.
                default:
                    chars = NumberChars;
                    break;
            }
            var code = new StringBuilder(_length);
            for (int i = 0; i < _length; i++)
            {
                // Each position draws independently, so characters can repeat;
                // NumbersAndCharacters picks from 10 + 24 = 34 characters.
                code.Append(chars[_random.Next(chars.Length)]);
            }
            return code.ToString();
        }
    }
}
