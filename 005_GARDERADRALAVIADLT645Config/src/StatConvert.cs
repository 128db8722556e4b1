/*
 * Converts a status parameter whose display value is a string of '0' and '1' characters, one per
 * bit, lowest bit first. Decoding turns raw bytes into an integer through ConvertHelper, as BCD
 * when NeedBcd is set, and spreads its bits into that string. Encoding packs the string back into
 * an integer and then into source.Length bytes.
 */
using System.Collections.Generic;
using System.Linq;
using GARDERA.DRALAVIA.EasyConfig;

namespace GARDERA.DRALAVIA.DLT645Config
{
    public class StatConvert : IDeviceConvert<StatDataParam>
    {
        private StatConvert() { }

        /// <summary>
        /// Created once when the type initialises and returned by every GetInstance call; the class
        /// has no other fields.
        /// </summary>
        private static readonly StatConvert _instance = new StatConvert();

        public static StatConvert GetInstance()
        {
            return _instance;
        }

        /// <summary>
        /// Names the new StateConfig after the last URI segment and copies the bit-function map
        /// entry by entry.
        /// </summary>
        public ParameterConfig ConvertDeviceToDisplay(StatDataParam source)
        {
            StateConfig dest = new StateConfig(source.Uri);
            dest.Name = source.Uri.Segments[source.Uri.Segments.Length - 1];
            dest.Value = source.DispValue;
            dest.DefaultValue = source.DefaultValue;
            dest.Authority = source.Authority;
            dest.StateOnDesc = source.StateOnDesc;
            dest.StateOffDesc = source.StateOffDesc;
            foreach (KeyValuePair<long, string> kvPair in source.BitFunction)
            {
                dest.BitFunction.Add(kvPair.Key, kvPair.Value);
            }
            dest.Remark = source.Remark;
            return dest;
        }

        public void ConvertDeviceToDisplay(StatDataParam source, ParameterConfig dest)
        {
            dest.Value = source.DispValue;
        }

        /// <summary>
        /// source must be a StateConfig; any other type makes the as-cast null, and the next line
        /// then throws.
        /// </summary>
        public void ConvertDisplayValueToDevice(ParameterConfig source, StatDataParam dest)
        {
            StateConfig stateConfig = source as StateConfig;
            dest.DispValue = stateConfig.Value;
        }

        public void SetDeviceRawData(StatDataParam source,byte[] rawBytes)
        {
            long intVal = ConvertHelper.ParseIntVal(rawBytes, source.NeedBcd);
            // The bit count comes from the current DispValue length, so DispValue must already
            // have the right width. Example: width 4 and intVal 6 give "0110" (bit 0 is 0, bits 1
            // and 2 are 1, bit 3 is 0).
            int len = source.DispValue.Length;
            source.DispValue = "";
            for (int i = 0; i < len; i++)
            {
                source.DispValue += (intVal >> i & 1) == 0 ? "0" : "1";
            }
        }

        public byte[] GetDeviceRawData(StatDataParam source)
        {
            long intVal=0;
            for (int i = 0; i < source.DispValue.Length; i++)
            {
                int bitVal = int.Parse(source.DispValue.ElementAt<char>(i).ToString());
                // Clears bit i, then sets it from the digit, so "0110" packs back to 6.
                intVal = (intVal & ~(1 << i)) ^ (bitVal << i);
            }
            return ConvertHelper.GenerateIntArray(intVal, source.Length, source.NeedBcd);
        }
    }
}
