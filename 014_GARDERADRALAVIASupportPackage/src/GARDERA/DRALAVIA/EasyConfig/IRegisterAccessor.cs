/*
 * Declares an accessor that reads and sets named properties of registers addressed by string id,
 * whole or one byte at a time, and moves raw 16-bit words to and from the device.
 */
using System;
using System.Collections.Generic;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 寄存器访问接口
    /// </summary>
    public interface IRegisterAccessor
    {
        string PackageId { get; }

        object GetRegProperty(string regId, string propertyName, bool readFromDev = false);

        object GetRegByteProperty(string regId, string propertyName, int byteIndex, bool readFromDev = false);

        void SetRegProperty(string regId, string propertyName, object value);

        void SetRegByteProperty(string regId, string propertyName, int byteIndex, object value);

        UInt16[] ReadFromDev(string regId, UInt16 quantity);

        void WriteToDev(IList<string> regIds);
    }
}
