/*
 * Reads and writes device registers over a serial Profibus master. ConfigTransport with a
 * SerialPort builds the master, applies retry count and timeouts, routes packet events to
 * notifications and the packet log, and connects; the read and write methods need that to have run
 * first, since _profibusMaster is unset before it. Every device call goes through
 * SendProfibusCommand, which serializes calls on a lock shared by all instances and repeats the
 * call until it succeeds. Transfers of more than two registers are split by SegmentationProcessor,
 * and file-register operations end in ReadFile or WriteFile, which throw NotSupportedException.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    using GARDERA.ZENRIREX.Modbus;
    using GARDERA.ZENRIREX.Profibus;
    using GARDERA.ZENRIREX.Profibus.Src.IO;
    using System;
    using System.IO.Ports;
    using System.Threading;

    public class ProfibusService : RegisterCommService
    {
        /// <summary>
        /// Static, so calls from every ProfibusService instance in the process are serialized
        /// together, not just calls on one master.
        /// </summary>
        private static readonly object SendCommandLock = new object();
        private IProfibusMaster _profibusMaster;

        public ProfibusService(CommType commType, byte deviceId)
            : base(commType, deviceId)
        {

        }

        public override void ConfigTransport(SerialPort serialPort, CancellationToken token)
        {
            // A new master is created on each call, and the packet handler below is attached to
            // that new master's transport.
            _profibusMaster = ProfibusSerialMaster.CreateRtu(serialPort);
            ConfigTransport(token);
        }

        public override void ConfigTransport(System.Net.Sockets.TcpClient tcpClient)
        {
            // TCP, MQTT, Qualatia and cloud transports are rejected; the RcMqtt350Client overload
            // is inherited from the base and does nothing.
            throw new NotSupportedException();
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

        private void ConfigTransport(CancellationToken token)
        {
            // TransportRetryTimes is the base class constant 2; the timeouts come from the
            // application-wide communication settings.
            _profibusMaster.Transport.Retries = TransportRetryTimes;
            _profibusMaster.Transport.ReadTimeout = AppConfig.CommSettings.ReadTimeout;
            _profibusMaster.Transport.WriteTimeout = AppConfig.CommSettings.WriteTimeout;
            _profibusMaster.Transport.PacketsTransferred += (_, arg) =>
            {
                NotifyPacketsTransferred(arg.TransDirection);
                LogPackets(arg.PacketMessage);
            };

            // The token lets a caller cancel this first connect; later reconnects in
            // SendProfibusCommand pass CancellationToken.None.
            _profibusMaster.InitialConnect(DeviceId, token);
        }

        public override void ReadRegisters(ModbusReg modbusReg)
        {
            ushort[] regData;
            if (modbusReg is ModbusFileReg)
            {
                var fileReg = (ModbusFileReg)modbusReg;
                regData = ReadFileRegisters(fileReg);
            }
            else
            {
                regData = ReadRegisters(modbusReg.RegType, modbusReg.StartAddress, (ushort)modbusReg.Data.Count);
            }
            modbusReg.StoreWords(regData);
        }

        public ushort[] ReadFileRegisters(ModbusFileReg fileReg)
        {
            var regData = new ushort[fileReg.Data.Count];
            // 120 is passed as the default count for when the register has no read segments.
            SegmentationProcessor.ProcessWithSegmentListOrDefaultCount(
                fileReg.ReadSegments, fileReg.Data.Count, 120,
                (startIndex, count) =>
                {
                    // Each segment is read as count / RegCountPerRecord records of
                    // RegCountPerRecord * 2 bytes; for example 120 registers with 4 per record
                    // become 30 records of 8 bytes.
                    var data = ReadFile(fileReg.FileNum, (ushort)(fileReg.StartAddress + startIndex),
                                        (ushort)(count / fileReg.RegCountPerRecord), (ushort)(fileReg.RegCountPerRecord * 2));
                    Array.Copy(data, 0, regData, startIndex, count);
                });
            return regData;
        }

        public override ushort[] ReadRegisters(ModbusRegType type, ushort startAddress, ushort quantity, CancellationToken token)
        {
            // Secret registers go through ReadExtendRegisters, which itself reads holding
            // registers, so every register type ends up as a holding-register read.
            if (type == ModbusRegType.Secret)
            {
                return ReadExtendRegisters(startAddress, quantity, token);
            }

            return ReadHoldingRegisters(startAddress, quantity, token);
        }

        public ushort[] ReadHoldingRegisters(ushort startAddress, ushort quantity,
            CancellationToken token)
        {
            ushort[] regData = null;
            // Two or fewer registers are read in one call; larger reads are split, and each
            // segment is placed at its startIndex offset in regData.
            if (quantity <= 2)
            {
                SendProfibusCommand(() => regData =
                    _profibusMaster.ReadHoldingRegisters(DeviceId, startAddress, quantity, token));
            }
            else
            {
                regData = new ushort[quantity];
                SegmentationProcessor.Process(
                    quantity, 1,
                    (startIndex, count) =>
                    {
                        // Each device read and its copy are retried together.
                        SendProfibusCommand(() =>
                        {
                            var segment = _profibusMaster.ReadHoldingRegisters(
                                DeviceId, (ushort)(startAddress + startIndex), (ushort)count, token);
                            Array.Copy(segment, 0, regData, startIndex, count);
                        });
                    });
            }

            return regData;
        }

        public ushort[] ReadExtendRegisters(ushort startAddress, ushort quantity,
            CancellationToken token)
        {
            return ReadHoldingRegisters(startAddress, quantity, token);
        }

        public ushort[] ReadFile(ushort fileNum, ushort startAddress, ushort recordQuantity,
            ushort byteCountPerRecord)
        {
            throw new NotSupportedException();
        }

        public override void WriteRegisters(ModbusReg modbusReg)
        {
            if (modbusReg is ModbusFileReg)
            {
                var fileReg = (ModbusFileReg)modbusReg;
                WriteFileRegisters(fileReg);
                return;
            }

            WriteRegisters(modbusReg.RegType, modbusReg.StartAddress, modbusReg.Data.ToArray());
        }

        public void WriteFileRegisters(ModbusFileReg fileReg)
        {
            SegmentationProcessor.ProcessWithSegmentListOrDefaultCount(
                fileReg.WriteSegments, fileReg.Data.Count, 120, (startIndex, count) =>
                {
                    ushort[] dataArray;
                    // The first segment skips the registers before WritableStartAddress: with
                    // count 120 and WritableStartAddress 10, Data[10..119] (110 values) are
                    // written starting at StartAddress + 10. WritableStartAddress must not exceed
                    // count, since the array length would otherwise be negative.
                    if (fileReg.WritableStartAddress > 0 && startIndex == 0)
                    {
                        startIndex = fileReg.WritableStartAddress;
                        dataArray = new ushort[count - startIndex];
                        fileReg.Data.CopyTo(startIndex, dataArray, 0, dataArray.Length);
                    }
                    else
                    {
                        dataArray = new ushort[count];
                        fileReg.Data.CopyTo(startIndex, dataArray, 0, dataArray.Length);
                    }
                    WriteFile(fileReg.FileNum, (ushort)(fileReg.StartAddress + startIndex), dataArray, (ushort)(fileReg.RegCountPerRecord * 2));
                });
        }

        public void WriteRegisters(ModbusRegType type, ushort startAddress, ushort[] data)
        {
            if (type == ModbusRegType.Secret)
            {
                WriteExtendRegisters(startAddress, data);
                return;
            }

            if (type == ModbusRegType.Coil)
            {
                if (data.Length == 1)
                {
                    // A single coil value goes to WriteSingleCoil, which forwards to
                    // WriteMultipleRegisters, as secret registers do through WriteExtendRegisters.
                    WriteSingleCoil(startAddress, data);
                    return;
                }
            }
            else
            {
                WriteMultipleRegisters(startAddress, data);
            }
        }

        public void WriteMultipleRegisters(ushort startAddress, ushort[] data)
        {
            // Up to two values are written in one call; for more, each segment is copied before
            // SendProfibusCommand, so a retry resends the same segment array at startAddress +
            // startIndex.
            if (data.Length <= 2)
            {
                SendProfibusCommand(() => _profibusMaster.WriteMultipleRegisters(DeviceId, startAddress, data));
            }
            else
            {
                SegmentationProcessor.Process(
                    data.Length, 1,
                    (startIndex, count) =>
                    {
                        var segment = new ushort[count];
                        Array.Copy(data, startIndex, segment, 0, count);
                        SendProfibusCommand(() =>
                            _profibusMaster.WriteMultipleRegisters(DeviceId, (ushort)(startAddress + startIndex), segment));
                    });
            }
        }

        public void WriteExtendRegisters(ushort startAddress, ushort[] data)
        {
            WriteMultipleRegisters(startAddress, data);
        }

        public void WriteSingleCoil(ushort coilAddress, ushort[] value)
        {
            WriteMultipleRegisters(coilAddress, value);
        }

        public void WriteFile(ushort fileNum, ushort startAddress, ushort[] fileData, ushort byteCountPerRecord)
        {
            throw new NotSupportedException();
        }

        private void SendProfibusCommand(Action commandAction)
        {
            // retryTimes counts attempts from 0 and is reported minus one, so the first attempt
            // reports -1 and the base flags reports as exceeding MaxRetryTimes from the twelfth
            // attempt on.
            int retryTimes = 0;
            while (true)
            {
                Exception error = null;
                try
                {
                    // Only the device call is under the lock; a reconnect after a reset runs
                    // outside it.
                    lock (SendCommandLock)
                    {
                        commandAction();
                    }

                    break;
                }
                catch (DeviceResetException)
                {
                    // A device reset triggers a fresh connect and another attempt, which is
                    // reported with no error.
                    _profibusMaster.InitialConnect(DeviceId, CancellationToken.None);
                }
                catch (Exception e)
                {
                    error = e;
                }
                finally
                {
                    // Runs after every attempt, including the successful one, so LinkEventOccurred
                    // fires once per attempt.
                    NotifyLinkEventOccurred(error, retryTimes - 1);
                }

                // There is no attempt limit here: the loop exits when the action succeeds or when
                // an exception escapes from the reconnect or the notification.
                retryTimes++;
            }
        }
    }
}
