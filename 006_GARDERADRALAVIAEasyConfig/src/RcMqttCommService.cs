/*
 * Runs device communication over an RcMqttClient. Start builds client settings, opens a new client
 * and hands it to RegCommService.ConfigTransport. Stop closes the client and returns the state to
 * Idle. OnLinkEventOccurred turns a link error into up to two stop, wait one second and restart
 * cycles, and calls NotifyCommRestarted after each success. When the server address contains a
 * fixed substring and DevAclEnable is set, RemoteService is initialized in the constructor and
 * supplies the MQTT credentials and client id in place of the configured ones.
 */
using System;
using System.Threading;
using AdvancedConfigManager;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.ZENRIREX.Modbus;

namespace GARDERA.DRALAVIA.EasyConfig
{
    internal class RcMqttCommService : CommService
    {
        /// <summary>
        /// Number of restart attempts made for a single link error.
        /// </summary>
        private const int MaxReconnectTimes = 2;

        private RcMqttClient _rcMqttClient;
        /// <summary>
        /// Set for the whole restart loop, so a link error raised by Stop or Start inside the loop
        /// is thrown right away and does not start a nested loop.
        /// </summary>
        private bool _isReconnecting;

        public RcMqttSettings Settings { get; private set; }

        public RcMqttCommService(CommunicationSettings settings)
            : base(settings)
        {
            Settings = settings.RcMqttConfig;
            _isReconnecting = false;

            // The same condition decides in InitRcMqttClientSettings whether the RemoteService
            // credentials are used, so the two places must stay in step.
            if (Settings.ServerAddress.Contains("maint-dev.example") && AppConfig.CommSettings.DevAclEnable)
            {
                RemoteService.GetInstance().Init(Settings.UserName, Settings.Password, Settings.ServerAddress);
            }
        }

        protected override void OnLinkEventOccurred(object sender, CommLinkEventArgs args)
        {
            // With no session running, a link error is thrown straight away and no reconnection is
            // tried.
            if (State == CommState.Idle && args.Error != null)
            {
                throw new DevCommException(args.Error.Message, args.Error);
            }

            // An exception from the base handler is swallowed while the client is not open, so
            // that reconnection can go ahead; while the client is still open, it is thrown again.
            try
            {
                base.OnLinkEventOccurred(sender, args);
            }
            catch 
            {
                if (HasStarted)
                    throw;
            }

            if (args.Error != null)
            {
                if (_isReconnecting || args.MaxRetryTimesReached)
                {
                    State = CommState.Exception;
                    throw new DevCommException(args.Error.Message, args.Error);
                }

                _isReconnecting = true;
                Exception reconnectEx = null;
                // reconnectEx is cleared at the start of each attempt, so only a failure of the
                // last attempt survives. For example, if the first attempt fails and the second
                // succeeds, nothing is thrown.
                for (int i = 0; i < MaxReconnectTimes; i++)
                {
                    reconnectEx = null;
                    try
                    {
                        Stop();

                        Thread.Sleep(1*1000);

                        Start(2*1000);

                        NotifyCommRestarted();
                    }
                    catch (Exception ex)
                    {
                        reconnectEx = ex;
                        continue;
                    }
                    break;
                }

                // The flag is cleared before the final failure is thrown, so the next link error
                // can start a fresh recovery.
                _isReconnecting = false;
                if (reconnectEx != null)
                {
                    State = CommState.Exception;
                    throw new DevCommException(reconnectEx.Message, reconnectEx);
                }
            }
        }

        public override void Start(int timeout = 2*1000)
        {
            // Does nothing while a client is open. Otherwise the timeout argument replaces the
            // ConnectionTimeout taken from the settings.
            if (_rcMqttClient != null && _rcMqttClient.IsOpen)
                return;

            var clientSetting = InitRcMqttClientSettings(Settings);
            clientSetting.ConnectionTimeout = timeout;
            _rcMqttClient = new RcMqttClient(clientSetting, Settings.ChannelIndex);
            _rcMqttClient.Open();

            RegCommService.ConfigTransport(_rcMqttClient);
        }

        /// <summary>
        /// Unlike the timeout overload, this keeps the ConnectionTimeout from the settings and
        /// relies on the token to cancel the open.
        /// </summary>
        public override void Start(CancellationToken token)
        {
            if (_rcMqttClient != null && _rcMqttClient.IsOpen)
                return;

            var clientSetting = InitRcMqttClientSettings(Settings);
            _rcMqttClient = new RcMqttClient(clientSetting, Settings.ChannelIndex);
            _rcMqttClient.Open(token);

            RegCommService.ConfigTransport(_rcMqttClient);
        }

        public override void Stop()
        {
            // Errors from Close are ignored so the client is always dropped; the state changes to
            // Idle only if a client existed.
            if (_rcMqttClient != null)
            {
                try
                {
                    _rcMqttClient.Close();
                }
                catch
                {
                }
                _rcMqttClient = null;

                State = CommState.Idle;
            }
        }

        public override bool HasStarted
        {
            get { return _rcMqttClient != null && _rcMqttClient.IsOpen; }
        }


        /// <summary>
        /// Calls Ping on the current client, so Start must have succeeded first; otherwise the
        /// field is null.
        /// </summary>
        public String ObtainGatewayDescription()
        {
            return _rcMqttClient.Ping();
        }
        
        /// <summary>
        /// The topic prefix is looked up from the original device type that corresponds to the
        /// configured comm device type.
        /// </summary>
        private ClientSettings InitRcMqttClientSettings(RcMqttSettings settings)
        {
            var clientSetting = new ClientSettings(settings.ServerAddress, settings.ServerPort,
                                                   settings.SmartGateClientId);

            String deviceType = AdvancedConfigManager.OemConfig.ObtainOriginalDevType(settings.CommDevType);
            clientSetting.TopicPrefix = AdvancedConfigManager.MqttTopicConfig.ObtainMqttTopic(deviceType);

            clientSetting.SslEnabled = settings.SslEnabled;
            clientSetting.ConnectionTimeout = settings.ConnectionTimeout;
            clientSetting.KeepAlivePeriod = settings.KeepAlivePeriod;

            if (Settings.ServerAddress.Contains("maint-dev.example") && AppConfig.CommSettings.DevAclEnable)
            {
                clientSetting.UserName = RemoteService.MqttUserName;
                clientSetting.Password = RemoteService.MqttPassword;
                clientSetting.ClientId = RemoteService.GetInstance().GetRemoteClientId(Settings.SmartGateClientId);
            }
            else
            {
                clientSetting.UserName = settings.UserName;
                clientSetting.Password = settings.Password;
            }

            return clientSetting;
        }
    }
}
