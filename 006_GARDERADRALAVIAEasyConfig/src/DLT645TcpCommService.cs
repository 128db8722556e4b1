/*
 * A TCP communication service that opens a TcpClient and hands it to a DLT645 protocol service,
 * which does the packet work. The constructor copies read and write timeouts from the application
 * config into the settings before creating that service. It then wires the service's events: sent
 * and received packets update the comm state service and are forwarded, link events set State to
 * Exception before the base handler runs, and transferred packets are written to the debug log and
 * the comm log file. Start connects only when no connected client exists.
 */
using System;
using System.IO.Ports;
using System.Net.Sockets;
using System.Threading;

using GARDERA.DRALAVIA.DLT645Config;

namespace GARDERA.DRALAVIA.EasyConfig
{
    class DLT645TcpCommService : TcpCommService
    {

        #region Constructors and Destructor

        public DLT645TcpCommService(CommunicationSettings settings)
            : base(settings)
        {
            // Overwrites the timeouts in the given settings before it is passed to the protocol
            // service, so the application-wide values apply.
            settings.ReadTimeout = AppConfig.CommSettings.ReadTimeout;
            settings.WriteTimeout = AppConfig.CommSettings.WriteTimeout;
            DLT645CommService = new DLT645CommServiceImpl(settings);
            DLT645CommService.PacketsSent += (sender, args) => { 
                CommStateService.SendData(); 
                OnPacketsSent(sender, args);
            };
            DLT645CommService.PacketsReceived += (sender, args) => { 
                CommStateService.ReceiveData(); 
                OnPacketsReceived(sender, args);
            };
            // Registered before OnLinkEventOccurred, so State is already Exception when the base
            // handler runs.
            DLT645CommService.LinkEventOccurred += (sender, arg) => { State = CommState.Exception; };
            DLT645CommService.LinkEventOccurred += OnLinkEventOccurred;
            DLT645CommService.PacketsTransferred += (sender, arg) => 
            {
                // One timestamp is shared by both logs, so matching entries carry the same time.
                DateTime now = DateTime.Now;
                LogMangerService.WriteDebugLog(now, arg.PacketMessage);
                CommLogFileManager.Write(string.Format("[{0}] {1}", now.ToString(Properties.Resources.Format_DateTime), arg.PacketMessage));
            };
        }
        #endregion
                 
        #region Public Methods and Operators

        public override void Start(int timeout = 2000)
        {
            // Repeated calls while connected do nothing; otherwise a new TcpClient replaces the
            // old one.
            if (_tcpClient != null && _tcpClient.Connected)
            {
                return;
            }

            // The current thread's culture name is passed to the connect helper, which is disposed
            // once the connect call returns.
            var cul = Thread.CurrentThread.CurrentCulture.Name;
            _tcpClient = new TcpClient();
            using (var connectHelper = new TcpClientConnectHelper(cul))
            {
                connectHelper.Connect(_tcpClient, Settings, timeout);
            }

            // Runs only if Connect returned without throwing, so the protocol service never
            // receives an unconnected client through this path.
            DLT645CommService.ConfigTransport(_tcpClient);
        }

        /// <summary>
        /// Same sequence as the timeout overload, but the connect can be cancelled through the
        /// token.
        /// </summary>
        public override void Start(CancellationToken token)
        {
            if (_tcpClient != null && _tcpClient.Connected)
            {
                return;
            }

            var cul = Thread.CurrentThread.CurrentCulture.Name;
            _tcpClient = new TcpClient();
            using (var connectHelper = new TcpClientConnectHelper(cul))
            {
                connectHelper.Connect(_tcpClient, Settings, token);
            }

            DLT645CommService.ConfigTransport(_tcpClient);
        }
        #endregion
    }
}
