/*
 * ModbusRegister describes one writable register block of a device model: its code, address, size
 * in 16-bit registers, value type and scale. RegisterParam carries a value already converted to
 * words, ready to be written at a start address.
 */
namespace GARDERA.DRALAVIA.BatchMultyDownload
{
    public class ModbusRegister
    {
        public string RegisterCode { get; set; }
        public ushort Address { get; set; }
        public string Name { get; set; }
        public int RegisterCount { get; set; }
        public string RegisterType { get; set; }
        /// <summary>
        /// ValueCreator scales NUMERIC values by this only when it is above 0; with Mag 10, "1.5"
        /// is written as 15.
        /// </summary>
        public int Mag { get; set; }

    }

    public class RegisterParam
    {
        public string RegisterType { get; set; }
        public ushort StartAddress { get; set; }
        public ushort[] Data { get; set; }
    }
}
