/*
 * Stands in for IRegisterAccessor with an in-memory dictionary. Property reads and writes share
 * one "regId|propertyName" key, byte reads shift the stored value, device reads return zeros, and
 * each device write records a copy of its register list.
 */
using System;
using System.Collections.Generic;
using GARDERA.DRALAVIA.EasyConfig;

namespace SupportPackage.Tests
{
    /// <summary>
    /// Register values kept in memory, keyed "Region.Name|Property"; writes to the device are recorded.
    /// </summary>
    internal sealed class RegisterAccessorDouble : IRegisterAccessor
    {
        public readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        /// <summary>
        /// One entry per WriteToDev call, kept in call order.
        /// </summary>
        public readonly List<IList<string>> Written = new List<IList<string>>();

        public RegisterAccessorDouble(string packageId)
        {
            PackageId = packageId;
        }

        public string PackageId { get; private set; }

        public object GetRegProperty(string regId, string propertyName, bool readFromDev = false)
        {
            object value;
            // A key never set yields null rather than throwing.
            return Values.TryGetValue(regId + "|" + propertyName, out value) ? value : null;
        }

        public object GetRegByteProperty(string regId, string propertyName, int byteIndex, bool readFromDev = false)
        {
            object value = GetRegProperty(regId, propertyName);
            // The byte index picks 8 bits. For example, 0x1234 with byteIndex 1 shifts right by 8
            // and masks to 0x12.
            return value == null ? null : (object)((Convert.ToInt64(value) >> (8 * byteIndex)) & 0xFF);
        }

        public void SetRegProperty(string regId, string propertyName, object value)
        {
            Values[regId + "|" + propertyName] = value;
        }

        public void SetRegByteProperty(string regId, string propertyName, int byteIndex, object value)
        {
            throw new NotSupportedException();
        }

        public ushort[] ReadFromDev(string regId, ushort quantity)
        {
            // Returns quantity zeros without touching any device.
            return new ushort[quantity];
        }

        public void WriteToDev(IList<string> regIds)
        {
            // Copies the list, so later changes by the caller leave the recorded entry unchanged.
            Written.Add(new List<string>(regIds));
        }
    }
}
