/*
 * Runs DL/T 645 communication over an RcMqttClient transport. The constructor builds a
 * DLT645CommServiceImpl, forwards its packet events to the send/receive indicators and the logs,
 * and hooks its link events. Start builds client settings from Settings, opens a fresh client and
 * passes it to ConfigTransport. Stop closes and drops the client and sets State back to Idle. When
 * a link error arrives after start, OnLinkEventOccurred runs stop and start up to
 * MaxReconnectTimes times; the _isReconnecting flag makes link errors during that loop abort
 * instead of starting a nested loop.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    using GARDERA.DRALAVIA.DLT645Config;
    using GARDERA.ZENRIREX.Modbus;
    using System;

    public class DLT645RcMqttCommService : CommService
    {
        // 连接断开时进行重试连接，最大重连次数
        private const int MaxReconnectTimes = 2;

        /// <summary>
        /// Null before Start and after Stop; each Start that finds no open client replaces it with
        /// a new instance.
        /// </summary>
        private RcMqttClient _rcMqttClient;
        /// <summary>
        /// True only while the reconnect loop below is running.
        /// </summary>
        private bool _isReconnecting;

        public RcMqttSettings Settings { get; private set; }

        public DLT645RcMqttCommService(CommunicationSettings settings)
            : base(settings)
        {
            this.Settings = settings.RcMqttConfig;
            // These timeouts are written into the caller's settings object before it reaches
            // DLT645CommServiceImpl, so the app-wide values win over the incoming ones.
            settings.ReadTimeout = AppConfig.CommSettings.ReadTimeout;
            settings.WriteTimeout = AppConfig.CommSettings.WriteTimeout;

            this.DLT645CommService = new DLT645CommServiceImpl(settings);
            this.DLT645CommService.PacketsSent += delegate(object sender, EventArgs args)
            {
                CommStateService.SendData();  // 显示红色发送指示图标
                this.OnPacketsSent(sender, args);
            };
            this.DLT645CommService.PacketsReceived += delegate(object sender, EventArgs args)
            {
                CommStateService.ReceiveData();  // 显示绿色接收指示图标
                this.OnPacketsReceived(sender, args);
            };
            // A link event outside the Idle state marks the state as Exception first, so an error
            // while starting still reaches the override below as Idle and aborts at once; after a
            // start the override may restore the state through a successful reconnect.
            this.DLT645CommService.LinkEventOccurred += delegate
            {
                if (this.State != CommState.Idle)
                {
                    this.State = CommState.Exception;
                }
            };
            // Subscribed after the state-marking delegate above, so that delegate has already run
            // when the override sees the event.
            this.DLT645CommService.LinkEventOccurred += this.OnLinkEventOccurred;
            this.DLT645CommService.PacketsTransferred += delegate(object sender, PacketsTransferredEventArgs arg)
            {
                var currentTime = DateTime.Now;
                LogMangerService.WriteDebugLog(currentTime, arg.PacketMessage);
                GARDERA.DRALAVIA.EasyConfig.CommLogFileManager.Write(string.Format("[{0}] {1}",
                    currentTime.ToString(Properties.Resources.Format_DateTime), arg.PacketMessage));
            };

            // 安全增强：如果连接云平台，且认证文件允许临时访问权限，则根据硬件生成临时账号
            if (Settings.ServerAddress.Contains("platform-dev.example") && AppConfig.CommSettings.DevAclEnable)
            {
                // Under the same condition, InitRcMqttClientSettings later takes its credentials
                // from RemoteService, so this Init has to come before any Start.
                RemoteService.GetInstance().Init(Settings.UserName, Settings.Password, Settings.ServerAddress);
            }
        }

        protected override void OnLinkEventOccurred(object sender, CommLinkEventArgs args)
        {
            if (State == CommState.Idle && args.Error != null) // 启动时即出错，立即中止
            {
                throw new DevCommException(args.Error.Message, args.Error);
            }

            // Exceptions from the base handler are swallowed while no client is open, so a startup
            // failure still reaches the error handling below.
            try
            {
                base.OnLinkEventOccurred(sender, args);
            }
            catch
            {
                if (this.HasStarted) // 已经正常启动时，要立即抛出异常让客户端感知
                {
                    throw;
                }
            }

            if (args.Error != null)
            {
                // Without this check, a link error raised while the loop restarts the client would
                // start a second retry loop inside the first.
                if (_isReconnecting || args.MaxRetryTimesReached) // 进行连接重试时的中间异常或者达到了最大重试次数，立即中止
                {
                    State = CommState.Exception;
                    throw new DevCommException(args.Error.Message, args.Error);
                }

                _isReconnecting = true;
                Exception reconnectException = null;
                // 已经正常启动时，连接断开时可以尝试重新连接
                for (int retryTime = 0; retryTime < MaxReconnectTimes; retryTime++)
                {
                    reconnectException = null;
                    try
                    {
                        this.Stop();
                        System.Threading.Thread.Sleep(1000); // 关闭完成后先等一会（主要是为了等待服务器清除之前的session）
                        // Stop has just set _rcMqttClient to null, so this call builds a new
                        // client instead of returning early.
                        this.Start(2000);
                        NotifyCommRestarted(); // 通讯重新建立后，必须在底层重新请求Profile
                    }
                    catch (Exception exception)
                    {
                        reconnectException = exception;
                        continue;
                    }
                    break;
                }
                // Cleared before any throw, so a later disconnect can start a new round of
                // retries.
                _isReconnecting = false;

                if (reconnectException != null) // 达到最大重试次数仍未成功
                {
                    State = CommState.Exception;
                    throw new DevCommException(reconnectException.Message, reconnectException);
                }
            }
        }

        public override void Start(int timeout = 2000)
        {
            // An existing client that is no longer open is not reused; a new one is built below.
            if (_rcMqttClient != null && _rcMqttClient.IsOpen)
            {
                return;
            }
            var settings = InitRcMqttClientSettings(Settings);
            // The caller's timeout replaces the ConnectionTimeout copied from Settings.
            settings.ConnectionTimeout = timeout;
            _rcMqttClient = new RcMqttClient(settings, Settings.ChannelIndex);
            _rcMqttClient.Open();
            DLT645CommService.ConfigTransport(_rcMqttClient);
        }

        public override void Start(System.Threading.CancellationToken token)
        {
            if (_rcMqttClient != null && _rcMqttClient.IsOpen)
            {
                return;
            }
            // This overload keeps Settings.ConnectionTimeout and relies on the token for
            // cancellation.
            var settings = InitRcMqttClientSettings(Settings);
            
            _rcMqttClient = new RcMqttClient(settings, Settings.ChannelIndex);
            _rcMqttClient.Open(token);

            DLT645CommService.ConfigTransport(_rcMqttClient);
        }

        /// <summary>
        /// Gracefully cleans up communication resources, so any exception thrown here is just ignored.
        /// </summary>
        public override void Stop()
        {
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
                // State is only reset when a client existed, so a second Stop call leaves State as
                // it is.
                State = CommState.Idle;
            }
        }

        /// <summary>
        /// 判断通讯是否已启动成功
        /// </summary>
        /// <value>
        ///   <c>true</c> if successfully started; otherwise, <c>false</c>.
        /// </value>
        public override bool HasStarted
        {
            get { return _rcMqttClient != null && _rcMqttClient.IsOpen; }
        }

        /// <summary>
        /// 获取网关配置信息
        /// </summary>
        public string ObtainGatewayDescription()
        {
            // Requires a started service, because _rcMqttClient is null before Start and after
            // Stop.
            return _rcMqttClient.Ping();
        }

        #region 私有方法

        private ClientSettings InitRcMqttClientSettings(RcMqttSettings settings)
        {
            var newSettings = new ClientSettings(settings.ServerAddress, settings.ServerPort, settings.SmartGateClientId);
            
            // 根据设备类型获取实际的产品串
            var devType = AdvancedConfigManager.OemConfig.ObtainOriginalDevType(settings.CommDevType);
            // The topic prefix comes from the original device type that CommDevType maps to, not
            // from CommDevType itself.
            newSettings.TopicPrefix = AdvancedConfigManager.MqttTopicConfig.ObtainMqttTopic(devType);

            newSettings.SslEnabled = settings.SslEnabled;
            newSettings.ConnectionTimeout = settings.ConnectionTimeout;
            newSettings.KeepAlivePeriod = settings.KeepAlivePeriod;

            // 如果连接云平台上，且认证文件允许临时访问权限，则采用临时账号进行验证
            if (Settings.ServerAddress.Contains("platform-dev.example") && AppConfig.CommSettings.DevAclEnable)
            {
                newSettings.UserName = RemoteService.MqttUserName;
                newSettings.Password = RemoteService.MqttPassword;
                newSettings.ClientId = RemoteService.GetInstance().GetRemoteClientId(Settings.SmartGateClientId);
            }
            else
            {
                newSettings.UserName = settings.UserName;
                newSettings.Password = settings.Password;
            }
            return newSettings;
        }
        #endregion
    }
}
