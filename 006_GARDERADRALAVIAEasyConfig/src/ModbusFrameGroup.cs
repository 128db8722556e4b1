/*
 * Holds a described group of Modbus registers used over a long-lived connection, plus a circuit
 * tag and circuit address that are assigned separately after construction.
 */
using System.Collections.Generic;
using GARDERA.ZENRIREX.Modbus;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// Modbus长连接数据帧组
    /// </summary>
    public class ModbusFrameGroup
    {
        /// <summary>
        /// 组描述
        /// </summary>
        public string GroupDesc
        {
            get;
            set;
        }

        /// <summary>
        /// 寄存器列表
        /// </summary>
        public List<ModbusReg> Frames
        {
            get;
            set;
        }

        /// <summary>
        /// 多回路设备回路标识
        /// </summary>
        public string MultiCircuitType
        {
            get;
            set;
        }

        /// <summary>
        /// 多回路设备地址
        /// </summary>
        public long MultiCircuitAddress
        {
            get;
            set;
        }

        /// <summary>
        /// Only the description and register list are set here; the list reference is stored as
        /// given, so later changes by the caller show up in Frames, while MultiCircuitType stays
        /// null and MultiCircuitAddress zero until assigned.
        /// </summary>
        public ModbusFrameGroup(string desc, List<ModbusReg> regs)
        {
            GroupDesc = desc;
            Frames = regs;
        }
    }
}
