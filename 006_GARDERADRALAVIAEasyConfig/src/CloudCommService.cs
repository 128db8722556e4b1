/*
 * Runs device communication over a cloud client built from the MQTT section of the communication
 * settings. Start creates and opens the client, then passes it to RegCommService as its transport.
 * Stop closes and discards the client and returns the state to Idle. When a link event carries an
 * error, OnLinkEventOccurred makes up to MaxReconnectTimes Stop/Start cycles. If every cycle
 * fails, it sets the Exception state and throws DevCommException. HasStarted is derived purely
 * from whether the client exists and is open.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    using System;
    using System.Threading;

    using CETIASP = GARDERA.ZENRIREX.Modbus;

    internal class CloudCommService : CommService
    {
        /// <summary>
        /// Upper bound on Stop/Start cycles for one link error; a cycle that succeeds ends the loop
        /// early.
        /// </summary>
        private const int MaxReconnectTimes = 2;

        private CETIASP.CloudClient _cloudClient;
        /// <summary>
        /// True only while the reconnect loop runs, so a link error handled during it fails
        /// immediately instead of starting another loop.
        /// </summary>
        private bool _isReconnecting;

        #region Constructors & Destructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="CloudCommService" /> class.
        /// </summary>
        /// <param name="settings">The communciaiton settings.</param>
        public CloudCommService(CommunicationSettings settings)
            : base(settings)
        {
            this.Settings = settings.RcMqttConfig;
            this._isReconnecting = false;
        }

        #endregion

        #region Properties

        /// <summary>
        ///     Gets the setting.
        /// </summary>
        public RcMqttSettings Settings { get; private set; }

        #endregion

        #region Event Handlers

        protected override void OnLinkEventOccurred(object sender, CommLinkEventArgs args)
        {
            // Once in the Exception state, further errors are thrown straight away without calling
            // the base handler or trying to reconnect.
            if (this.State == CommState.Exception && args.Error != null)
            {
                throw new DevCommException(args.Error.Message, args.Error);
            }

            // Exceptions from the base handler are swallowed only while the client is not open;
            // when HasStarted is true they propagate.
            try
            {
                base.OnLinkEventOccurred(sender, args);
            }
            catch
            {
                if (this.HasStarted)
                {
                    throw;
                }
            }

            if (args.Error != null)
            {
                if (this._isReconnecting || args.MaxRetryTimesReached)
                {
                    this.State = CommState.Exception;

                    throw new DevCommException(args.Error.Message, args.Error);
                }

                // Set before the loop and cleared after it at 221, on both success and failure, so
                // the flag never stays set past this call.
                this._isReconnecting = true;
                Exception lastException = null;
                for (var i = 0; i < MaxReconnectTimes; i++)
                {
                    // Reset on every pass so a later successful cycle clears an earlier failure.
                    // Example: attempt one throws and attempt two succeeds, so lastException ends
                    // null and nothing is thrown.
                    lastException = null;
                    try
                    {
                        this.Stop();
                        Thread.Sleep(1000);
                        //NOTE: 程序设备的共享客户端端口将会释放太晚，所以对Cloud要用指定的超时时间。
                        this.Start(2000);
                        this.NotifyCommRestarted();
                    }
                    catch (Exception e)
                    {
                        lastException = e;
                        continue;
                    }

                    break;
                }

                this._isReconnecting = false;
                if (lastException != null)
                {
                    this.State = CommState.Exception;
                    throw new DevCommException(lastException.Message, lastException);
                }
            }
        }

        #endregion

        #region Overridden methods

        /// <summary>
        /// Returns early if a client is already open; otherwise the timeout argument replaces the
        /// ConnectionTimeout taken from the settings.
        /// </summary>
        public override void Start(int timeout = 2000)
        {
            if (this._cloudClient != null && this._cloudClient.IsOpen) return;
            var settings = this.InitRcMqttClientSettings(this.Settings);
            settings.ConnectionTimeout = timeout;
            this._cloudClient = new CETIASP.CloudClient(settings);
            this._cloudClient.Open();
            this.RegCommService.ConfigTransport(this._cloudClient);
        }

        /// <summary>
        /// Unlike Start(int), this keeps the ConnectionTimeout from the settings and lets the token
        /// cancel Open.
        /// </summary>
        public override void Start(CancellationToken token)
        {
            if (this._cloudClient != null && this._cloudClient.IsOpen) return;
            var settings = this.InitRcMqttClientSettings(this.Settings);
            this._cloudClient = new CETIASP.CloudClient(settings);
            this._cloudClient.Open(token);
            this.RegCommService.ConfigTransport(this._cloudClient);
        }

        /// <summary>
        /// Errors from Close are ignored so the client is always dropped and the state reset; with
        /// no client nothing changes, including State.
        /// </summary>
        public override void Stop()
        {
            if (this._cloudClient != null)
            {
                try
                {
                    this._cloudClient.Close();
                }
                catch { }
                this._cloudClient = null;
                this.State = CommState.Idle;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the communication service has been started.
        /// </summary>
        public override bool HasStarted
        {
            get { return this._cloudClient != null && this._cloudClient.IsOpen; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Initializes MQTT client settings.
        /// </summary>
        /// <returns>
        /// The <see cref="CETIASP.CloudSettings" />.
        /// </returns>
        private CETIASP.CloudSettings InitRcMqttClientSettings(RcMqttSettings settings)
        {
            // The client id is split on '_' into two parts: "A_B" gives "A" and "B", and "A_B_C"
            // uses "A" and "B". An id with no underscore gives two empty strings.
            var smartGateClientId = settings.SmartGateClientId.Split('_');

            if (smartGateClientId.Length < 2)
            {
                smartGateClientId = new[] { string.Empty, string.Empty };
            }

            return new CETIASP.CloudSettings(
                settings.ServerAddress,
                settings.ServerPort,
                smartGateClientId[0],
                smartGateClientId[1])
            {
                UserName = settings.UserName,
                Password = settings.Password,
                Protocol = 0,
                SslEnabled = settings.SslEnabled,
                ConnectionTimeout = settings.ConnectionTimeout,
                KeepAlivePeriod = settings.KeepAlivePeriod
            };
        }

        #endregion

    }
}
