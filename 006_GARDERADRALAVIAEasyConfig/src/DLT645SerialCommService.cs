/*
 * Routes serial-port communication through a DLT645 communication service instead of the base
 * serial handling. The constructor wires that service's sent, received, link and transfer events
 * into the comm-state service and this object's own handlers. It also logs each transferred packet
 * with a timestamp.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    using System;
    using System.IO.Ports;
    using System.Threading;

    using CETIASPDLT645 = GARDERA.DRALAVIA.DLT645Config;

    internal class DLT645SerialCommService : SerialCommService
    {
        public DLT645SerialCommService(CommunicationSettings settings)
            : base(settings)
        {
            // Overwrites the caller's settings object with the application-wide timeouts. This
            // happens before the DLT645 service at 375 is constructed from it.
            settings.ReadTimeout = AppConfig.CommSettings.ReadTimeout;
            settings.WriteTimeout = AppConfig.CommSettings.WriteTimeout;
            this.DLT645CommService = new CETIASPDLT645.DLT645CommServiceImpl(settings);
            this.DLT645CommService.PacketsSent += (sender, args) =>
            {
                CommStateService.SendData();
                this.OnPacketsSent(sender, args);
            };
            this.DLT645CommService.PacketsReceived += (sender, args) =>
            {
                CommStateService.ReceiveData();
                this.OnPacketsReceived(sender, args);
            };
            this.DLT645CommService.LinkEventOccurred += this.OnLinkEventOccurred;
            this.DLT645CommService.PacketsTransferred += (sender, arg) =>
            {
                var time = DateTime.Now;
                LogMangerService.WriteDebugLog(time, arg.PacketMessage);
                CommLogFileManager.Write(string.Format("[{0}] {1}", time.ToString(Properties.Resources.Format_DateTime), arg.PacketMessage));
            };
        }

        #region Methods

        /// <summary>
        /// Hands the opened serial port to the DLT645 service, so all traffic goes through it.
        /// </summary>
        protected override void ConfigTransport(SerialPort serialPort, CancellationToken token)
        {
            this.DLT645CommService.ConfigTransport(serialPort);
        }

        #endregion
    }
}
