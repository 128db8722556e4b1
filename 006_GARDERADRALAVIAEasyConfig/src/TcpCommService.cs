/*
 * Runs device communication over a TcpClient. Start connects a new client through
 * TcpClientConnectHelper, with either a timeout or a cancellation token, and hands it to
 * RegCommService.ConfigTransport. OnLinkEventOccurred retries a lost link with up to two stop,
 * wait one second and restart cycles, and ends in the Exception state if they all fail. Protected
 * helpers write and read raw bytes on the network stream and probe whether the socket still looks
 * connected.
 */
using System;
using System.Net.Sockets;
using System.Threading;

namespace GARDERA.DRALAVIA.EasyConfig
{
    internal class TcpCommService : CommService
    {
        private const int MaxReconnectTimes = 2;

        /// <summary>
        /// Protected so that derived services can use the socket through SendPacket, ReceivePacket
        /// and IsConnectionAlive.
        /// </summary>
        protected TcpClient _tcpClient;
        private bool _isReconnecting;

        public EthernetSettings Settings { get; protected set; }

        public TcpCommService(CommunicationSettings settings)
            : base(settings)
        {
            Settings = settings.EthernetConfig;
            _isReconnecting = false;
        }

        protected override void OnLinkEventOccurred(object sender, CommLinkEventArgs args)
        {
            // With no session running, a link error is thrown straight away and no reconnection is
            // tried.
            if (State == CommState.Idle && args.Error != null)
            {
                throw new DevCommException(args.Error.Message, args.Error);
            }

            // An exception from the base handler is kept only while the socket still passes
            // IsConnectionAlive; otherwise it is swallowed and the reconnect loop below deals with
            // the error.
            try
            {
                base.OnLinkEventOccurred(sender, args);
            }
            catch 
            {
                if (IsConnectionAlive())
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
                for (int i = 0; i < MaxReconnectTimes; i++)
                {
                    reconnectEx = null;
                    try
                    {
                        Stop();

                        Thread.Sleep(1*1000);

                        // Stop has just set the state to Idle. Setting Exception here means that a
                        // link error raised during Start does not hit the idle check at the top
                        // and reaches the reconnecting check.
                        State = CommState.Exception;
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
            if (_tcpClient != null && _tcpClient.Connected)
                return;

            // The caller thread's culture name goes to the helper, and the helper is disposed once
            // the connect finishes.
            var cultureName = Thread.CurrentThread.CurrentCulture.Name;
            _tcpClient = new TcpClient();
            using (var connectHelper = new TcpClientConnectHelper(cultureName))
            {
                connectHelper.Connect(_tcpClient, Settings, timeout);
            }

            RegCommService.ConfigTransport(_tcpClient);
        }

        public override void Start(CancellationToken token)
        {
            if (_tcpClient != null && _tcpClient.Connected)
                return;

            var cultureName = Thread.CurrentThread.CurrentCulture.Name;
            _tcpClient = new TcpClient();
            using (var connectHelper = new TcpClientConnectHelper(cultureName))
            {
                connectHelper.Connect(_tcpClient, Settings, token);
            }

            RegCommService.ConfigTransport(_tcpClient);
        }

        public override void Stop()
        {
            // Does nothing when there is no client; otherwise it closes the client, drops it and
            // returns the state to Idle.
            if (_tcpClient != null)
            {
                _tcpClient.Close();
                _tcpClient = null;

                State = CommState.Idle;
            }
        }

        public override bool HasStarted
        {
            get { return _tcpClient != null && _tcpClient.Connected; }
        }

        protected void SendPacket(byte[] packetBytes, int offset, int count)
        {
            // Needs a started client, because _tcpClient is null before Start and after Stop.
            var networkStream = _tcpClient.GetStream();
            networkStream.Write(packetBytes, offset, count);
        }

        protected void ReceivePacket(byte[] buffer, int offset, int count)
        {
            var networkStream = _tcpClient.GetStream();
            networkStream.Read(buffer, offset, count);
        }

        protected bool IsConnectionAlive()
        {
            if (!HasStarted)
            {
                return false;
            }

            var socket = _tcpClient.Client;
            try
            {
                // Poll with a 1-microsecond wait in read mode is true when data is waiting or the
                // peer has closed, so a socket counts as alive only when it is not readable and
                // has no bytes pending. A socket with unread data is also reported as not alive.
                return !socket.Poll(1, SelectMode.SelectRead) && socket.Available == 0;
            }
            catch (SocketException se)
            {
                //We are in non-blocking mode, and there was no data available to read    
                return se.NativeErrorCode.Equals(10035);
            }
            catch (Exception)
            {
                // Any other failure of the probe, such as a disposed socket, counts as not alive.
                return false;
            }
        }

        private void KeepConnectionAlive()
        {
            _tcpClient.Client.IOControl(IOControlCode.KeepAliveValues,
                GenerateKeepAliveParam(1, 10000, 10000), null); //10s keeps alive and interval between two keep-alive packets
        }

        private byte[] GenerateKeepAliveParam(int onOff, int keepAliveTime, int keepAliveInterval)
        {
            //The intitial value of the array is 12 bytes which represent onOff, keepAliveTime and keepAliveInterval.
            var keepAlive = new byte[3 * 4];
            // Each value takes 4 bytes in the machine's byte order; for example, onOff 1 on a
            // little-endian host gives 01 00 00 00 at offset 0.
            BitConverter.GetBytes(onOff).CopyTo(keepAlive, 0);
            BitConverter.GetBytes(keepAliveTime).CopyTo(keepAlive, 4);
            BitConverter.GetBytes(keepAliveInterval).CopyTo(keepAlive, 8);

            return keepAlive;
        }
    }
}
