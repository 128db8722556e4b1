// Stand-in data (the real device can't be had): fills a ModbusSlave with what a device of the sample
// support package's model (006_GARDERADRALAVIAEasyConfig/SupportPackage/PMC-53A_Modbus) holds: its
// device-information block at 9800 and 60200, the setup area at 6000, the command coils of the
// Control and Session regions (the relay at 9601, which the command coil 9602 opens), the role
// register read at log-in, the user registers, the user table (four slots of role, name and password
// from 9900, the first holding "admin") and the files of the Customization config (characters in
// file 1, logic charts in files 10 and 11, clearing in 20).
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
            foreach (ushort coil in new ushort[] { 9600, 9601, 9602, 9700, 9701, 9702, 9703, 9704, 9705, 9706 })
            {
                slave.Coils[coil] = false;
            }
            slave.CoilWritten += (address, on) =>
            {
                if (address == 9602 && on)
                {
                    slave.Coils[9601] = false;
                }
            };
            for (int address = 9710; address < 9738; address++)
            {
                slave.HoldingRegisters[(ushort)address] = 0;
            }
            for (int address = 9900; address < 9900 + 4 * 17; address++)
            {
                slave.HoldingRegisters[(ushort)address] = 0;
            }
            slave.HoldingRegisters[9710] = role;
            slave.HoldingRegisters[9711] = 1;
            slave.HoldingRegisters[9900] = 1;
            StoreText(slave, 9901, "admin");
            StoreText(slave, 9909, "Admin#2024");
            // The characters (FontDataInfo.xml) go to file 1, which the slave holds already. The
            // logic chart files (LogicDataInfo.xml) start cleared.
            slave.Files[10] = ClearedLogicChart();
            slave.Files[11] = ClearedLogicChart();
            slave.Files[20] = new ushort[200];
            return slave;
        }

        /// <summary>
        /// A cleared chart file of 155 words: the package's fixed header (which the program never
        /// writes, its writes start at the fourth word) in device words, zeros, and in the last word
        /// the CRC of the bytes before it, low byte first.
        /// </summary>
        public static ushort[] ClearedLogicChart()
        {
            var chart = new ushort[155];
            new ushort[] { 0x4D50, 0x4C43, 0x0100 }.CopyTo(chart, 0);
            var bytes = new byte[308];
            for (int i = 0; i < 154; i++)
            {
                bytes[2 * i] = (byte)(chart[i] >> 8);
                bytes[2 * i + 1] = (byte)chart[i];
            }
            byte[] crc = ModbusSlave.Crc(bytes);
            chart[154] = (ushort)(crc[0] << 8 | crc[1]);
            return chart;
        }

        /// <summary>Two characters a register, the first in the high byte.</summary>
        public static void StoreText(ModbusSlave slave, int address, string text)
        {
            for (int i = 0; i < text.Length; i += 2)
            {
                slave.HoldingRegisters[(ushort)(address + i / 2)] = (ushort)(text[i] << 8 | (i + 1 < text.Length ? text[i + 1] : 0));
            }
        }
    }
}
