/*
 * Base for services that read and write device registers over one communication type.
 * BuildRegisterCommService picks the concrete service from the settings' CommType; callers then
 * configure a transport through one of the ConfigTransport overloads, which do nothing here unless
 * a subclass overrides them, and use the abstract read and write methods. Subclasses report
 * traffic and link state through the protected helpers, which raise this object's events via
 * EventNotifier and also feed CommStateService and the packet logs.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    using GARDERA.ZENRIREX.Modbus;
    using System;
    using System.IO.Ports;
    using System.Net.Sockets;
    using System.Threading;

    public abstract class RegisterCommService
    {
        /// <summary>
        /// NotifyLinkEventOccurred flags a link event once the reported retry count reaches this
        /// value.
        /// </summary>
        private const int MaxRetryTimes = 10;

        private readonly EventNotifier _notifier;

        public CommType ModbusCommType { get; private set; }
        public byte DeviceId { get; set; }

        public event EventHandler PacketsSent;


        public event EventHandler PacketsReceived;


        public event EventHandler<CommLinkEventArgs> LinkEventOccurred;
        protected const int TransportRetryTimes = 2;

        protected RegisterCommService(CommType commType, byte deviceId)
        {
            _notifier = new EventNotifier(this);
            ModbusCommType = commType;
            DeviceId = deviceId;
        }

        public static RegisterCommService BuildRegisterCommService(CommunicationSettings settings)
        {
            switch (settings.CommunicationType)
            {
                case CommType.ModbusRtu:
                case CommType.SocketBridgeRtu:
                case CommType.ModbusTcp:
                case CommType.TcpRtu:
                case CommType.RemoteRtu:
                case CommType.RcMqtt350Modbus:
                case CommType.SocketBridgeModbusTcp:
                case CommType.TcpRtuDevice:
                case CommType.FactoryModbus:
                case CommType.PqMqttModbusTcp:
                case CommType.QualatiaRtu:
                case CommType.Cloud:
                    // The device id is narrowed to a byte, so in an unchecked context only its low
                    // 8 bits are kept; for example 300 becomes 44.
                    return new ModbusService(settings.CommunicationType, (byte)settings.DeviceId);
                case CommType.DevModelInHeaderWithFixedAddrModbusRtu:
                case CommType.DevModelInHeaderWithFixedAddrModbusTcp:
                    // These types use device id 255 and send the ASCII bytes of AdditionalInfo as
                    // the fixed header; AdditionalInfo must be a non-null string, or the cast or
                    // GetBytes throws.
                    var regService = new FixedHeaderModbusService(settings.CommunicationType, 255);
                    if (settings.AdditionalInfo as string == "PMC-1230S-L")
                    {
                        // The rewritten value is stored back into the caller's settings object, so
                        // it persists after this call.
                        settings.AdditionalInfo = "1230S-L";
                    }
                    regService.FixedHeader = System.Text.Encoding.ASCII.GetBytes((string)settings.AdditionalInfo);
                    return regService;
                case CommType.Profibus:
                case CommType.ProfibusTcp:
                    return new ProfibusService(settings.CommunicationType, (byte)settings.DeviceId);
                default:
                    // Any CommType not listed above throws NotSupportedException.
                    throw new NotSupportedException();
            }
        }

        public virtual void ConfigTransport(SerialPort serialPort, CancellationToken token)
        {
        }

        public virtual void ConfigTransport(TcpClient tcpClient)
        {
        }

        public virtual void ConfigTransport(MqttPqClient mqttPqClient)
        {
        }

        public virtual void ConfigTransport(RcMqttClient rcMqttClient)
        {
        }

        public virtual void ConfigTransport(RcMqtt350Client rcMqttClient)
        {
        }

        public virtual void ConfigTransport(QualatiaModbusRtuClient qualatiaModbusRtuClient)
        {
        }

        public virtual void ConfigTransport(CloudClient cloudClient)
        {
        }

        public abstract void ReadRegisters(ModbusReg modbusReg);

        public ushort[] ReadRegisters(ModbusRegType type, ushort startAddress, ushort quantity)
        {
            // Convenience overload that reads without cancellation.
            return ReadRegisters(type, startAddress, quantity, CancellationToken.None);
        }

        public abstract ushort[] ReadRegisters(ModbusRegType type, ushort startAddress, ushort quantity,
            CancellationToken token);

        public abstract void WriteRegisters(ModbusReg modbusReg);

        protected void SendCommand(Action commandAction)
        {
            // Same retry scheme as SendProfibusCommand, without its lock or reset handling: the
            // action is repeated until it succeeds, and each attempt is reported with retryTimes -
            // 1.
            int retryTimes = 0;
            while (true)
            {
                Exception error = null;
                try
                {
                    commandAction();
                    break;
                }
                catch (Exception e)
                {
                    // Socket and timeout failures, thrown directly or wrapped one level deep, are
                    // reported as a TimeoutException carrying the resource message; anything else
                    // is reported as thrown.
                    if (e is SocketException || e.InnerException is SocketException
                        || e is TimeoutException || e.InnerException is TimeoutException)
                    {
                        error = new TimeoutException(Properties.Resources.Exception_ConnectTimeout);
                    }
                    else
                    {
                        error = e;
                    }
                }
                finally
                {
                    NotifyLinkEventOccurred(error, retryTimes - 1);
                }

                retryTimes++;
            }
        }

        protected void NotifyPacketsTransferred(int direction)
        {
            // Direction 0 raises PacketsSent and marks data sent, 1 raises PacketsReceived and
            // marks data received; any other value does nothing.
            if (direction == 0)
            {
                _notifier.Notify(PacketsSent, EventArgs.Empty);
                CommStateService.SendData();
            }
            if (direction == 1)
            {
                _notifier.Notify(PacketsReceived, EventArgs.Empty);
                CommStateService.ReceiveData();
            }
        }

        protected void LogPackets(string packets)
        {
            var time = DateTime.Now;
            LogMangerService.WriteDebugLog(time, packets);
            // Both logs get the same timestamp; the memory-mapped log keeps at most 799 characters
            // per line, timestamp prefix included.
            CommLogFileManager.Write($"[{time.ToString(Properties.Resources.Format_DateTime)}] {packets}");
        }

        protected void NotifyLinkEventOccurred(Exception error, int retryTimes)
        {
            _notifier.Notify(LinkEventOccurred,
                new CommLinkEventArgs(error, retryTimes >= MaxRetryTimes));
        }
    }
}
