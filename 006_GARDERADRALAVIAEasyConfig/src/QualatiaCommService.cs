/*
 * Runs device communication over a QualatiaServer: Start builds the server from the service port
 * and the global read and write timeouts, starts it with the saved device id, subscribes to its
 * link errors and routes Modbus RTU register traffic through it. Link errors flow from the server
 * into OnLinkEventOccurred, which tries a bounded reconnect by stopping, waiting and restarting
 * with the last known device id. State, Settings.DeviceQualatiaId and _isReconnecting are shared
 * between that error path and Start and Stop. Firmware upgrades run on a TaskExecutor and report
 * progress through UpgradeProgressChanged, with -1 signalling failure.
 */
using System;
using System.IO.Ports;
using System.Threading;
using GARDERA.ZENRIREX.Modbus;
using System.IO;
using System.ComponentModel;

namespace GARDERA.DRALAVIA.EasyConfig
{
    class QualatiaCommService : CommService
    {
        /// <summary>
        /// Restart attempts per link error before the service gives up and enters the exception
        /// state.
        /// </summary>
        private const int MaxReconnectTimes = 2;

        private QualatiaServer _qualatiaServer;
        /// <summary>
        /// Set while the reconnect loop runs, so an error raised during that loop fails at once
        /// instead of starting a nested reconnect.
        /// </summary>
        private bool _isReconnecting;

        public string ConnectedDeviceId
        {
            get
            {
                // Null while no server exists, which is the case after Stop.
                return _qualatiaServer != null ? _qualatiaServer.DeviceId : null;
            }
        }

        public QualatiaCommService(CommunicationSettings settings)
            : base(settings)
        {
            Settings = settings.QualatiaConfig;
        }

        public QualatiaSettings Settings { get; private set; }

        public override bool HasStarted
        {
            get { return _qualatiaServer != null && _qualatiaServer.HasStarted; }
        }

        protected override void OnLinkEventOccurred(object sender, CommLinkEventArgs args)
        {
            // An error that arrives while idle is not recovered; it is rethrown at once as a
            // DevCommException.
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
                // A failure in the base handler propagates only while the server is still running;
                // otherwise the reconnect logic below still gets its chance.
                if (HasStarted)
                    throw;
            }
            if (args.Error != null)
            {
                // A second error during reconnection, or one already flagged as out of retries,
                // ends in the exception state without another attempt.
                if (_isReconnecting || args.MaxRetryTimesReached)
                {
                    State = CommState.Exception;
                    throw new DevCommException(args.Error.Message, args.Error);
                }

                _isReconnecting = true;

                Exception exception = null;
                for (int retryTimess = 0; retryTimess < MaxReconnectTimes; retryTimess++)
                {
                    exception = null;
                    try
                    {
                        // The current device id is saved before Stop drops the server, so the
                        // following Start reattaches to the same device.
                        Settings.DeviceQualatiaId = _qualatiaServer.DeviceId;

                        Stop();
                        // Stop has just set State to Idle; after a one-second pause the server is
                        // restarted with a 20-second timeout.
                        Thread.Sleep(1000);
                        Start(20 * 1000);
                        NotifyCommRestarted();
                    }
                    catch (Exception error)
                    {
                        exception = error;
                        continue;
                    }

                    // Leaves the loop after the first successful restart; with MaxReconnectTimes
                    // at 2, at most two restarts are tried and only the last failure is reported.
                    break;
                }
                _isReconnecting = false;
                if (exception != null)
                {
                    State = CommState.Exception;
                    throw new DevCommException(exception.Message, exception);
                }

            }
        }

        public override void Start(int timeout = 2 * 1000)
        {
            // Returns early when already running, so repeated calls keep the existing server.
            if (HasStarted)
                return;

            var serverSettings = InitQualatiaServerSettings(Settings);
            _qualatiaServer = new QualatiaServer(serverSettings);

            _qualatiaServer.Start(timeout, Settings.DeviceQualatiaId);
            // The link-error handler is attached only after the server start has returned without
            // throwing.
            _qualatiaServer.LinkErrorOccurred += OnServerLinkErrorOccurred;
            // From here on, register reads and writes go through this RTU client wrapping the new
            // server.
            RegCommService.ConfigTransport(new QualatiaModbusRtuClient(_qualatiaServer));
        }

        public override void Start(CancellationToken token)
        {
            // Same sequence as the timeout overload, except that the server start is bounded by
            // the cancellation token.
            if (HasStarted)
                return;

            var serverSettings = InitQualatiaServerSettings(Settings);
            _qualatiaServer = new QualatiaServer(serverSettings);

            _qualatiaServer.Start(token, Settings.DeviceQualatiaId);
            _qualatiaServer.LinkErrorOccurred += OnServerLinkErrorOccurred;
            RegCommService.ConfigTransport(new QualatiaModbusRtuClient(_qualatiaServer));
        }

        public override void Stop()
        {
            // Errors from stopping the server are swallowed; the reference is dropped and State
            // returns to Idle only when a server existed.
            if (_qualatiaServer != null)
            {
                try
                {
                    _qualatiaServer.Stop();
                }
                catch
                {
                }
                _qualatiaServer = null;
                State = CommState.Idle;
            }
        }

        public event EventHandler<ProgressChangedEventArgs> UpgradeProgressChanged;

        public void StartUpgrade(string firmwareFilePath)
        {
            var qualatiaUpgradeTask = new TaskExecutor(this);
            // Progress is forwarded only while the upgrade delegate runs; the completion callback
            // detaches the handler whether or not the upgrade succeeded.
            qualatiaUpgradeTask.BeginExecute(() =>
            {
                _qualatiaServer.UpgradeProgressChanged += OnUpgradeProgressChanged;
                _qualatiaServer.UpgradeDevice(firmwareFilePath, 120 * 1000);
            }, (s, args) =>
            {
                _qualatiaServer.UpgradeProgressChanged -= OnUpgradeProgressChanged;
                if (args.Error != null)
                {
                    // A failure is reported as progress -1 carrying the error message.
                    NotifyUpgradeProgress(-1, args.Error.Message);
                }
            });
        }

        private QualatiaCommSettings InitQualatiaServerSettings(QualatiaSettings settings)
        {
            var serverSettings = new QualatiaCommSettings
                                         {
                                             Port = settings.ServicePort,
                                             ReadTimeout = AppConfig.CommSettings.ReadTimeout,
                                             WriteTimeout = AppConfig.CommSettings.WriteTimeout
                                         };
            return serverSettings;
        }

        private void OnServerLinkErrorOccurred(object sender, ErrorEventArgs args)
        {
            // Server errors are wrapped as link events with the second flag false, so they go
            // through the same reconnect handling.
            OnLinkEventOccurred(sender, new CommLinkEventArgs(args.GetException(), false));
        }

        private void OnUpgradeProgressChanged(object sender, ProgressChangedEventArgs args)
        {
            NotifyUpgradeProgress(args.ProgressPercentage, args.UserState);
        }

        private void NotifyUpgradeProgress(int percentage, object message)
        {
            var args = new ProgressChangedEventArgs(percentage, message);
            EventNotifier.NotifyEvent(this, UpgradeProgressChanged, args);
        }
    }
}
