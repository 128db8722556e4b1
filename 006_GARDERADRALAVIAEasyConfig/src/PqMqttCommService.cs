/*
 * A communication service that opens an MQTT client and hands it to the register communication
 * service as its transport. The constructor builds the client settings once from
 * settings.RcMqttConfig; each Start creates a new client from those same settings. When a link
 * error arrives, OnLinkEventOccurred runs a bounded Stop, wait and Start loop. A flag stops a
 * failure raised during that loop from starting another loop. Any failure that is not recovered
 * sets State to Exception and throws DevCommException.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Controls;

using GARDERA.DRALAVIA.DLT645Config;
using GARDERA.DRALAVIA.Toolkits;
using GARDERA.ZENRIREX.Modbus;

namespace GARDERA.DRALAVIA.EasyConfig
{
    class PqMqttCommService : CommService
    {
        /// <summary>
        /// Each attempt waits 1000 ms before Start, so a full failed loop sleeps about 2 seconds
        /// plus connect time.
        /// </summary>
        private const int MaxReconnectTimes = 2;

        private MqttPqClient _mqttClient;
        private PqClientSettings _pqMqttSettings;
        /// <summary>
        /// True only while the reconnect loop runs; a link error arriving then is treated as final
        /// rather than retried.
        /// </summary>
        private bool _isReconnecting;

        public string SerialNumber { get; set; }

        #region Constructors and Destructor

        public PqMqttCommService(CommunicationSettings settings)
            : base(settings)
        {
            RcMqttSettings mqtt = settings.RcMqttConfig;

            // Read before the settings are built, because all three topics embed this value.
            SerialNumber = mqtt.SmartGateClientId;

            // A new Guid client id is generated once per service instance and reused on every
            // reconnect, because Start reuses this object. Commands are published to the cmd
            // topic; replies are expected on call_reply and cmd_reply.
            _pqMqttSettings = new PqClientSettings()
            {
                ServerAddress = mqtt.ServerAddress,
                ServerPort = mqtt.ServerPort,
                ClientId = Guid.NewGuid().ToString(),
                ConnectionTimeout = 3000,
                KeepAlivePeriod = 300,
                UserName = mqtt.UserName,
                Password = mqtt.Password,
                PublishTimeout = 3*1000,
                ReadFileTimeout =3*1000,
                ReceiveTimeout = 3 * 1000,
                WriteFileTimeout = 2*1000,
                SslEnabled = true,
                PublishTopic = string.Format("/device/YOUR_PRODUCT_KEY/{0}/cmd", SerialNumber),
                SubscribTopic = string.Format("/device/YOUR_PRODUCT_KEY/{0}/call_reply", SerialNumber),
                SubscribTopic2 = string.Format("/device/YOUR_PRODUCT_KEY/{0}/cmd_reply", SerialNumber),

                ProTo = 0,
                ChildDevId = 0x0,
            };
            _isReconnecting = false;
        }
        #endregion
        /// <summary>
        /// Decides between throwing at once and reconnecting. Idle with an error throws
        /// immediately. Otherwise the base handler runs first. An error during an earlier
        /// reconnect, or after the retry limit, is final. Any other error starts the reconnect
        /// loop.
        /// </summary>
        protected override void OnLinkEventOccurred(object sender, CommLinkEventArgs args)
        {
            //先断开,然后尝试在指定次数内重连
            if (State == CommState.Idle && args.Error != null)
            {
                // Stop sets State to Idle, so errors reported after stopping surface directly
                // instead of reviving the link.
                throw new DevCommException(args.Error.Message, args.Error);
            }

            //在WPF中，子线程抛出异常可能会被中止(如果先响应了Window.LDUnhandledException事件)，需要在子线程中捕获异常，单独处理
            try
            {
                base.OnLinkEventOccurred(sender, args);
            }
            catch
            {
                //连续抛出的异常已经在Start函数中捕获并处理了，否则异常还是要正常抛出
                if (HasStarted)
                {
                    // The base handler's exception is rethrown only while the client is still
                    // open; otherwise it is dropped and this method continues.
                    throw;
                }
            }

            if (args.Error != null)
            {
                //连续重连多次仍然无法连接或重连时引发了错误
                if (_isReconnecting || args.MaxRetryTimesReached)
                {
                    // Marks the service unusable before throwing, so callers reading State see the
                    // failure.
                    State = CommState.Exception;
                    throw new DevCommException(args.Error.Message, args.Error);
                }

                //正在重连时，不会再次尝试重连
                _isReconnecting = true;
                Exception ex = null;

                //最多尝试重连MaxReconnectTimes次
                for (int i = 0; i < MaxReconnectTimes; ++i)
                {
                    // Cleared each pass, so a failure on the first attempt does not survive a
                    // successful second one. If both attempts fail, ex holds the second error.
                    ex = null;

                    try
                    {
                        // Stop closes and clears the client, so the following Start opens a new
                        // one instead of returning early on the old one.
                        Stop();

                        Thread.Sleep(1000);

                        Start();

                        // Reached only when Start did not throw; a failed attempt skips the
                        // restart notice.
                        NotifyCommRestarted();
                    }
                    catch (Exception iex)
                    {
                        ex = iex;
                        continue;
                    }

                    break;
                }

                // Reset before any throw, so later link errors can start a new reconnect loop.
                _isReconnecting = false;
                if (ex != null)
                {
                    State = CommState.Exception;
                    throw new DevCommException(ex.Message, ex);
                }
            }
        }

        #region Public Methods and Operators

        public override void Start(int timeout = 2000)
        {
            // Returns early while a client is open, so Start can be called repeatedly.
            if (_mqttClient != null && _mqttClient.IsOpen)
            {
                return;
            }

            _mqttClient = new MqttPqClient(_pqMqttSettings);
            _mqttClient.Open();
            RegCommService.ConfigTransport(_mqttClient);
        }

        public override void Start(CancellationToken token)
        {
            if (_mqttClient != null && _mqttClient.IsOpen)
            {
                return;
            }

            _mqttClient = InitMqttClient(_pqMqttSettings);
            _mqttClient.Open(token);
            // Configured only after Open succeeds, so the register service is not given a client
            // that failed to open.
            RegCommService.ConfigTransport(_mqttClient);
        }

        public override void Stop()
        {
            if (_mqttClient != null)
            {
                try
                {
                    // Close errors are ignored, so Stop always clears the client and sets Idle
                    // whenever a client exists.
                    _mqttClient.Close();
                }
                catch
                {
                   
                }

                _mqttClient = null;
                State = CommState.Idle;
            }
        }

        public override bool HasStarted
        {
            get
            {
                // Reports started only while a client exists and is open; OnLinkEventOccurred
                // relies on this to decide whether to rethrow.
                return (_mqttClient != null && _mqttClient.IsOpen);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds a client with the same settings Start(int) uses directly.
        /// </summary>
        private MqttPqClient InitMqttClient(PqClientSettings settings)
        {
            MqttPqClient client = new MqttPqClient(settings);

            return client;
        }
        #endregion
    }
}
