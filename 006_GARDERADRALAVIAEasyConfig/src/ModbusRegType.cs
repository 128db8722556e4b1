/*
 * Sorts Modbus registers into the four kinds named below.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// Modbus寄存器类型
    /// </summary>
    public enum ModbusRegType
    {
        Normal,
        Secret,
        Coil,
        File
    }
}
