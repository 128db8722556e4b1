/*
 * Lets callers read and write ModbusReg objects through a register comm service. Lists of
 * registers are merged into fewer requests, and typed and string values are parsed or stored.
 */
using System.Collections.Generic;
using System.Text;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public class RegisterCommHelper
    {
        private readonly RegisterCommService _commService;

        public RegisterCommHelper(RegisterCommService service)
        {
            _commService = service;
        }

        public T ReadRegister<T>(ModbusReg reg)
        {
            _commService.ReadRegisters(reg);

            object value = reg.ParseRegData();
            // Convert.ChangeType turns the parsed value into T and throws if it cannot convert it,
            // for example a non-numeric string when T is int.
            return (T)System.Convert.ChangeType(value, typeof(T));
        }

        public void ReadRegisters(List<ModbusReg> regs)
        {
            // The registers are merged into fewer request objects. After the reads, FillInRegData
            // copies the merged data back into the registers the caller passed in.
            List<ModbusReg> mergeRegs = ModbusRegBuilder.MergeRegs(regs);

            for (int i = 0; i < mergeRegs.Count; i++)
            {
                _commService.ReadRegisters(mergeRegs[i]);
            }

            ModbusRegParser.FillInRegData(mergeRegs, regs);
        }

        public string ReadStringFromRegister(ModbusReg reg, Encoding encoding)
        {
            _commService.ReadRegisters(reg);

            return reg.ParseStringInReg(encoding);
        }

        public void WriteRegisters(List<ModbusReg> regs)
        {
            List<ModbusReg> mergeRegs = ModbusRegBuilder.MergeRegs(regs);
            // Each merged register is sent with one write call, in list order.
            for (int i = 0; i < mergeRegs.Count; i++)
            {
                WriteSingleRegister(mergeRegs[i]);
            }
        }

        public void WriteSingleRegister(ModbusReg reg)
        {
            _commService.WriteRegisters(reg);
        }

        public void WriteStringToRegister(ModbusReg reg, string value, Encoding encoding)
        {
            // The string is encoded into the register's data before the write, so Data still holds
            // the encoded value afterwards.
            reg.StoreString(value, encoding);

            WriteSingleRegister(reg);
        }
    }
}
