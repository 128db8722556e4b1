// Stand-in data (the real device can't be had): fills a ModbusSlave with what a device of the sample
// support package's model (006_GARDERADRALAVIAEasyConfig/SupportPackage/PMC-53A_Modbus) holds: its
// device-information block at 9800 and 60200, the setup area at 6000, the command coils of the
// Control and Session regions, and the role register read at log-in.
using System;

namespace ModbusDevice
{
    public static class SamplePackageModel
    {
        public const string Model = "PMC-53A";

        /// <param name="protocolVersion">10 times the package version: 13 is "V1.3".</param>
        /// <param name="role">The role id the device reports after log-in (1 administrator, 2 operator).</param>
        public static ModbusSlave Apply(ModbusSlave slave, string model = Model, ushort protocolVersion = 13, uint serialNumber = 12345678, ushort role = 1)
        {
            var block = new ushort[27];
            for (int i = 0; i < model.Length && i < 40; i++)
            {
                block[i / 2] |= (ushort)(i % 2 == 0 ? model[i] << 8 : model[i]);
            }
            block[20] = 10203;            // software version V1.02.03
            block[21] = protocolVersion;
            block[22] = 24;               // software date 24-01-15
            block[23] = 1;
            block[24] = 15;
            block[25] = (ushort)(serialNumber >> 16);
            block[26] = (ushort)serialNumber;
            for (int i = 0; i < block.Length; i++)
            {
                slave.HoldingRegisters[(ushort)(9800 + i)] = block[i];
                slave.HoldingRegisters[(ushort)(60200 + i)] = block[i];
            }
            for (int address = 6000; address < 6200; address++)
            {
                slave.HoldingRegisters[(ushort)address] = 0;
            }
            foreach (ushort coil in new ushort[] { 9600, 9601, 9700, 9701, 9702, 9703 })
            {
                slave.Coils[coil] = false;
            }
            slave.HoldingRegisters[9710] = role;
            return slave;
        }
    }
}
