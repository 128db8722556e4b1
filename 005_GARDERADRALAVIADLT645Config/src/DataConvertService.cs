/*
 * Routes each conversion request for a device parameter to the singleton converter for its
 * concrete DataParam subtype. It covers four directions: building or refreshing a display
 * ParameterConfig from device data, writing an edited display value back into a DataParam,
 * decoding raw device bytes into a parameter, and encoding a parameter back to bytes. Each method
 * tests the types with `is` in the same fixed order and stops at the first match. A subtype that
 * also passes an earlier check would therefore go to that earlier converter. A null or
 * unrecognised parameter fails every test and gives null or no change.
 */
using GARDERA.DRALAVIA.EasyConfig;

namespace GARDERA.DRALAVIA.DLT645Config
{
    /// <summary>
    /// Static facade with no state of its own; converters are reached only through their
    /// GetInstance methods, so callers never construct them.
    /// </summary>
    public class DataConvertService
    {
        /// <summary>
        /// Creates a fresh display configuration by delegating to the matching converter's
        /// one-argument ConvertDeviceToDisplay. The concrete ParameterConfig subtype depends on the
        /// converter; for example, a StatDataParam yields the StateConfig built by StatConvert.
        /// </summary>
        public static ParameterConfig ConvertDeviceToDisplay(DataParam source)
        {
            // `is` is false for null, so a null source skips every branch and reaches the final
            // return null.
            if (source is NumericalDataParam)
            {
                return NumericalConvert.GetInstance().ConvertDeviceToDisplay(source as NumericalDataParam);
            }
            else if (source is EnumerableDataParam)
            {
                return EnumerableConvert.GetInstance().ConvertDeviceToDisplay(source as EnumerableDataParam);
            }
            else if (source is ByteGroupDataParam)
            {
                return ByteGroupConvert.GetInstance().ConvertDeviceToDisplay(source as ByteGroupDataParam);
            }
            else if (source is BitGroupDataParam)
            {
                return BitGroupConvert.GetInstance().ConvertDeviceToDisplay(source as BitGroupDataParam);
            }
            else if (source is EnumerableGroupDataParam)
            {
                return EnumerableGroupConvert.GetInstance().ConvertDeviceToDisplay(source as EnumerableGroupDataParam);
            }
            else if (source is StatDataParam)
            {
                return StatConvert.GetInstance().ConvertDeviceToDisplay(source as StatDataParam);
            }
            else if (source is ByteMultiGroupDataParam)
            {
                return ByteMultiGroupConvert.GetInstance().ConvertDeviceToDisplay(source as ByteMultiGroupDataParam);
            }
            else if (source is StringDataParam)
            {
                return StringConvert.GetInstance().ConvertDeviceToDisplay(source as StringDataParam);
            }
            // Reached for null and for any DataParam subtype not listed above, including
            // PlainDataParam, so callers must be ready for a null result.
            return null;
        }

        /// <summary>
        /// Refreshes an existing display configuration in place instead of building a new one. The
        /// stat and string converters update only dest.Value and leave the other display settings
        /// as they were. Nothing happens when source matches no listed type.
        /// </summary>
        public static void ConvertDeviceToDisplay(DataParam source,ParameterConfig dest)
        {
            // Each branch returns right after delegating, so only one converter runs for a given
            // parameter.
            if (source is NumericalDataParam)
            {
                NumericalConvert.GetInstance().ConvertDeviceToDisplay(source as NumericalDataParam,dest);
                return;
            }
            else if (source is EnumerableDataParam)
            {
                EnumerableConvert.GetInstance().ConvertDeviceToDisplay(source as EnumerableDataParam,dest);
                return;
            }
            else if (source is ByteGroupDataParam)
            {
                ByteGroupConvert.GetInstance().ConvertDeviceToDisplay(source as ByteGroupDataParam,dest);
                return;
            }
            else if (source is BitGroupDataParam)
            {
                BitGroupConvert.GetInstance().ConvertDeviceToDisplay(source as BitGroupDataParam,dest);
                return;
            }
            else if (source is EnumerableGroupDataParam)
            {
                EnumerableGroupConvert.GetInstance().ConvertDeviceToDisplay(source as EnumerableGroupDataParam,dest);
                return;
            }
            else if (source is StatDataParam)
            {
                StatConvert.GetInstance().ConvertDeviceToDisplay(source as StatDataParam,dest);
                return;
            }
            else if (source is ByteMultiGroupDataParam)
            {
                ByteMultiGroupConvert.GetInstance().ConvertDeviceToDisplay(source as ByteMultiGroupDataParam,dest);
                return;
            }
            else if (source is StringDataParam)
            {
                StringConvert.GetInstance().ConvertDeviceToDisplay(source as StringDataParam,dest);
                return;
            }
        }

        /// <summary>
        /// Writes an edited display value back into the device parameter. Unlike the other methods,
        /// it picks the converter by the type of dest, not source. The ParameterConfig passed in
        /// must be the kind that converter expects; StatConvert, for example, reads it as a
        /// StateConfig.
        /// </summary>
        public static void ConvertDisplayValueToDevice(ParameterConfig source,DataParam dest)
        {
            if (dest is NumericalDataParam)
            {
                NumericalConvert.GetInstance().ConvertDisplayValueToDevice(source, dest as NumericalDataParam);
                return;
            }
            else if (dest is EnumerableDataParam)
            {
                EnumerableConvert.GetInstance().ConvertDisplayValueToDevice(source, dest as EnumerableDataParam);
                return;
            }
            else if (dest is ByteGroupDataParam)
            {
                ByteGroupConvert.GetInstance().ConvertDisplayValueToDevice(source, dest as ByteGroupDataParam);
                return;
            }
            else if (dest is BitGroupDataParam)
            {
                BitGroupConvert.GetInstance().ConvertDisplayValueToDevice(source, dest as BitGroupDataParam);
                return;
            }
            else if (dest is EnumerableGroupDataParam)
            {
                EnumerableGroupConvert.GetInstance().ConvertDisplayValueToDevice(source, dest as EnumerableGroupDataParam);
                return;
            }
            else if (dest is StatDataParam)
            {
                // The stat and string converters copy only the Value text across; packing that
                // text into bytes happens later, in GetDeviceRawData.
                StatConvert.GetInstance().ConvertDisplayValueToDevice(source, dest as StatDataParam);
                return;
            }
            else if (dest is ByteMultiGroupDataParam)
            {
                ByteMultiGroupConvert.GetInstance().ConvertDisplayValueToDevice(source, dest as ByteMultiGroupDataParam);
                return;
            }
            else if (dest is StringDataParam)
            {
                StringConvert.GetInstance().ConvertDisplayValueToDevice(source, dest as StringDataParam);
                return;
            }
        }

        /// <summary>
        /// Decodes bytes read from the device into the parameter's stored value. This is the only
        /// method here with a PlainDataParam branch, which assigns the byte array directly as the
        /// value with no conversion.
        /// </summary>
        public static void SetDeviceRawData(DataParam source,byte[] rawBytes)
        {
            if (source is NumericalDataParam)
            {
                NumericalConvert.GetInstance().SetDeviceRawData(source as NumericalDataParam,rawBytes);
                return;
            }
            else if (source is EnumerableDataParam)
            {
                EnumerableConvert.GetInstance().SetDeviceRawData(source as EnumerableDataParam, rawBytes);
                return;
            }
            else if (source is ByteGroupDataParam)
            {
                ByteGroupConvert.GetInstance().SetDeviceRawData(source as ByteGroupDataParam, rawBytes);
                return;
            }
            else if (source is BitGroupDataParam)
            {
                BitGroupConvert.GetInstance().SetDeviceRawData(source as BitGroupDataParam, rawBytes);
                return;
            }
            else if (source is EnumerableGroupDataParam)
            {
                EnumerableGroupConvert.GetInstance().SetDeviceRawData(source as EnumerableGroupDataParam, rawBytes);
                return;
            }
            else if (source is StatDataParam)
            {
                StatConvert.GetInstance().SetDeviceRawData(source as StatDataParam, rawBytes);
                return;
            }
            else if (source is ByteMultiGroupDataParam)
            {
                ByteMultiGroupConvert.GetInstance().SetDeviceRawData(source as ByteMultiGroupDataParam, rawBytes);
                return;
            }
            else if (source is StringDataParam)
            {
                // For StringDataParam, the byte order and text format depend on its Encoding
                // setting, handled in StringConvert.
                StringConvert.GetInstance().SetDeviceRawData(source as StringDataParam,rawBytes);
                return;
            }
            else if (source is PlainDataParam)
            {
                ((PlainDataParam) source).Value = rawBytes;
                return;
            }
        }

        /// <summary>
        /// Encodes the parameter into bytes for the device, the reverse of SetDeviceRawData. It has
        /// no PlainDataParam branch, so such a parameter yields null, as do null and any other
        /// unlisted type.
        /// </summary>
        public static byte[] GetDeviceRawData(DataParam source)
        {
            if (source is NumericalDataParam)
            {
                return NumericalConvert.GetInstance().GetDeviceRawData(source as NumericalDataParam);
            }
            else if (source is EnumerableDataParam)
            {
                return EnumerableConvert.GetInstance().GetDeviceRawData(source as EnumerableDataParam);
            }
            else if (source is ByteGroupDataParam)
            {
                return ByteGroupConvert.GetInstance().GetDeviceRawData(source as ByteGroupDataParam);
            }
            else if (source is BitGroupDataParam)
            {
                return BitGroupConvert.GetInstance().GetDeviceRawData(source as BitGroupDataParam);
            }
            else if (source is EnumerableGroupDataParam)
            {
                return EnumerableGroupConvert.GetInstance().GetDeviceRawData(source as EnumerableGroupDataParam);
            }
            else if (source is StatDataParam)
            {
                return StatConvert.GetInstance().GetDeviceRawData(source as StatDataParam);
            }
            else if (source is ByteMultiGroupDataParam)
            {
                return ByteMultiGroupConvert.GetInstance().GetDeviceRawData(source as ByteMultiGroupDataParam);
            }
            else if (source is StringDataParam)
            {
                return StringConvert.GetInstance().GetDeviceRawData(source as StringDataParam);
            }
            // Callers must check for null before writing the result to the device.
            return null;
        }
    }
}
