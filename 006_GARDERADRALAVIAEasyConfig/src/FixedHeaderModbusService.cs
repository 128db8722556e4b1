/*
 * Sends register reads and writes to one device through a fixed-header Modbus master, over serial
 * RTU or, for one TCP comm type, over TCP; every other transport throws NotSupportedException. A
 * ConfigTransport overload creates the master, then the shared private ConfigTransport sets
 * retries, timeouts and packet logging, and hands FixedHeader to the master. FixedHeader must
 * therefore be assigned before any transport is configured. Reads and writes are routed by
 * register kind: file registers go through segmented file-record calls, the Secret type uses the
 * extended-register functions, and the rest use holding registers or a coil. Every device call
 * ends in SendModbusCommand, which runs it under one static lock inside the base SendCommand.
 */
using System;
using System.IO.Ports;
using System.Net.Sockets;
using System.Threading;
using GARDERA.ZENRIREX.FixedHeaderModbus;
using GARDERA.ZENRIREX.FixedHeaderModbus.Src.IO;
using GARDERA.ZENRIREX.Modbus;
using SlaveException = GARDERA.ZENRIREX.FixedHeaderModbus.SlaveException;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public class FixedHeaderModbusService : RegisterCommService
    {
        /// <summary>
        /// Stays null until a ConfigTransport overload runs, so any read or write before that fails
        /// on a null reference.
        /// </summary>
        private IFixedHeaderModbusMaster _fixedHeaderModbusMaster;
        /// <summary>
        /// Read only inside the private ConfigTransport, so assigning it later does nothing to a
        /// master that already exists.
        /// </summary>
        public byte[] FixedHeader { get; set; }
        /// <summary>
        /// Static, so calls from every instance of this service are serialized, not just calls on
        /// one instance.
        /// </summary>
        private static readonly object SendCommandLock = new object();

        public FixedHeaderModbusService(CommType commType, byte deviceId) : base(commType, deviceId)
        {
        }

        public override void ConfigTransport(SerialPort serialPort, CancellationToken token)
        {
            // The serial master uses RTU framing; the cancellation token is not used here.
            _fixedHeaderModbusMaster = FixedHeaderModbusSerialMaster.CreateRtu(serialPort);
            ConfigTransport();
        }

        public override void ConfigTransport(TcpClient tcpClient)
        {
            // TCP is accepted only for this comm type; the check runs before any master is
            // created, so other types leave the current master unchanged.
            if (ModbusCommType == CommType.DevModelInHeaderWithFixedAddrModbusTcp)
            {
                _fixedHeaderModbusMaster = FixedHeaderModbusTcpMaster.CreateTcp(tcpClient);
            }
            else
                throw new NotSupportedException();

            ConfigTransport();
        }

        public override void ConfigTransport(RcMqttClient rcMqttClient)
        {
            throw new NotSupportedException();
        }

        public override void ConfigTransport(MqttPqClient mqttPqClient)
        {
            throw new NotSupportedException();
        }

        public override void ConfigTransport(QualatiaModbusRtuClient qualatiaModbusRtuClient)
        {
            throw new NotSupportedException();
        }

        public override void ConfigTransport(CloudClient cloudClient)
        {
            throw new NotSupportedException();
        }


        /// <summary>
        /// Each call adds a new PacketsTransferred handler to the transport of the master just
        /// created, so a master that is reconfigured again gets one more handler each time.
        /// </summary>
        private void ConfigTransport()
        {
            // Two retries at the transport level; the timeouts come from application-wide
            // settings, not from this instance.
            _fixedHeaderModbusMaster.Transport.Retries = 2;
            _fixedHeaderModbusMaster.Transport.ReadTimeout = AppConfig.CommSettings.ReadTimeout;
            _fixedHeaderModbusMaster.Transport.WriteTimeout = AppConfig.CommSettings.WriteTimeout;

            _fixedHeaderModbusMaster.Transport.PacketsTransferred +=
                (sender, arg) =>
                {
                    NotifyPacketsTransferred(arg.TransDirection);
                    LogPackets(arg.PacketMessage);
                };

            // The method name is spelled as the master interface declares it.
            _fixedHeaderModbusMaster.InitalFixedHeaser(FixedHeader);
        }

        public override void ReadRegisters(ModbusReg modbusReg)
        {
            ushort[] regs;
            // File registers are read record by record through the file-read function; every other
            // kind is read as one block of Data.Count words.
            if (modbusReg is ModbusFileReg)
            {
                var fileReg = (ModbusFileReg) modbusReg;
                regs = ReadFileRegisters(fileReg);
            }
            else
            {
                regs = ReadRegisters(modbusReg.RegType, modbusReg.StartAddress, (ushort) modbusReg.Data.Count);
            }
                

            // The words read are stored back into the same register object, so callers see the
            // result through modbusReg.
            modbusReg.StoreWords(regs);
        }

        public ushort[] ReadFileRegisters(ModbusFileReg fileReg)
        {
            var data = new ushort[fileReg.Data.Count];
            // Each segment is read as whole records: the record count is count /
            // RegCountPerRecord, and the byte count per record is RegCountPerRecord * 2. For
            // example, with RegCountPerRecord 4 and a segment of 120 words at startIndex 120, it
            // asks for 30 records of 8 bytes from address StartAddress + 120, then copies them
            // into data starting at index 120.
            SegmentationProcessor.ProcessWithSegmentListOrDefaultCount(fileReg.ReadSegments, fileReg.Data.Count, 120,
                (startIndex, count) =>
                {
                    var temp = ReadFile(fileReg.FileNum, (ushort) (fileReg.StartAddress + startIndex), (ushort) (count / fileReg.RegCountPerRecord), (ushort)(fileReg.RegCountPerRecord * 2));
                    Array.Copy(temp, 0, data, startIndex, count);
                });

            return data;
        }

        public override ushort[] ReadRegisters(ModbusRegType type, ushort startAddress, ushort quantity, CancellationToken token)
        {
            // Secret-type registers use the extended read function; every other type, coils
            // included, is read as holding registers.
            if (type == ModbusRegType.Secret)
            {
                return ReadExtendRegisters(startAddress, quantity, token);
            }
            return ReadHoldingRegisters(startAddress, quantity, token);
        } 

        public ushort[] ReadHoldingRegisters(ushort startAddress, ushort quantity, CancellationToken token)
        {
            ushort[] regData = null;
            // regData is set inside the closure, which runs while SendCommandLock is held, and is
            // returned after SendModbusCommand comes back.
            SendModbusCommand(() => { regData = _fixedHeaderModbusMaster.ReadHoldingRegisters(DeviceId, startAddress, quantity, token); });

            return regData;
        }

        public ushort[] ReadExtendRegisters(ushort startAddress, ushort quantity, CancellationToken token)
        {
            ushort[] regData = null;
            SendModbusCommand(() => { regData = _fixedHeaderModbusMaster.ReadExtendRegisters(DeviceId, startAddress, quantity, token); });

            return regData;
        }


        public ushort[] ReadFile(ushort fileNum, ushort startAddress, ushort recordQuantity,ushort byteCountPerRecord)
        {
            ushort[] regData = null;
            SendModbusCommand(() => 
            {
                var buffer = _fixedHeaderModbusMaster.ReadFileRegisters(DeviceId, fileNum, startAddress, recordQuantity, byteCountPerRecord);
                // The first two bytes of the reply are skipped, and each following pair is read
                // high byte first. For example, a 10-byte buffer gives 4 registers, and bytes
                // 0x01,0x02 at positions 2 and 3 become 0x0102 = 258.
                regData = new ushort[(buffer.Length - 2)/2];
                for (int index = 0; index < regData.Length; index++)
                {
                    regData[index] = (ushort) (buffer[index*2 + 2]*256 + buffer[index*2 + 1 + 2]);
                }
            });

            return regData;
        }

        public override void WriteRegisters(ModbusReg modbusReg)
        {
            if (modbusReg is ModbusFileReg)
            {
                var fileReg = (ModbusFileReg) modbusReg;
                WriteFileRegisters(fileReg);
            }
            else
            {
                WriteRegisters(modbusReg.RegType, modbusReg.StartAddress, modbusReg.Data.ToArray());
            }
        }

        public void WriteFileRegisters(ModbusFileReg fileReg)
        {
            
            // Writes go segment by segment with the same 120 default as reads, and each segment is
            // written to StartAddress plus its start index.
            SegmentationProcessor.ProcessWithSegmentListOrDefaultCount(fileReg.WriteSegments, fileReg.Data.Count, 120,
                (startIndex, count) =>
                {
                    ushort[] writeData;
                    // A positive WritableStartAddress moves only the first segment forward. For
                    // example, with count 120 and WritableStartAddress 10, it writes 110 words
                    // taken from index 10 to address StartAddress + 10, and the leading words are
                    // never sent.
                    if (fileReg.WritableStartAddress > 0 && startIndex == 0)
                    {
                        startIndex = fileReg.WritableStartAddress;
                        writeData = new ushort[count - startIndex];
                        fileReg.Data.CopyTo(startIndex, writeData, 0, writeData.Length);
                    }
                    else
                    {
                        writeData = new ushort[count];
                        fileReg.Data.CopyTo(startIndex, writeData, 0, writeData.Length);
                    }
                    WriteFile(fileReg.FileNum, (ushort) (fileReg.StartAddress + startIndex), writeData, (ushort)(fileReg.RegCountPerRecord * 2));
                });
        }

        public void WriteRegisters(ModbusRegType type, ushort startAddress, ushort[] data)
        {
            // Coils are written only when data has exactly one element, and the coil is always set
            // to true whatever that element holds. Coil data of any other length sends nothing.
            if (type == ModbusRegType.Secret)
            {
                WriteExtendRegisters(startAddress, data);
            }
            else if (type == ModbusRegType.Coil)
            {
                if (data.Length == 1)
                {
                    WriteSingleCoil(startAddress, true);
                }
            }
            else
                WriteMultipleRegisters(startAddress, data);
        }

        public void WriteMultipleRegisters(ushort startAddress, ushort[] data)
        {
            SendModbusCommand(() => { _fixedHeaderModbusMaster.WriteMultipleRegisters(DeviceId, startAddress, data); });
        }

        public void WriteExtendRegisters(ushort startAddress, ushort[] data)
        {
            SendModbusCommand(() => { _fixedHeaderModbusMaster.WriteExtendRegisters(DeviceId, startAddress, data); });
        }

        public void WriteSingleCoil(ushort coilAddress, bool value)
        {
            SendModbusCommand(() => { _fixedHeaderModbusMaster.WriteSingleCoil(DeviceId, coilAddress, value); });
        }

        public void WriteFile(ushort fileNum, ushort startAddress, ushort[] fileData, ushort byteCountPerRecord)
        {
            SendModbusCommand(() => { _fixedHeaderModbusMaster.WriteFileRegisters(DeviceId, fileNum, startAddress, fileData, byteCountPerRecord); });
        }

        /// <summary>
        /// Nests the device call in the base SendCommand and the static lock. A SlaveException from
        /// the master is thrown again as a ModbusException that wraps it, so callers never see the
        /// library's exception type.
        /// </summary>
        private void SendModbusCommand(Action commandAction)
        {
            SendCommand(() =>
            {
                lock (SendCommandLock)
                {
                    try
                    {
                        commandAction();
                    }
                    catch (SlaveException ex)
                    {
                        throw new ModbusException(ex);
                    }
                }
            });
        }
    }
}
