using System;
using System.Globalization;

namespace GARDERA.ZENRIREX.Modbus
{
    /// <summary>
    /// Represents a Modbus exception response sent by a slave.
    /// </summary>
    [Serializable]
    public class SlaveException : Exception
    {
        public SlaveException(byte slaveAddress, byte functionCode, byte slaveExceptionCode)
            : base(string.Format(CultureInfo.InvariantCulture,
                "Exception response from slave {0}: function code {1}, exception code {2}.",
                slaveAddress, functionCode, slaveExceptionCode))
        {
            SlaveAddress = slaveAddress;
            FunctionCode = functionCode;
            SlaveExceptionCode = slaveExceptionCode;
        }

        protected SlaveException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Gets the address of the slave that answered.
        /// </summary>
        public byte SlaveAddress { get; private set; }

        /// <summary>
        /// Gets the function code of the response, with its high bit set (for example 0x83).
        /// </summary>
        public byte FunctionCode { get; private set; }

        /// <summary>
        /// Gets the exception code (for example 2, illegal data address).
        /// </summary>
        public byte SlaveExceptionCode { get; private set; }
    }
}
