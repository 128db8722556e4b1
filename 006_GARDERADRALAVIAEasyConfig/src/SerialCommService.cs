/*
 * Serial-port transport for CommService. Start and Stop open and close a SerialPort under one
 * static lock. The port is configured from the instance's SerialSettings plus the app-wide RTS,
 * DTR and encoding settings, and is then handed to RegCommService.ConfigTransport. Link events
 * from the port are handled under the same lock. Outside listeners are notified, and on an error
 * the port is closed and reopened up to MaxReconnectTimes times. If that fails, State becomes
 * Exception and a DevCommException is thrown.
 */
using System;
using System.Text;
using System.IO.Ports;
using System.Threading;

namespace GARDERA.DRALAVIA.EasyConfig
{
    class SerialCommService : CommService
    {
        public SerialSettings Settings { get; private set; }

        public SerialCommService(CommunicationSettings settings)
            :base(settings)
        {
            Settings = settings.SerialConfig;
            _isReconnecting = false;
        }

        /// <summary>
        /// Taking ReconnectLock here keeps a reconnect from interleaving with a Start or Stop
        /// running on another thread.
        /// </summary>
        protected override void OnLinkEventOccurred(object sender, CommLinkEventArgs args)
        {
            // 在 StreamPort 线程中，触发重连
            lock (ReconnectLock)
            {
                HandleCommLinkError(sender, args);
            }
        }

        private void HandleCommLinkError(object sender, CommLinkEventArgs args)
        {
            // An error while idle is thrown at once, without notifying listeners or trying to
            // reconnect.
            if (State == CommState.Idle && args.Error != null)
            {
                throw new DevCommException(args.Error.Message, args.Error);
            }

            // 通知外部
            base.OnLinkEventOccurred(sender, args);

            // Events without an Error only notify listeners; nothing is restarted.
            if(args.Error != null)
            {
                // 如果已经在重连，又出现通讯错误，则需要通知界面
                // 不能再去重连了，因为 Stop() 和 Start() 都触发 Thread.Join，会阻塞 ASA 从而导致死锁
                if (_isReconnecting || args.MaxRetryTimesReached)
                {
                    State = CommState.Exception;
                    throw new DevCommException(args.Error.Message, args.Error);
                }

                _isReconnecting = true;

                //进行重连
                Exception tdEx = null;
                // With MaxReconnectTimes = 2: if the first attempt throws, tdEx keeps that
                // exception and the loop tries again. A second success clears tdEx and breaks; a
                // second failure leaves tdEx holding the last exception.
                for (int i = 0; i < MaxReconnectTimes; ++i)
                {
                    tdEx = null;
                    try
                    {
                        // StopInternal sets State to Idle when it closes an open port, so the
                        // restart begins from a closed, nulled port.
                        StopInternal();

                        Thread.Sleep(500);

                        // The reconnect passes CancellationToken.None, so it cannot be cancelled
                        // from outside.
                        StartInternal(CancellationToken.None);

                        // 重连成功，通知外部
                        NotifyCommRestarted();
                    }
                    catch(Exception ex)
                    {
                        tdEx = ex;
                        continue;
                    }
                    
                    break;
                }
                // The flag is cleared whether the attempts succeeded or not, so a later
                // independent error may reconnect again.
                _isReconnecting = false;

                // 若第二次重连也失败了，则抛给UI形成通讯异常
                if (tdEx != null)
                {
                    State = CommState.Exception;
                    throw new DevCommException(tdEx.Message, tdEx);
                }
            }
        }

        public override void Start(int timeout = 2000)
        {
            lock (ReconnectLock)
            {
                StartInternal(CancellationToken.None);
            }
        }

        public override void Start(CancellationToken token)
        {
            lock (ReconnectLock)
            {
                StartInternal(token);
            }
        }

        private void StartInternal(CancellationToken token)
        {
            // Starting an already open port does nothing, so repeated Start calls are harmless.
            if (_serialPort != null && _serialPort.IsOpen)
            {
                return;
            }

            _serialPort = new SerialPort();
            _serialPort.PortName = Settings.PortName;
            _serialPort.BaudRate = Settings.Baudrate;
            _serialPort.DataBits = Settings.DataBits;
            _serialPort.Parity = Settings.Parity;
            _serialPort.StopBits = Settings.StopBits;
            _serialPort.RtsEnable = AppConfig.CommSettings.RtsOn;
            _serialPort.DtrEnable = AppConfig.CommSettings.DtrOn;
            // Values other than 0 and 1 leave the SerialPort's default encoding in place.
            switch(AppConfig.CommSettings.SerialEncoding)
            {
                case 0:     _serialPort.Encoding = Encoding.ASCII;                      break;
                case 1:     _serialPort.Encoding = Encoding.GetEncoding("gb2312");      break;
            }
            _serialPort.Open();

            ConfigTransport(_serialPort, token);
        }

        /// <summary>
        /// Virtual hook, run after the port is open, for subclasses to attach a different transport
        /// to the same port.
        /// </summary>
        protected virtual void ConfigTransport(SerialPort serialPort, CancellationToken token)
        {
            RegCommService.ConfigTransport(serialPort, token);
        }

        public override void Stop()
        {
            lock (ReconnectLock)
            {
                StopInternal();
            }
        }

        private void StopInternal()
        {
            if (_serialPort != null && _serialPort.IsOpen)
            {
                _serialPort.Close();
                // Nulling the field makes HasStarted false and forces StartInternal to build a
                // fresh SerialPort next time.
                _serialPort = null;
                State = CommState.Idle;
            }
        }

        public override bool HasStarted
        {
            get
            {
                return _serialPort != null && _serialPort.IsOpen;
            }
        }

        private SerialPort _serialPort;

        /// <summary>
        /// Static, so every SerialCommService instance in the process serializes starts, stops and
        /// reconnects on this one lock.
        /// </summary>
        private static readonly Object ReconnectLock = new Object();
        private const int MaxReconnectTimes = 2;
        private bool _isReconnecting;
    }
}
