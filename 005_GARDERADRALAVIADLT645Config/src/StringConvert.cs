/*
 * Converts a text parameter between device bytes and display text according to its Encoding,
 * "ASCII" or "Hex". Device bytes are in the reverse of display order, so both directions reverse
 * the array. Encoding pads to source.Length before reversing. For any other Encoding value,
 * decoding leaves DispValue unchanged and encoding returns a zero-filled array.
 */
using System;
using System.Linq;
using GARDERA.DRALAVIA.EasyConfig;
using System.Text;

namespace GARDERA.DRALAVIA.DLT645Config
{
    public class StringConvert:IDeviceConvert<StringDataParam>
    {
        private StringConvert() { }

        private static readonly StringConvert _instance = new StringConvert();

        public static StringConvert GetInstance()
        {
            return _instance;
        }

        public ParameterConfig ConvertDeviceToDisplay(StringDataParam source)
        {
            StringConfig dest = new StringConfig(source.Uri);
            dest.MaxLen = source.MaxLen;
            dest.Encoding = source.Encoding;
            dest.Name = source.Uri.Segments[source.Uri.Segments.Length - 1];
            dest.Value = source.DispValue;
            dest.DefaultValue = source.DefaultValue;
            dest.Authority = source.Authority;
            dest.Remark = source.Remark;
            dest.ValidCharacters = source.ValidCharacters;
            return dest;
        }

        public void ConvertDeviceToDisplay(StringDataParam source, ParameterConfig dest)
        {
            dest.Value = source.DispValue;
        }

        public void ConvertDisplayValueToDevice(ParameterConfig source, StringDataParam dest)
        {
            StringConfig stringConfig = source as StringConfig;
            dest.DispValue = stringConfig.Value;
        }

        public void SetDeviceRawData(StringDataParam source, byte[] rawBytes)
        {
            if (source.Encoding == "ASCII")
            {
                // The bytes are reversed before decoding, then surrounding whitespace and NUL
                // padding characters are trimmed from the text.
                source.DispValue = Encoding.ASCII.GetString(rawBytes.Reverse().ToArray()).Trim().Trim(new char[] {'\0'});
            }
            else if (source.Encoding == "Hex")
            {
                // Produces uppercase hex pairs with no separators; for example, bytes {0x34, 0x12}
                // become "1234".
                source.DispValue = BitConverter.ToString(rawBytes.Reverse().ToArray()).Replace("-", string.Empty);
            }
        }

        public byte[] GetDeviceRawData(StringDataParam source)
        {
            // Zero-filled buffer of the device width. Text shorter than Length leaves trailing
            // zeros, which come first after the reversal. Array.Copy throws if the encoded text is
            // longer than Length.
            byte[] rawBytes = new byte[source.Length];
            if (source.Encoding == "ASCII")
            {
                byte[] bytes=Encoding.ASCII.GetBytes(source.DispValue);
                Array.Copy(bytes, rawBytes, bytes.Length);
                // Example: Length 4 and "AB" fill {0x41, 0x42, 0, 0}, which is returned as {0, 0,
                // 0x42, 0x41}.
                return rawBytes.Reverse().ToArray();
            }
            else if (source.Encoding == "Hex")
            {
                // Reads two characters at each even offset as one hex byte, so "1234" yields
                // {0x12, 0x34}. With Length 2 this is returned reversed as {0x34, 0x12}, which
                // SetDeviceRawData turns back into "1234".
                byte[] bytes=Enumerable.Range(0, source.DispValue.Length).Where(x => x % 2 == 0)
                    .Select(x => Convert.ToByte(source.DispValue.Substring(x, 2), 16)).ToArray();
                Array.Copy(bytes, rawBytes, bytes.Length);
                return rawBytes.Reverse().ToArray();
            }
            return rawBytes;
        }

        
    }
}
