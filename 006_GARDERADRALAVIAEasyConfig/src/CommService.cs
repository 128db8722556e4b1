/*
 * Picks and runs the communication link to a metering device, and polls the device in the
 * background. BuildCommService maps the protocol name and the configured link type to a concrete
 * CommService. The base constructor then wires a RegisterCommService whose sent, received and link
 * events are re-raised as Sent, Received and State changes. Link errors are turned into a
 * CommState and usually a thrown exception, and the MQTT service for the 350 series adds a bounded
 * stop-and-restart loop on top. AutoRefresher runs a one-shot timer that re-arms itself after each
 * Refresh, so the refreshes of one timer do not overlap; its subclasses either read a function
 * group or query the device model.
 */
using System;
using System.Linq;
using GARDERA.DRALAVIA.DLT645Config;
using System.Diagnostics.Contracts;
using GARDERA.ZENRIREX.Modbus;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using GARDERA.ZENRIREX.Profibus;
using GARDERA.ZENRIREX.FixedHeaderModbus;
using GARDERA.ZENRIREX.Framework;
using AdvancedConfigManager;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public abstract class CommService
    {
        #region CommState

        private readonly EventNotifier _notifier;
        private CommState _state;

        /// <summary>
        /// Raises CommStateChanged only when the value actually changes, so assigning the same
        /// state twice notifies once.
        /// </summary>
        public CommState State
        {
            get { return _state; }
            set
            {
                if (_state != value)
                {
                    _state = value;
                    NotifyCommStateChanged(_state);
                }
            }
        }


        public event EventHandler<CommStateChangedEventArgs> CommStateChanged;

        private void NotifyCommStateChanged(CommState state)
        {
            _notifier.Notify(CommStateChanged, new CommStateChangedEventArgs(state));
        }

        #endregion CommState
        public abstract bool HasStarted { get; }
        public CommType CommunicationType { get; private set; }

        /// <summary>
        /// protocolType is compared case-insensitively, so "DLT645" and "dlt645" both select the
        /// DLT645 services, and every other name goes to the second switch. A null name throws when
        /// ToLowerInvariant is called. Any link type not listed under the chosen branch returns
        /// null.
        /// </summary>
        public static CommService BuildCommService(CommunicationSettings settings, string protocolType)
        {
            if (protocolType.ToLowerInvariant() == "dlt645")
            {
                switch (settings.CommunicationType)
                {
                    case CommType.Dlt645TcpRtu:
                        return new DLT645TcpCommService(settings);

                    case CommType.Dlt645Rtu:
                        return new DLT645SerialCommService(settings);
                    case CommType.Dlt645RemoteRtu:
                        return new DLT645RcMqttCommService(settings);

                    default:
                        return null;
                }
            }
            else
            {
                switch (settings.CommunicationType)
                {
                    case CommType.ModbusRtu:
                    case CommType.DevModelInHeaderWithFixedAddrModbusRtu:
                        return new SerialCommService(settings);

                    case CommType.RemoteRtu:
                        return new RcMqttCommService(settings);

                    case CommType.ModbusTcp:
                    case CommType.TcpRtu:
                        return new TcpCommService(settings);
                   
                    case CommType.Profibus:
                        return new SerialCommService(settings);

                    case CommType.ProfibusTcp:
                        return new TcpCommService(settings);

                    case CommType.FactoryModbus:
                        return new SerialCommService(settings);
                    case CommType.QualatiaRtu:
                        return new QualatiaCommService(settings);
                    case CommType.Cloud:
                        // DeviceId is set before construction because the base constructor only
                        // builds RegCommService when DeviceId holds a byte; here it becomes 255.
                        settings.DeviceId = (byte)255;
                        return new CloudCommService(settings);
                    case CommType.SocketBridgeModbusTcp:
                        return new SocketBridgeCommService(settings);
                    case CommType.SocketBridgeRtu:
                        return new SocketBridgeCommService(settings);
                    case CommType.RcMqtt350Modbus:
                        return new Rc350MqttCommService(settings);
                    case CommType.PqMqttModbusTcp:
                        // Same reason as the Cloud case: 0xFF makes DeviceId hold a byte, so a
                        // RegisterCommService is created.
                        settings.DeviceId = (byte)0xFF;
                        return new PqMqttCommService(settings);
                    default:
                        return null;
                }
            }

        }

        public RegisterCommService RegCommService { get; private set; }
        public IDLT645CommService DLT645CommService { get; protected set; }

        public event EventHandler Sent;
        public event EventHandler Received;
        public event EventHandler Restarted;

        public CommunicationSettings CommSettings { get; private set; }

        /// <summary>
        /// When DeviceId does not hold a byte, RegCommService stays null and none of its events are
        /// subscribed. Subclasses such as Rc350MqttCommService call RegCommService.ConfigTransport
        /// in Start and need it set.
        /// </summary>
        protected CommService(CommunicationSettings settings)
        {
            _notifier = new EventNotifier(this);

            CommSettings = settings;
            CommunicationType = settings.CommunicationType;

            if (settings.DeviceId is byte)
            { //if device is other device, then build RegisterCommService.
                RegCommService = RegisterCommService.BuildRegisterCommService(settings);
                RegCommService.PacketsSent += OnPacketsSent;
                RegCommService.PacketsReceived += OnPacketsReceived;
                RegCommService.LinkEventOccurred += OnLinkEventOccurred;
            }
        }

        protected void OnPacketsSent(object sender, EventArgs args)
        {
            _notifier.Notify(Sent, args);
        }

        protected void OnPacketsReceived(object sender, EventArgs args)
        {
            _notifier.Notify(Received, args);
        }

        /// <summary>
        /// Maps the error carried by a link event to a State and, in most cases, an exception that
        /// propagates to whoever raised the event. No error means Normal. Argument, not-implemented
        /// and Modbus errors keep State at Normal, while timeouts mark it Exception.
        /// </summary>
        protected virtual void OnLinkEventOccurred(object sender, CommLinkEventArgs args)
        {
            if (args.Error == null)
            {
                State = CommState.Normal;
                return;
            }

            if(args.Error  is ArgumentException)
            {
                State = CommState.Normal;
                throw new DevCommException(args.Error.Message,args.Error);        //参数非法
            }

            if (args.Error is NotImplementedException)
            {
                State = CommState.Normal;
                throw new DevCommException(Properties.Resources.Exception_UnknownResponse, args.Error);
            }

            if (args.Error is ModbusException)
            {
                State = CommState.Normal;
                throw args.Error;
            }
            if (args.Error is TimeoutException)
            {
                State = CommState.Exception;
                throw args.Error;
            }
            // An IOException whose innermost exception is not a SocketException is wrapped and
            // State stays Normal; socket error code 10060 sets Exception. Any other socket code,
            // like any error type not listed above, returns without throwing or changing State.
            if (args.Error is IOException)
            {
                SocketException ex = args.Error.GetBaseException() as SocketException;
                if (ex == null)
                {
                    State = CommState.Normal;
                    throw new DevCommException(args.Error.Message, args.Error);
                }

                if (ex.ErrorCode == 10060)
                {
                    State = CommState.Exception;
                    throw new DevCommException(ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Lets subclasses raise Restarted after they have reopened the link.
        /// </summary>
        protected void NotifyCommRestarted()
        {
            _notifier.Notify(Restarted, EventArgs.Empty);
        }

        public abstract void Start(int timeout = 2000);
        public abstract void Start(CancellationToken token);
        public abstract void Stop();
    }

    /// <summary>
    /// MQTT link for the 350 series: each Start builds a fresh client from MqSettings and hands it
    /// to RegCommService as its transport, and link errors can trigger a bounded reconnect.
    /// </summary>
    class Rc350MqttCommService : CommService
    {
        RcMqtt350Client _rcMqtt350Client;
        public RcMqttSettings MqSettings { get; private set; }
        bool _isReconnecting;

        /// <summary>
        /// Number of stop/start attempts made for one failed link event before giving up.
        /// </summary>
        private const int MaxReconnectTimes = 2;

        public Rc350MqttCommService(CommunicationSettings settings) : base(settings)
        {
            MqSettings = settings.RcMqttConfig;
            _isReconnecting = false;
            // 如果是本地测试环境，并且通过云平台链接，则判断ACL权限；
            if (MqSettings.ServerAddress.Contains("dev-platform.example") && AppConfig.CommSettings.DevAclEnable)
            {
                RemoteService.GetInstance().Init(MqSettings.UserName, MqSettings.Password, MqSettings.ServerAddress);
            }

        }

        /// <summary>
        /// Errors that arrive while Idle are thrown at once without touching State or reconnecting.
        /// Otherwise the base mapping runs first, and an error that survives it starts the
        /// reconnect loop below.
        /// </summary>
        protected override void OnLinkEventOccurred(object sender, CommLinkEventArgs args)
        {
            if (State == CommState.Idle && args.Error != null)
            {
                throw new DevCommException(args.Error.Message, args.Error);
            }
            try
            {
                base.OnLinkEventOccurred(sender, args);
            }
            catch
            {
                // Exceptions from the base mapping are rethrown only while the client is open;
                // when it is already closed they are dropped and the reconnect logic decides the
                // outcome.
                if (HasStarted)
                {
                    throw;
                }
            }

            if (args.Error != null)
            {
                // _isReconnecting keeps an error raised during a restart from starting a nested
                // reconnect. If the transport reports its own retry limit as reached, the service
                // gives up at once.
                if (_isReconnecting || args.MaxRetryTimesReached)
                {
                    State = CommState.Exception;
                    throw new DevCommException(args.Error.Message, args.Error);       //超过最大重试后还是出错停止
                }

                _isReconnecting = true;
                Exception err = null;
                // err is cleared at the start of each attempt, so only the last attempt counts: if
                // the first fails and the second succeeds, the loop breaks with err null and
                // nothing is thrown; if both fail, err holds the second exception and State
                // becomes Exception.
                for (int i = 0; i < MaxReconnectTimes; i++)
                {
                    err = null;
                    try
                    {
                        Stop();
                        // Waits one second between closing and reopening the client.
                        System.Threading.Thread.Sleep(1000);
                        Start();
                        NotifyCommRestarted();
                    }
                    catch (Exception ex)
                    {
                        err = ex;
                        continue;
                    }
                    break;
                }
                _isReconnecting = false;
                if (err != null)
                {
                    State = CommState.Exception;
                    throw new DevCommException(err.Message, err);
                }
            }
        }

        public override void Start(int timeout = 2000)
        {
            // Returns early when a client is already open, so calling Start twice keeps the
            // existing connection.
            if (_rcMqtt350Client != null && _rcMqtt350Client.IsOpen)
            {
                return;
            }
            // Stored so GetClientSettings copies it into ClientSettings; Start(token) reuses
            // whatever value was stored last.
            MqSettings.ConnectionTimeout = timeout;
            _rcMqtt350Client = InitRcMqtt350Client(MqSettings);
            _rcMqtt350Client.Open();
            // From here on RegCommService sends its packets over the new client.
            RegCommService.ConfigTransport(_rcMqtt350Client);
        }

        public override void Start(CancellationToken token)
        {
            if (_rcMqtt350Client != null && _rcMqtt350Client.IsOpen)
            {
                return;
            }
            _rcMqtt350Client = InitRcMqtt350Client(MqSettings);
            _rcMqtt350Client.Open(token);
            RegCommService.ConfigTransport(_rcMqtt350Client);
        }

        /// <summary>
        /// Close failures are ignored so the client is always dropped and State goes to Idle. With
        /// no client, nothing happens, including no state change.
        /// </summary>
        public override void Stop()
        {
            if (_rcMqtt350Client != null)
            {
                try
                {
                    _rcMqtt350Client.Close();
                }
                catch { }

                _rcMqtt350Client = null;
                State = CommState.Idle;
            }
        }
		
        public override bool HasStarted
        {
            get { return _rcMqtt350Client != null && _rcMqtt350Client.IsOpen; }
        }

        private ClientSettings GetClientSettings(RcMqttSettings rcSettings)
        {
            // The SmartGate client id is the MQTT client id unless the branch below replaces it.
            var clientSettings = new ClientSettings(rcSettings.ServerAddress, rcSettings.ServerPort, rcSettings.SmartGateClientId);
            clientSettings.SslEnabled = rcSettings.SslEnabled;
            clientSettings.SslEnabled = true;
            clientSettings.ConnectionTimeout = rcSettings.ConnectionTimeout;
            clientSettings.KeepAlivePeriod = rcSettings.KeepAlivePeriod;

            // 如果是本地测试环境，并且通过云平台链接，则判断ACL权限；
            if (rcSettings.ServerAddress.Contains("dev-platform.example") && AppConfig.CommSettings.DevAclEnable)
            {
                // Credentials and client id come from RemoteService, which the constructor
                // initialised under the same condition.
                clientSettings.UserName = RemoteService.MqttUserName;
                clientSettings.Password = RemoteService.MqttPassword;
                clientSettings.ClientId = RemoteService.GetInstance().GetRemoteClientId(rcSettings.SmartGateClientId);
            }
            else
            {
                clientSettings.UserName = rcSettings.UserName;
                clientSettings.Password = rcSettings.Password;
            }

            return clientSettings;
        }

        private Rc350MqttSettings GetRc350MqttSettings(string snId)
        {
            // Topics are built from the serial id; for example "A1" gives
            // garderaMeter/PMC350/A1/down for publishing and garderaMeter/PMC350/A1/up for
            // subscribing.
            var publishTopic = string.Format("garderaMeter/PMC350/{0}/down", snId);
            var subscribeTopic = string.Format("garderaMeter/PMC350/{0}/up", snId);
            var activeDestination = new byte[] { 0x00, 0x01, 0x01, 0x01 };
            return new Rc350MqttSettings(publishTopic, subscribeTopic, activeDestination, true, (byte)0);
        }

        /// <summary>
        /// Common Create.
        /// </summary>
        /// <param name="rcSettings"></param>
        /// <returns></returns>
        private RcMqtt350Client InitRcMqtt350Client(RcMqttSettings rcSettings)
        {
            // Combines the broker connection settings with the topic settings for the same
            // SmartGateClientId.
            var clientSettings = GetClientSettings(rcSettings);
            var rcMqtt350CltSettings = GetRc350MqttSettings(rcSettings.SmartGateClientId);
            var rcMqtt350Client = new RcMqtt350Client(clientSettings, rcMqtt350CltSettings);
            return rcMqtt350Client;
        }
    }

    /// <summary>
    /// Runs Refresh repeatedly on a thread-pool timer until Stop is called; subclasses supply only
    /// the work done per tick.
    /// </summary>
    public abstract class AutoRefresher
    {
        private readonly object _timerLock;
        private Timer _refreshTimer;

        private CancellationTokenSource _tokenSource;

        protected AutoRefresher()
        {
            _timerLock = new object();
        }

        protected abstract void Refresh(CancellationToken token);

        /// <summary>
        /// An OperationCanceledException from Refresh returns without re-arming, which ends the
        /// refresh cycle; any other exception escapes the callback.
        /// </summary>
        private void TimerCallback(object state)
        {
            try
            {
                Refresh(_tokenSource.Token);
            }
            catch (OperationCanceledException)
            {
                return;
            }

            // The lock keeps re-arming from racing with Stop disposing the timer; once Stop has
            // set _refreshTimer to null, the timer is not re-armed.
            Monitor.Enter(_timerLock);
            if (_refreshTimer != null)
            {
                // state is the period passed to Start, so the next refresh runs period ms after
                // this one finished; for example, period 1000 with a refresh taking 300 ms gives
                // one refresh roughly every 1.3 s.
                _refreshTimer.Change((int)state, -1);
            }
            Monitor.Exit(_timerLock);
        }

        /// <summary>
        /// The check outside the lock is a quick exit; the check inside the lock keeps two
        /// concurrent calls from creating two timers.
        /// </summary>
        public void Start(int period)
        {
            if (_refreshTimer != null)
            {
                return;
            }

            // The caller's cultures are captured and applied on the pool thread, so text formatted
            // or resources loaded during Refresh match the calling thread.
            var currentCulture = Thread.CurrentThread.CurrentCulture;
            var currentUiCulture = Thread.CurrentThread.CurrentUICulture;

            Monitor.Enter(_timerLock);
            if (_refreshTimer == null)
            {
                _tokenSource = new CancellationTokenSource();
                // The first refresh runs 500 ms after Start; Timeout.Infinite makes the timer
                // one-shot, and TimerCallback re-arms it.
                var timer = new Timer(o =>
                {
                    Thread.CurrentThread.CurrentCulture = currentCulture;
                    Thread.CurrentThread.CurrentUICulture = currentUiCulture;
                    TimerCallback(o);
                }, period, 500, Timeout.Infinite);
                Interlocked.Exchange(ref _refreshTimer, timer);
            }
            Monitor.Exit(_timerLock);
        }

        /// <summary>
        /// Cancels the token first, so a refresh in progress can stop early and its
        /// OperationCanceledException ends the cycle, then disposes the timer. Calling Stop twice,
        /// or before Start, does nothing.
        /// </summary>
        public void Stop()
        {
            if (_refreshTimer == null)
            {
                return;
            }

            Monitor.Enter(_timerLock);
            if (_refreshTimer != null)
            {
                _tokenSource.Cancel();
                _refreshTimer.Dispose();
                _refreshTimer = null;
            }
            Monitor.Exit(_timerLock);
        }
    }

    public class FunctionGroupAutoRefresher : AutoRefresher
    {
        private readonly IReadableFunctionGroup _readableFunctionGroup;
        private readonly DeviceDataAccessor _deviceDataAccessor;

        public FunctionGroupAutoRefresher(IReadableFunctionGroup group, DeviceDataAccessor accessor)
        {
            _readableFunctionGroup = group;
            _deviceDataAccessor = accessor;
        }

        /// <summary>
        /// Read errors are logged and swallowed so the timer keeps polling; only cancellation is
        /// rethrown, which stops the cycle in TimerCallback.
        /// </summary>
        protected override void Refresh(CancellationToken token)
        {
            try
            {
                _readableFunctionGroup.ReadFromDevice(_deviceDataAccessor, token);
            }
            catch (Exception ex)
            {
                LoggingService.Info(string.Format("Error occured when reading {0}, error message : {1}.", ((IDeviceFunctionGroup)_readableFunctionGroup).GroupName, ex.Message));
                // A null reference is also written to the debug log with a timestamp and a
                // localized message.
                if (ex is NullReferenceException)
                {
                    DateTime date = DateTime.Now;
                    LogMangerService.WriteDebugLog(date, string.Format(Properties.Resources.RealTime_ReadFail, ((IDeviceFunctionGroup)_readableFunctionGroup).GroupName, ex.Message));
                }
                if (ex is OperationCanceledException)
                {
                    throw;
                }
            }
        }
    }

    /// <summary>
    /// Periodically asks the device for its model so traffic keeps flowing on the link; the result
    /// is discarded.
    /// </summary>
    public class KeepConnectionAliveAutoRefresher : AutoRefresher
    {
        private readonly DeviceInfo _deviceInfo;
        private readonly DeviceInfoQuerior _querior;

        public KeepConnectionAliveAutoRefresher(DeviceInfo deviceInfo)
        {
            _deviceInfo = deviceInfo;
            // The querior is built once from the device's communication service and reused on
            // every tick.
            _querior = DeviceInfoQuerior.BuildQuerior(_deviceInfo.DevCommService);
        }

        /// <summary>
        /// The token is ignored and all errors are swallowed, so this refresher only stops through
        /// Stop.
        /// </summary>
        protected override void Refresh(CancellationToken token)
        {
            try
            {
                var model = new DeviceModel();
                _querior.ObtainModelInfo(model);
            }
            catch (Exception) { }
        }
    }
}
