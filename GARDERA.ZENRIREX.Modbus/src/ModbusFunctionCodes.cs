namespace GARDERA.ZENRIREX.Modbus
{
    /// <summary>
    /// The function codes the master sends; 0x46 and 0x47 are the vendor codes for the extended
    /// ("secret") registers.
    /// </summary>
    internal static class ModbusFunctionCodes
    {
        public const byte ReadHoldingRegisters = 0x03;
        public const byte WriteSingleCoil = 0x05;
        public const byte WriteMultipleRegisters = 0x10;
        public const byte ReadFileRecord = 0x14;
        public const byte WriteFileRecord = 0x15;
        public const byte ReadExtendRegisters = 0x46;
        public const byte WriteExtendRegisters = 0x47;

        /// <summary>
        /// Reference type of a file record sub-request.
        /// </summary>
        public const byte FileRecordReferenceType = 0x06;
    }
}
