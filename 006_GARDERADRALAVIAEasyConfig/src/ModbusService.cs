/*
 * Wraps a Modbus master so that register, extended-register, coil and file-record reads and writes
 * reach one device over whichever channel is handed in. A ConfigTransport overload must run first.
 * It creates the master with RTU or TCP framing depending on the channel, sets retries and
 * timeouts, and forwards each transferred packet to notification and logging. Read and write calls
 * on ModbusReg objects are dispatched by register kind, and file registers are split into chunks
 * that each become a separate file-record request. Every request goes through SendModbusCommand,
 * which runs it through the base SendCommand under a lock shared by all instances.
 */
using System.IO.Ports;
using System.Net.Sockets;
using System.Threading;
using GARDERA.ZENRIREX.Modbus;
using GARDERA.ZENRIREX.Modbus.Src.IO;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public class ModbusService : RegisterCommService
    {
        /// <summary>
        /// Static, so commands from every ModbusService instance are serialized, not only those of
        /// a single object.
        /// </summary>
        private static readonly object SendCommandLock = new object();

        /// <summary>
        /// Null until a ConfigTransport overload has run, and every read and write below uses it.
        /// </summary>
        private IModbusMaster _modbusMaster;

        public ModbusService(CommType commType, byte deviceId)
            : base(commType, deviceId)
        {
        }

        public override void ConfigTransport(SerialPort serialPort, CancellationToken token)
        {
            _modbusMaster = ModbusSerialMaster.CreateRtu(serialPort);

            ConfigTransport();
        }

        public override void ConfigTransport(TcpClient tcpClient)
        {
            // Plain TCP and the socket-bridge TCP comm types use Modbus TCP framing, while any
            // other comm type over the socket sends RTU frames through it.
            if (ModbusCommType == CommType.SocketBridgeModbusTcp || ModbusCommType == CommType.ModbusTcp)
            {
                _modbusMaster = ModbusTcpMaster.CreateTcp(tcpClient);
            }
            else
            {
                _modbusMaster = ModbusSerialMaster.CreateRtu(tcpClient);
            }

            ConfigTransport();
        }

        public override void ConfigTransport(RcMqttClient rcMqttClient)
        {
            _modbusMaster = ModbusSerialMaster.CreateRtu(rcMqttClient);

            // Uses the variant with a floor, so this channel never gets a timeout under 3000 ms
            // even when the app settings are lower.
            ConfigTransport(3000, 3000);
        }

        public override void ConfigTransport(MqttPqClient mqttPqClient)
        {
            _modbusMaster = ModbusTcpMaster.CreateTcp(mqttPqClient);

            ConfigTransport(3000, 3000);
        }

        public override void ConfigTransport(RcMqtt350Client rcMqtt350Client)
        {
            _modbusMaster = ModbusSerialMaster.CreateRtu(rcMqtt350Client);

            ConfigTransport(3000, 3000);
        }

        public override void ConfigTransport(QualatiaModbusRtuClient qualatiaModbusRtuClient)
        {
            _modbusMaster = ModbusSerialMaster.CreateRtu(qualatiaModbusRtuClient);

            ConfigTransport();
        }

        public override void ConfigTransport(CloudClient cloudClient)
        {
            _modbusMaster = ModbusTcpMaster.CreateTcp(cloudClient);

            ConfigTransport(3000, 3000);
        }

        /// <summary>
        /// Shared setup for channels that take the configured read and write timeouts unchanged.
        /// </summary>
        private void ConfigTransport()
        {
            _modbusMaster.Transport.Retries = 2;

            _modbusMaster.Transport.ReadTimeout = AppConfig.CommSettings.ReadTimeout;
            _modbusMaster.Transport.WriteTimeout = AppConfig.CommSettings.WriteTimeout;

            // Each transferred packet first raises the service's own notification with its
            // direction and is then logged.
            _modbusMaster.Transport.PacketsTransferred += (sender, arg) =>
            {
                NotifyPacketsTransferred(arg.TransDirection);

                LogPackets(arg.PacketMessage);
            };
        }

        /// <summary>
        /// Works like the parameterless setup, except that each timeout is raised to a floor. With
        /// ReadTimeout 1000 and minReadTimeout 3000 the transport gets 3000, and with 5000 it keeps
        /// 5000.
        /// </summary>
        private void ConfigTransport(int minReadTimeout,  int minWriteTimeout)
        {
            _modbusMaster.Transport.Retries = 2;

            _modbusMaster.Transport.ReadTimeout = AppConfig.CommSettings.ReadTimeout > minReadTimeout ? AppConfig.CommSettings.ReadTimeout : minReadTimeout;
            _modbusMaster.Transport.WriteTimeout = AppConfig.CommSettings.WriteTimeout > minWriteTimeout ? AppConfig.CommSettings.WriteTimeout : minWriteTimeout;

            _modbusMaster.Transport.PacketsTransferred += (sender, arg) =>
            {
                NotifyPacketsTransferred(arg.TransDirection);

                LogPackets(arg.PacketMessage);
            };
        }

        public override void ReadRegisters(ModbusReg modbusReg)
        {
            ushort[] regData;
            // File registers are read record by record. All other kinds use one range read sized
            // by the register's current Data count, so Data must already hold one entry per word
            // to read.
            if (modbusReg is ModbusFileReg)
            {
                ModbusFileReg fileReg = (ModbusFileReg)modbusReg;
                regData = ReadFileRegisters(fileReg);
            }
            else
            {
                regData = ReadRegisters(modbusReg.RegType, modbusReg.StartAddress, (ushort)modbusReg.Data.Count);
            }


            // The words read are handed back to the register object, which stores them.
            modbusReg.StoreWords(regData);
        }

        public ushort[] ReadFileRegisters(ModbusFileReg fileReg)
        {
            ushort[] regData = new ushort[fileReg.Data.Count];

            // Each chunk from the segment list becomes one file read, with 120 passed as the
            // default count. The chunk's word count is turned into whole records; for example, 120
            // words at 4 words per record give 30 records of 8 bytes.
            fileReg.ReadSegments.ProcessWithSegmentListOrDefaultCount(fileReg.Data.Count, 120, (startIndex, count) =>
            {
                ushort[] segData = ReadFile(fileReg.FileNum, (ushort)(fileReg.StartAddress + startIndex),
                     (ushort)(count / fileReg.RegCountPerRecord), (ushort)(fileReg.RegCountPerRecord * 2));
                // Each chunk lands at its own start index in the result, so the combined array
                // keeps the order of Data.
                System.Array.Copy(segData, 0, regData, startIndex, count);
            });

            return regData;
        }

        public override ushort[] ReadRegisters(ModbusRegType type, ushort startAddress, ushort quantity, CancellationToken token)
        {
            // Secret-type registers use the extended read, and every other type is read as holding
            // registers.
            if (type == ModbusRegType.Secret)
            {
                return ReadExtendRegisters(startAddress, quantity, token);
            }
            else
            {
                return ReadHoldingRegisters(startAddress, quantity, token);
            }
        }

        public ushort[] ReadHoldingRegisters(ushort startAddress, ushort quantity, CancellationToken token)
        {
            ushort[] regData = null;

            // regData is assigned inside the closure that SendModbusCommand runs, and is returned
            // after that call comes back.
            SendModbusCommand(() =>
            {
                regData = _modbusMaster.ReadHoldingRegisters(DeviceId, startAddress, quantity, token);
            });

            return regData;
        }

        public ushort[] ReadExtendRegisters(ushort startAddress, ushort quantity, CancellationToken token)
        {
            ushort[] regData = null;
            SendModbusCommand(() =>
            {
                regData = _modbusMaster.ReadExtendRegisters(DeviceId, startAddress, quantity, token);
            });

            return regData;
        }

        public ushort[] ReadFile(ushort fileNum, ushort startAddress, ushort recordQuantity, ushort byteCountPerRecord)
        {
            ushort[] regData = null;

            SendModbusCommand(() =>
            {
                byte[] fileData = _modbusMaster.ReadFileRegisters(DeviceId, fileNum, startAddress, recordQuantity, byteCountPerRecord);
                // The first two response bytes are skipped and the rest are paired big-endian. For
                // example, 6 bytes b0..b5 give 2 words: b2*256+b3 and b4*256+b5.
                regData = new ushort[(fileData.Length - 2) / 2];
                for (int i = 0; i < regData.Length; i++)
                {
                    regData[i] = (ushort)(fileData[i * 2 + 2] * 256 + fileData[i * 2 + 1 + 2]);
                }
            });

            return regData;
        }

        public override void WriteRegisters(ModbusReg modbusReg)
        {
            // File registers go to the chunked file write, and the return keeps them from also
            // being written as a plain range.
            if (modbusReg is ModbusFileReg)
            {
                ModbusFileReg fileReg = (ModbusFileReg)modbusReg;
                WriteFileRegisters(fileReg);
                return;
            }
            WriteRegisters(modbusReg.RegType, modbusReg.StartAddress, modbusReg.Data.ToArray());
        }

        public void WriteFileRegisters(ModbusFileReg fileReg)
        {
            fileReg.WriteSegments.ProcessWithSegmentListOrDefaultCount(fileReg.Data.Count, 120, (startIndex, count) =>
            {
                ushort[] fileData = null;
                // Only the first chunk is shifted. With count 120 and WritableStartAddress 10,
                // words 10 to 119 are written starting at StartAddress + 10, and the words before
                // that are not sent.
                if (fileReg.WritableStartAddress > 0 && startIndex == 0)
                {
                    //可写DI开始地址大于0，则起始写偏移的DI地址可以设置为这个当前存在的可写开始DI
                    startIndex = fileReg.WritableStartAddress;

                    fileData = new ushort[count - startIndex];

                    fileReg.Data.CopyTo(startIndex, fileData, 0, fileData.Length);
                }
                else
                {
                    fileData = new ushort[count];

                    fileReg.Data.CopyTo(startIndex, fileData, 0, fileData.Length);
                }

                // The byte count per record is twice the words per record, because each register
                // holds two bytes.
                WriteFile(fileReg.FileNum, (ushort)(fileReg.StartAddress + startIndex), fileData, (ushort)(fileReg.RegCountPerRecord * 2));
            });
        }

        public void WriteRegisters(ModbusRegType type, ushort startAddress, ushort[] data)
        {
            // Secret registers use the extended write, coils a single-coil write, and every other
            // type a multiple-register write.
            if (type == ModbusRegType.Secret)
            {
                WriteExtendRegisters(startAddress, data);
                return;
            }

            if (type == ModbusRegType.Coil)
            {
                if (data.Length == 1)
                {
                    WriteSingleCoil(startAddress, true);
                }
                return;
            }

            WriteMultipleRegisters(startAddress, data);
        }

        public void WriteMultipleRegisters(ushort startAddress, ushort[] data)
        {
            SendModbusCommand(() =>
            {
                _modbusMaster.WriteMultipleRegisters(DeviceId, startAddress, data);
            });
        }

        public void WriteExtendRegisters(ushort startAddress, ushort[] data)
        {
            SendModbusCommand(() =>
            {
                _modbusMaster.WriteExtendRegisters(DeviceId, startAddress, data);
            });
        }

        public void WriteSingleCoil(ushort coilAddress, bool value)
        {
            SendModbusCommand(() =>
            {
                _modbusMaster.WriteSingleCoil(DeviceId, coilAddress, value);
            });
        }

        public void WriteFile(ushort fileNum, ushort startAddress, ushort[] fileData, ushort byteCountPerRecord)
        {
            SendModbusCommand(() =>
            {
                _modbusMaster.WriteFileRegisters(DeviceId, fileNum, startAddress, fileData, byteCountPerRecord);
            });
        }

        public void BroadcastWriteMultipleRegisters(ushort startAddress, ushort[] data)
        {
            SendModbusCommand(() =>
            {
                // No DeviceId is passed, so the write goes out as a Modbus broadcast rather than
                // to this service's device.
                _modbusMaster.BroadcastWriteMultipleRegisters(startAddress, data);
            });
        }

        private void SendModbusCommand(System.Action commandAction)
        {
            SendCommand(() =>
            {
                // The static lock is held for the whole request and response, so commands from
                // different instances never overlap.
                lock (SendCommandLock)
                {
                    try
                    {
                        commandAction();
                    }
                    catch (SlaveException slaveEx)
                    {
                        //丢弃库的特定异常，否则客户端高版本（如4.5）出现反序列化异常。
                        throw new ModbusException(slaveEx);
                    }
                }
            });
        }
    }
}
