// Stand-in for the M2Mqtt library (no served package gives an MQTT client for net48): an MQTT 3.1.1
// client over TCP, or TLS when asked: connect with user, password and keep-alive, subscribe,
// publish at QoS 0 and 1, receive, ping and disconnect. Own code, written from what the
// GARDERA.ZENRIREX.Modbus transports need.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using uPLibrary.Networking.M2Mqtt.Exceptions;
using uPLibrary.Networking.M2Mqtt.Messages;

namespace uPLibrary.Networking.M2Mqtt
{
    /// <summary>
    /// Timeouts of one client, in milliseconds.
    /// </summary>
    public class MqttSettings
    {
        public MqttSettings()
        {
            TimeoutOnConnection = 30000;
            TimeoutOnReceiving = 30000;
        }

        /// <summary>
        /// How long the TCP (and TLS) connection may take.
        /// </summary>
        public int TimeoutOnConnection { get; set; }

        /// <summary>
        /// How long to wait for CONNACK and PUBACK.
        /// </summary>
        public int TimeoutOnReceiving { get; set; }
    }

    /// <summary>
    /// This stub offers only connect, subscribe, publish, disconnect and the two events; M2Mqtt's
    /// MqttClient also has Unsubscribe and Connect overloads that carry a will message.
    /// </summary>
    public class MqttClient
    {
        private const byte ConnectPacket = 0x10, ConnackPacket = 0x20, PublishPacket = 0x30, PubackPacket = 0x40, SubscribePacket = 0x82, SubackPacket = 0x90;
        private const byte PingReqPacket = 0xC0, DisconnectPacket = 0xE0;

        private readonly string _brokerHostName;
        private readonly int _brokerPort;
        private readonly bool _secure;
        private readonly object _sendLock = new object();
        private readonly Dictionary<ushort, ManualResetEvent> _pendingAcks = new Dictionary<ushort, ManualResetEvent>();
        private readonly ManualResetEvent _closed = new ManualResetEvent(false);
        private readonly BlockingCollection<MqttMsgPublishEventArgs> _inbox = new BlockingCollection<MqttMsgPublishEventArgs>();
        private TcpClient _tcpClient;
        private Stream _stream;
        private ushort _lastPacketId;
        private int _keepAliveMilliseconds;
        private DateTime _lastSent, _lastReceived;
        private int _closing;

        public MqttClient(string brokerHostName, int brokerPort, bool secure)
        {
            _brokerHostName = brokerHostName;
            _brokerPort = brokerPort;
            _secure = secure;
            Settings = new MqttSettings();
        }

        public MqttSettings Settings { get; private set; }

        public string ClientId { get; private set; }

        public bool IsConnected { get; private set; }

        /// <summary>
        /// Raised for every message the broker delivers, in order, on a thread of its own, so a
        /// handler may publish and wait for the acknowledgement.
        /// </summary>
        public event MqttMsgPublishEventHandler MqttMsgPublishReceived;

        /// <summary>
        /// Raised once when the link ends, whether by Disconnect or by a failure.
        /// </summary>
        public event EventHandler ConnectionClosed;

        /// <summary>
        /// Opens the link and sends CONNECT; returns the CONNACK return code, 0 when accepted. A
        /// refused connection is closed again.
        /// </summary>
        public byte Connect(string clientId, string username, string password, bool cleanSession, ushort keepAlivePeriod)
        {
            try
            {
                _tcpClient = new TcpClient();
                IAsyncResult connecting = _tcpClient.BeginConnect(_brokerHostName, _brokerPort, null, null);
                if (!connecting.AsyncWaitHandle.WaitOne(Settings.TimeoutOnConnection))
                {
                    _tcpClient.Close();
                    throw new TimeoutException("Connecting to the broker timed out.");
                }
                _tcpClient.EndConnect(connecting);
                _stream = _tcpClient.GetStream();
                if (_secure)
                {
                    var sslStream = new SslStream(_stream, false);
                    sslStream.AuthenticateAsClient(_brokerHostName);
                    _stream = sslStream;
                }
            }
            catch (Exception ex)
            {
                throw new MqttConnectionException(string.Format("Cannot connect to {0}:{1}.", _brokerHostName, _brokerPort), ex);
            }

            var body = new List<byte>();
            AddString(body, "MQTT");
            body.Add(4);
            body.Add((byte)((username != null ? 0x80 : 0) | (password != null ? 0x40 : 0) | (cleanSession ? 0x02 : 0)));
            AddWord(body, keepAlivePeriod);
            AddString(body, clientId);
            if (username != null)
            {
                AddString(body, username);
            }
            if (password != null)
            {
                AddString(body, password);
            }

            byte[] connack;
            try
            {
                Send(ConnectPacket, body);
                _tcpClient.ReceiveTimeout = Settings.TimeoutOnReceiving;
                byte header;
                connack = ReadPacket(out header);
                _tcpClient.ReceiveTimeout = 0;
                if (header != ConnackPacket || connack.Length != 2)
                {
                    throw new IOException("The broker did not answer CONNECT with CONNACK.");
                }
            }
            catch (IOException ex)
            {
                _tcpClient.Close();
                if (ex.InnerException is SocketException)
                {
                    throw new MqttTimeoutException();
                }
                throw new MqttCommunicationException(ex);
            }

            if (connack[1] != MqttMsgConnack.CONN_ACCEPTED)
            {
                _tcpClient.Close();
                return connack[1];
            }

            ClientId = clientId;
            IsConnected = true;
            _keepAliveMilliseconds = keepAlivePeriod * 1000;
            _lastReceived = DateTime.UtcNow;
            new Thread(ReceiveLoop) { IsBackground = true, Name = "MQTT receive " + clientId }.Start();
            new Thread(DispatchLoop) { IsBackground = true, Name = "MQTT dispatch " + clientId }.Start();
            if (_keepAliveMilliseconds > 0)
            {
                new Thread(KeepAliveLoop) { IsBackground = true, Name = "MQTT keep-alive " + clientId }.Start();
            }
            return connack[1];
        }

        /// <summary>
        /// Sends SUBSCRIBE and returns once the broker's SUBACK has come; MqttTimeoutException when
        /// it does not come within TimeoutOnReceiving.
        /// </summary>
        public ushort Subscribe(string[] topics, byte[] qosLevels)
        {
            var body = new List<byte>();
            ushort packetId = NextPacketId();
            AddWord(body, packetId);
            for (int i = 0; i < topics.Length; i++)
            {
                AddString(body, topics[i]);
                body.Add(qosLevels[i]);
            }
            // This call blocks until SUBACK comes or TimeoutOnReceiving passes. M2Mqtt's Subscribe
            // instead queues the packet, returns the message id at once and reports the SUBACK
            // through its MqttMsgSubscribed event.
            SendAndWaitForAck(SubscribePacket, body, packetId);
            return packetId;
        }

        /// <summary>
        /// Sends PUBLISH; at QoS 1 it returns once the broker's PUBACK has come, and throws
        /// MqttTimeoutException when it does not come within TimeoutOnReceiving.
        /// </summary>
        public ushort Publish(string topic, byte[] message, byte qosLevel, bool retain)
        {
            // QoS 2 is refused here with MqttClientException, while M2Mqtt also publishes at
            // exactly-once.
            if (qosLevel > MqttMsgBase.QOS_LEVEL_AT_LEAST_ONCE)
            {
                throw new MqttClientException("Only QoS 0 and 1 are supported.");
            }

            var body = new List<byte>();
            AddString(body, topic);
            ushort packetId = 0;
            if (qosLevel == MqttMsgBase.QOS_LEVEL_AT_LEAST_ONCE)
            {
                packetId = NextPacketId();
                AddWord(body, packetId);
            }
            body.AddRange(message);

            byte header = (byte)(PublishPacket | (qosLevel << 1) | (retain ? 1 : 0));
            // At QoS 1 this waits for PUBACK and throws on timeout or on a closed link. M2Mqtt's
            // Publish returns the message id without waiting and raises MqttMsgPublished once the
            // exchange completes.
            if (qosLevel == MqttMsgBase.QOS_LEVEL_AT_LEAST_ONCE)
            {
                SendAndWaitForAck(header, body, packetId);
            }
            else
            {
                SendConnected(header, body);
            }
            return packetId;
        }

        /// <summary>
        /// Sends DISCONNECT and closes the link.
        /// </summary>
        public void Disconnect()
        {
            try
            {
                if (IsConnected)
                {
                    Send(DisconnectPacket, new List<byte>());
                }
            }
            catch (Exception)
            {
            }
            Close();
        }

        private void ReceiveLoop()
        {
            try
            {
                while (IsConnected)
                {
                    byte header;
                    byte[] body = ReadPacket(out header);
                    _lastReceived = DateTime.UtcNow;
                    switch (header & 0xF0)
                    {
                        case PublishPacket:
                            OnPublishReceived(header, body);
                            break;
                        case PubackPacket:
                        case SubackPacket:
                            ushort packetId = (ushort)((body[0] << 8) | body[1]);
                            lock (_pendingAcks)
                            {
                                ManualResetEvent acknowledged;
                                if (_pendingAcks.TryGetValue(packetId, out acknowledged))
                                {
                                    acknowledged.Set();
                                }
                            }
                            break;
                    }
                }
            }
            catch (Exception)
            {
            }
            Close();
        }

        private void OnPublishReceived(byte header, byte[] body)
        {
            int qosLevel = (header >> 1) & 0x03;
            int topicLength = (body[0] << 8) | body[1];
            string topic = Encoding.UTF8.GetString(body, 2, topicLength);
            int offset = 2 + topicLength;
            if (qosLevel > 0)
            {
                // Every received QoS above 0, QoS 2 included, is answered with a PUBACK here.
                // M2Mqtt answers a QoS 2 message with PUBREC and finishes the PUBREL/PUBCOMP
                // exchange before delivering it.
                Send(PubackPacket, new List<byte> { body[offset], body[offset + 1] });
                offset += 2;
            }

            var message = new byte[body.Length - offset];
            Array.Copy(body, offset, message, 0, message.Length);
            _inbox.Add(new MqttMsgPublishEventArgs(topic, message, (byte)qosLevel, (header & 0x01) != 0));
        }

        private void DispatchLoop()
        {
            foreach (MqttMsgPublishEventArgs args in _inbox.GetConsumingEnumerable())
            {
                MqttMsgPublishEventHandler handler = MqttMsgPublishReceived;
                if (handler != null)
                {
                    handler(this, args);
                }
            }
        }

        /// <summary>
        /// Sends PINGREQ when nothing was sent for half the keep-alive period, and drops the link
        /// when the broker has said nothing (not even PINGRESP) for one and a half periods.
        /// </summary>
        private void KeepAliveLoop()
        {
            while (!_closed.WaitOne(Math.Max(_keepAliveMilliseconds / 4, 100)))
            {
                if ((DateTime.UtcNow - _lastReceived).TotalMilliseconds > _keepAliveMilliseconds * 1.5)
                {
                    Close();
                    return;
                }
                if ((DateTime.UtcNow - _lastSent).TotalMilliseconds >= _keepAliveMilliseconds / 2)
                {
                    try
                    {
                        Send(PingReqPacket, new List<byte>());
                    }
                    catch (Exception)
                    {
                        Close();
                        return;
                    }
                }
            }
        }

        private void Close()
        {
            if (Interlocked.Exchange(ref _closing, 1) != 0)
            {
                return;
            }

            IsConnected = false;
            _inbox.CompleteAdding();
            if (_tcpClient != null)
            {
                _tcpClient.Close();
            }
            _closed.Set();
            EventHandler handler = ConnectionClosed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private ushort NextPacketId()
        {
            lock (_sendLock)
            {
                _lastPacketId = (ushort)(_lastPacketId == ushort.MaxValue ? 1 : _lastPacketId + 1);
                return _lastPacketId;
            }
        }

        /// <summary>
        /// Sends a packet and waits for the PUBACK or SUBACK with its packet id.
        /// </summary>
        private void SendAndWaitForAck(byte header, List<byte> body, ushort packetId)
        {
            var acknowledged = new ManualResetEvent(false);
            lock (_pendingAcks)
            {
                _pendingAcks[packetId] = acknowledged;
            }
            try
            {
                SendConnected(header, body);
                if (WaitHandle.WaitAny(new WaitHandle[] { acknowledged, _closed }, Settings.TimeoutOnReceiving) != 0)
                {
                    if (!IsConnected)
                    {
                        throw new MqttCommunicationException(new IOException("The connection to the broker was closed."));
                    }
                    throw new MqttTimeoutException();
                }
            }
            finally
            {
                lock (_pendingAcks)
                {
                    _pendingAcks.Remove(packetId);
                }
                acknowledged.Close();
            }
        }

        private void SendConnected(byte header, List<byte> body)
        {
            if (!IsConnected)
            {
                throw new MqttClientException("The client is not connected.");
            }
            try
            {
                Send(header, body);
            }
            catch (IOException ex)
            {
                Close();
                throw new MqttCommunicationException(ex);
            }
            catch (ObjectDisposedException ex)
            {
                throw new MqttCommunicationException(ex);
            }
        }

        private void Send(byte header, List<byte> body)
        {
            var packet = new List<byte> { header };
            int length = body.Count;
            do
            {
                byte digit = (byte)(length % 128);
                length /= 128;
                packet.Add(length > 0 ? (byte)(digit | 0x80) : digit);
            }
            while (length > 0);
            packet.AddRange(body);

            lock (_sendLock)
            {
                _stream.Write(packet.ToArray(), 0, packet.Count);
                _stream.Flush();
                _lastSent = DateTime.UtcNow;
            }
        }

        private byte[] ReadPacket(out byte header)
        {
            header = ReadExactly(1)[0];
            int length = 0, multiplier = 1;
            byte digit;
            do
            {
                digit = ReadExactly(1)[0];
                length += (digit & 0x7F) * multiplier;
                multiplier *= 128;
            }
            while ((digit & 0x80) != 0);
            return ReadExactly(length);
        }

        private byte[] ReadExactly(int count)
        {
            var buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = _stream.Read(buffer, read, count - read);
                if (n == 0)
                {
                    throw new IOException("The broker closed the connection.");
                }
                read += n;
            }
            return buffer;
        }

        private static void AddString(List<byte> bytes, string value)
        {
            byte[] encoded = Encoding.UTF8.GetBytes(value);
            AddWord(bytes, (ushort)encoded.Length);
            bytes.AddRange(encoded);
        }

        private static void AddWord(List<byte> bytes, ushort value)
        {
            bytes.Add((byte)(value >> 8));
            bytes.Add((byte)value);
        }
    }
}
