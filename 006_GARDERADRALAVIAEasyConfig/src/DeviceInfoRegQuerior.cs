/*
 * Turns device identity registers, read over a communication service, into model, protocol,
 * software and serial-number strings. The default path reads one block starting at register 9800,
 * retrying at 60200 on any exception. It decodes fixed positions: 20 registers of model text, the
 * software version at 20, the protocol version at 21, a three-register date at 22 and a
 * two-register serial at 25. The query-based overloads instead read the registers named by a
 * DeviceQueryInfo and run the same parsers on each register's own data. Subclasses reuse the
 * protected reader and parsers with other block layouts.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Threading;

using GARDERA.DRALAVIA.DLT645Config;
using GARDERA.ZENRIREX.Modbus;


namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// Translate registers to device information
    /// </summary>
    internal class DeviceInfoRegQuerior : DeviceInfoQuerior
    {
        /// <summary>
        /// 通讯服务实例
        /// </summary>
        private readonly CommService _service;

        /// <summary>
        /// The service is used for every read and is also stored in each filled DeviceInfo as its
        /// DevCommService.
        /// </summary>
        public DeviceInfoRegQuerior(CommService service)
        {
            _service = service;
        }

        /// <summary>
        /// 获取设备信息
        /// </summary>
        /// <param name="model">设备型号信息</param>
        /// <param name="deviceInfo">其他设备信息</param>
        /// <param name="token">取消标记</param>
        public override void ObtainDeviceInfo(DeviceModel model, DeviceInfo deviceInfo, CancellationToken token)
        {
            // One read of the default 27 registers covers every field, so the serial number is
            // taken from index 25 of the same buffer.
            var readBuffer = ReadDefaultDeviceInfoReg(token);
            ObtainModelInfo(readBuffer, model);
            ObtainDeviceCommSericeAndSoftwareInfo(readBuffer, deviceInfo);
            deviceInfo.SerialNumber = ParseSerialNumber(readBuffer, 25);
        }

        /// <summary>
        /// 获取设备信息
        /// </summary>
        /// <param name="model">设备型号信息</param>
        /// <param name="deviceInfo">其他设备信息</param>
        /// <param name="queryInfo">查询指定</param>
        public override void ObtainDeviceInfo(DeviceModel model, DeviceInfo deviceInfo, DeviceQueryInfo queryInfo)
        {
            //Read from device
            var readRegs = new List<ModbusReg>
            {
                queryInfo.Model,
                queryInfo.ProtocolVersion,
                queryInfo.SoftwareVersion,
                queryInfo.SoftwareDate,
                queryInfo.SerialNumber
            };
            // The five requested registers are read through the list MergeRegs returns, with one
            // ReadRegisters call per entry. FillInRegData then hands the values back to the
            // original five, whose Data the parsers below use.
            var mergedRegs = ModbusRegBuilder.MergeRegs(readRegs);
            for (int i = 0; i < mergedRegs.Count; i++)
                _service.RegCommService.ReadRegisters(mergedRegs[i]);

            ModbusRegParser.FillInRegData(mergedRegs, readRegs);

            //DeviceModel
            var data = queryInfo.Model.Data.ToArray();
            // The model text spans the whole Model register data, two characters per register,
            // instead of the fixed 20 registers of the default layout.
            model.Model = ParseModel(data, 0, (ushort)data.Length);
            // The protocol comes from the service's communication type, not from anything read
            // from the device.
            model.Protocol = ObtainProtocolType(_service.CommunicationType);

            //DeviceProtocolVersion
            var dataProtocolVersion = queryInfo.ProtocolVersion.Data.ToArray();
            model.ProtocolVersion = ParseProtocolVersion(dataProtocolVersion, 0);

            //DeviceInfo
            deviceInfo.DevCommService = _service;

            var dataSoftwareVersion = queryInfo.SoftwareVersion.Data.ToArray();
            deviceInfo.SoftwareVersion = ParseSoftwareVersion(dataSoftwareVersion, 0);

            var dataSoftwareDate = queryInfo.SoftwareDate.Data.ToArray();
            deviceInfo.SoftwareDate = ParseSoftwareDate(dataSoftwareDate, 0);
            
            var dataSerialNumber = queryInfo.SerialNumber.Data.ToArray();
            deviceInfo.SerialNumber = ParseSerialNumber(dataSerialNumber, 0);
        }

        #region 获取设备型号和骨干软件相关信息

        /// <summary>
        /// 获取设备型号
        /// </summary>
        /// <param name="model">设备型号信息</param>
        public override void ObtainModelInfo(DeviceModel model)
        {
            // 22 registers are enough here because the model (0–19) and the protocol version (21)
            // both lie within them.
            var readBuffer = ReadDefaultDeviceInfoReg(CancellationToken.None, 0, 22);
            ObtainModelInfo(readBuffer, model);
        }

        /// <summary>
        /// 获取骨干软件信息
        /// </summary>
        /// <param name="deviceInfo">其他设备信息</param>
        /// <param name="queryInfo">查询指定</param>
        public override void ObtainDeviceInfo(DeviceInfo deviceInfo, DeviceQueryInfo queryInfo)
        {
            //Read from device
            var readRegs = new List<ModbusReg>
            {
                queryInfo.SoftwareVersion,
                queryInfo.SoftwareDate,
                queryInfo.SerialNumber
            };
            // Same read-and-fill sequence as the full query overload, limited to the software and
            // serial registers; the model fields are left untouched.
            var mergedRegs = ModbusRegBuilder.MergeRegs(readRegs);
            for (int i = 0; i < mergedRegs.Count; i++)
                _service.RegCommService.ReadRegisters(mergedRegs[i]);

            ModbusRegParser.FillInRegData(mergedRegs, readRegs);

            //DeviceInfo
            deviceInfo.DevCommService = _service;

            var dataSoftwareVersion = queryInfo.SoftwareVersion.Data.ToArray();
            deviceInfo.SoftwareVersion = ParseSoftwareVersion(dataSoftwareVersion, 0);

            var dataSoftwareDate = queryInfo.SoftwareDate.Data.ToArray();
            deviceInfo.SoftwareDate = ParseSoftwareDate(dataSoftwareDate, 0);

            var dataSerialNumber = queryInfo.SerialNumber.Data.ToArray();
            deviceInfo.SerialNumber = ParseSerialNumber(dataSerialNumber, 0);
        }

        /// <summary>
        /// 获取设备序列号
        /// </summary>
        /// <param name="supportPackageId"></param>
        /// <param name="regInfo"></param>
        /// <param name="deviceInfo"></param>
        public override void ObtianDeviceSerialNumber(string supportPackageId, SerialNumberRegInfo regInfo, DeviceInfo deviceInfo)
        {
            // Reads exactly the registers that the serial-number description names, with no
            // fallback address.
            ushort[] readBuffer = _service.RegCommService.ReadRegisters(ModbusRegType.Normal, regInfo.StartAddress, regInfo.RegCount);

            //直接使用默认的技术移植解析脚本来解析序列号
            if (regInfo.RegCount == 2 && string.IsNullOrWhiteSpace(regInfo.ParserScriptName))
            {
                deviceInfo.SerialNumber = ParseSerialNumber(readBuffer, 0);
                return;
            }
            
            // Each register becomes two bytes, high byte first, so register 0x1234 yields 0x12
            // then 0x34 in the buffer passed to the script.
            byte[] scriptBuffer = new byte[readBuffer.Length * 2];
            for (int i = 0; i < readBuffer.Length; i++)
            {
                scriptBuffer[i * 2] = (byte)(readBuffer[i] / 256);
                scriptBuffer[i * 2 + 1] = (byte)(readBuffer[i] % 256);
            }

            //执行技术移植器中的脚本来解析序列号
            var svc = BusinessInstanceCreator.Instance<IDeviceSupportPackageBusiness>();
            // The string the script returns becomes the serial number as is; the package id and
            // script name are passed along with the bytes.
            deviceInfo.SerialNumber = svc.ExecuteParserScript(supportPackageId, regInfo.ParserScriptName, scriptBuffer);
        }

        /// <summary>
        /// 获取Mock设备信息（for test）
        /// </summary>
        /// <param name="model">设备型号信息</param>
        /// <param name="deviceInfo">其他设备信息</param>
        public void ObtainMockDeviceInfo(DeviceModel model, DeviceInfo deviceInfo)
        {
            // Fixed values for tests; no register is read, but the service is still attached as in
            // the real paths.
            model.Model = "PMC-53A";
            model.Protocol = "Modbus";
            model.ProtocolVersion = "V1.3";

            deviceInfo.DevCommService = _service;
            deviceInfo.SoftwareDate = "171216";
            deviceInfo.SoftwareVersion = "V1.0";
            deviceInfo.SerialNumber = "XXX";
        }

        /// <summary>
        /// 读取装置信息寄存器默认数据区
        /// </summary>
        protected ushort[] ReadDefaultDeviceInfoReg(CancellationToken token, ushort offset = 0, ushort readRegCount = 27)
        {
            // Any exception from the read at 9800 triggers one retry at 60200 with the same offset
            // and count. A cancellation raised by the first read is caught too, and the retry gets
            // the same token. An exception from the retry propagates to the caller.
            try
            {
                return _service.RegCommService.ReadRegisters(ModbusRegType.Normal, (ushort) (9800 + offset),
                    readRegCount, token);
            }
            catch (Exception)
            {
                return _service.RegCommService.ReadRegisters(ModbusRegType.Normal, (ushort)(60200 + offset),
                    readRegCount, token);
            }
        }

        /// <summary>
        /// Maps the link type to the protocol name stored in DeviceModel; the Modbus links and any
        /// type not listed all give "Modbus".
        /// </summary>
        private string ObtainProtocolType(CommType commType)
        {
            switch (commType)
            {
                case CommType.ModbusRtu:
                case CommType.ModbusTcp:
                case CommType.TcpRtu:
                case CommType.RemoteRtu:
                case CommType.SocketBridgeModbusTcp:
                case CommType.SocketBridgeRtu:
                case CommType.TcpRtuDevice:
                    return "Modbus";
                case CommType.DevModelInHeaderWithFixedAddrModbusTcp:
                case CommType.DevModelInHeaderWithFixedAddrModbusRtu:
                    return "FixedHeaderModbus";
                case CommType.Profibus:
                case CommType.ProfibusTcp:
                    return "Profibus";
                case CommType.QualatiaRtu:
                    return "QualatiaModbusRtu";
                case CommType.Dlt645TcpRtu:
                case CommType.Dlt645Rtu:
                case CommType.Dlt645RemoteRtu:
                    return "Dlt645";
                default:
                    return "Modbus";
            }
        }

        /// <summary>
        /// Decodes the model from registers 0–19 and the protocol version from register 21, so the
        /// buffer must hold at least 22 registers.
        /// </summary>
        [SuppressMessage("ReSharper", "ReplaceWithSingleAssignment.True")]
        protected void ObtainModelInfo(ushort[] readBuffer, DeviceModel model)
        {
            model.Model = ParseModel(readBuffer, 0, 20);
            model.Protocol = ObtainProtocolType(_service.CommunicationType);
            model.ProtocolVersion = ParseProtocolVersion(readBuffer, 21);
        }

        /// <summary>
        /// Besides attaching the service, reads the software version from register 20 and the date
        /// from registers 22–24, so the buffer needs at least 25 registers.
        /// </summary>
        protected void ObtainDeviceCommSericeAndSoftwareInfo(ushort[] readBuffer, DeviceInfo deviceInfo)
        {
            deviceInfo.DevCommService = _service;
            deviceInfo.SoftwareVersion = ParseSoftwareVersion(readBuffer, 20);
            deviceInfo.SoftwareDate = ParseSoftwareDate(readBuffer, 22);
        }

        private string ParseModel(ushort[] dataBuffer, ushort offset, ushort length)
        {
            var valueSb = new StringBuilder();
            
            // Each register holds two characters, high byte first. Zero bytes are dropped wherever
            // they occur and trailing spaces are trimmed, so registers 0x5043 and 0x0000 give
            // "PC".
            int byteCount = length * 2;
            for (int i = 0; i < byteCount; i++)
            {
                char charValue;
                if (i % 2 == 0)
                    charValue = (char)(dataBuffer[offset + i / 2] / 256);
                else
                    charValue = (char)(dataBuffer[offset + i / 2] % 256);

                if(charValue != 0)
                    valueSb.Append(charValue);
            }

            return valueSb.ToString().TrimEnd(new[] {' ' });
        }

        private string ParseProtocolVersion(ushort[] dataBuffer, ushort offset)
        {
            Debug.Assert(dataBuffer[offset] >= 0, "readBuffer[offset] >= 0");
            string protocolVersion = dataBuffer[offset].ToString();
            // A one-digit value is split by tens, so 5 gives "V0.5". Longer values put the first
            // digit before the dot and the rest after it, so 13 gives "V1.3" and 130 gives
            // "V1.30".
            if (protocolVersion.Length < 2)
            {
                return string.Format("V{0}.{1}",
                                                dataBuffer[offset] / 10,
                                                dataBuffer[offset] % 10);
            }
            return string.Format("V{0}.{1}",
                                                protocolVersion.Substring(0, 1),
                                                protocolVersion.Substring(1));
        }

        private string ParseSoftwareVersion(ushort[] dataBuffer, ushort offset)
        {
            // The register packs three decimal fields: 10203 gives "V1.02.03", with the middle and
            // last parts padded to two digits.
            return string.Format("V{0}.{1:D2}.{2:D2}",
                                dataBuffer[offset] / 10000,
                                dataBuffer[offset] / 100 % 100,
                                dataBuffer[offset] % 100);
        }

        private string ParseSoftwareDate(ushort[] dataBuffer, ushort offset)
        {
            // Three consecutive registers, each padded to two digits and joined, so 1, 2, 3 give
            // "010203"; a value above 99 adds more digits.
            return string.Format("{0:D2}{1:D2}{2:D2}",
                                    dataBuffer[offset],
                                    dataBuffer[offset + 1],
                                    dataBuffer[offset + 2]);
        }

        protected string ParseSerialNumber(ushort[] dataBuffer, ushort offset)
        {
            // The first register is the high word: 0x0001 and 0x0002 give 65538, printed
            // zero-padded to ten digits as "0000065538", a width that holds any 32-bit value.
            return string.Format("{0:D10}", ((uint)dataBuffer[offset] << 16) | dataBuffer[offset+1]);
        }

        #endregion
    }
}
