namespace GARDERA.DRALAVIA.EasyConfig
{
    using System;

    using CETIASP = GARDERA.ZENRIREX.Modbus;
    using CETIASPFH = GARDERA.ZENRIREX.FixedHeaderModbus;

    /// <summary>
    ///     The exception that occurred during Modbus communication.
    /// </summary>
    public class ModbusException : Exception
    {
        #region Properties

        /// <summary>
        ///     Gets the modbus exception code.
        /// </summary>
        public byte ExceptionCode { get; private set; }

        #endregion

        #region Constructors & Destructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="ModbusException" /> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        private ModbusException(string message)
            : base(message)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="ModbusException" /> class.
        /// </summary>
        /// <param name="exception">The ZENRIREX.Modbus.SlaveException instance.</param>
        public ModbusException(CETIASP.SlaveException exception)
            : this(BuildModbusSlaveExceptionMessage(exception.SlaveAddress, exception.SlaveExceptionCode,
                exception.FunctionCode))
        {
            // The code comes from the library's slave exception, so callers can react to a
            // specific Modbus fault code and not only to the message text.
            this.ExceptionCode = exception.SlaveExceptionCode;
        }

        /// <summary>
        /// Same as the constructor above, but for slave exceptions raised by the fixed-header
        /// Modbus variant, so both protocols surface as one exception type.
        /// </summary>
        public ModbusException(CETIASPFH.SlaveException exception)
            : this(BuildModbusSlaveExceptionMessage(exception.SlaveAddress, exception.SlaveExceptionCode,
                exception.FunctionCode))
        {
            this.ExceptionCode = exception.SlaveExceptionCode;
        }

        private static string BuildModbusSlaveExceptionMessage(byte slaveAddress, byte slaveExceptionCode,
            byte functionCode)
        {
            var detail = string.Format(Properties.Resources.Exception_ModbusFaultDetail, slaveAddress,
                slaveExceptionCode);

            // An exception response carries the request function code with its high bit set, so
            // subtracting 0x80 recovers the original code; for example 0x83 gives 0x03, a register
            // read.
            switch (functionCode - 0x80)
            {
                case 0x03:
                case 0x46:
                    return string.Format(Properties.Resources.FailToReadRegisters, detail);
                case 0x05:
                case 0x10:
                case 0x47:
                    return string.Format(Properties.Resources.FailToWriteRegisters, detail);
                case 0x14:
                    return string.Format(Properties.Resources.FailToReadFile, detail);
                default:
                    // Any function code not listed, including one without the high bit set, falls
                    // back to the generic command-failure message.
                    return string.Format(Properties.Resources.FailToExecuteModbusCommand, detail);
            }
        }

        #endregion
    }
}
