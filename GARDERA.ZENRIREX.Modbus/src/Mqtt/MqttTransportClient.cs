/*
 * Carries Modbus frames over an MQTT broker. Subclasses set the connection properties and topics
 * in their constructors, and then Open connects. Open runs Connect on a worker task and waits for
 * it, bounded by ConnectionTimeout or a cancellation token. Connect hooks OnMessageReceived and
 * subscribes to the reply topics. Each incoming payload passes through UnwrapFrame and is appended
 * to _received under that list's lock. Read waits on the same monitor until bytes arrive or a
 * deadline passes. Close and the broker's ConnectionClosed event pulse that monitor so a waiting
 * Read wakes and fails. Write passes the frame through WrapFrame and publishes it on PublishTopic.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using GARDERA.ZENRIREX.Modbus.Common.Exception;
using uPLibrary.Networking.M2Mqtt;
using uPLibrary.Networking.M2Mqtt.Exceptions;
using uPLibrary.Networking.M2Mqtt.Messages;

namespace GARDERA.ZENRIREX.Modbus.Base
{
    /// <summary>
    /// A stream resource over an MQTT broker: a write publishes one frame on the request topic, and
    /// what the device publishes on the reply topics is read back as a byte stream.
    /// </summary>
    public abstract class MqttTransportClient : IStreamResource
    {
        /// <summary>
        /// Reply bytes from every message, kept in arrival order. The list is also the monitor that
        /// Read waits on and that the receive handler, Close and ConnectionClosed pulse.
        /// </summary>
        private readonly List<byte> _received = new List<byte>();
        /// <summary>
        /// Null until Open succeeds and again after Close. Readers copy it to a local first because
        /// Close can null it from another thread.
        /// </summary>
        private MqttClient _client;

        protected MqttTransportClient()
        {
            ReadTimeout = 3000;
            WriteTimeout = 3000;
        }

        public bool IsOpen
        {
            get { return _client != null && _client.IsConnected; }
        }

        public int ReadTimeout { get; set; }

        public int WriteTimeout { get; set; }

        protected string ServerAddress { get; set; }

        protected int ServerPort { get; set; }

        protected bool SslEnabled { get; set; }

        protected string ClientId { get; set; }

        protected string UserName { get; set; }

        protected string Password { get; set; }

        protected int ConnectionTimeout { get; set; }

        /// <summary>
        /// In seconds, as MQTT sends it.
        /// </summary>
        protected ushort KeepAliveSeconds { get; set; }

        protected bool CleanSession { get; set; }

        protected byte QosLevel { get; set; }

        protected abstract string PublishTopic { get; }

        protected abstract string[] SubscribeTopics { get; }

        /// <summary>
        /// Connects to the broker and subscribes to the reply topics, giving up after the connection
        /// timeout. Failures raise <see cref="MqttServiceException"/>.
        /// </summary>
        public void Open()
        {
            // Connecting runs on a worker task, so the wait below can give up without blocking on
            // M2Mqtt's own timeouts.
            Task<MqttClient> opening = Task.Run(() => Connect());
            bool completed;
            try
            {
                // A ConnectionTimeout of zero or less waits without limit. A fault in Connect
                // surfaces here as AggregateException.
                completed = opening.Wait(ConnectionTimeout > 0 ? ConnectionTimeout : Timeout.Infinite);
            }
            catch (AggregateException ex)
            {
                // The inner exception is rethrown so callers see the MqttServiceException from
                // Connect, not the wrapper.
                throw ex.InnerException;
            }
            if (!completed)
            {
                // The worker may still finish connecting after this call has given up. That late
                // client is disconnected instead of staying connected unnoticed.
                DisconnectLate(opening);
                throw new MqttServiceException("Connecting to the MQTT server timed out.", new MqttTimeoutException());
            }
            _client = opening.Result;
        }

        /// <summary>
        /// Connects like <see cref="Open()"/>, but until the token is cancelled.
        /// </summary>
        public void Open(CancellationToken token)
        {
            Task<MqttClient> opening = Task.Run(() => Connect());
            try
            {
                // Throws OperationCanceledException on cancellation and AggregateException if
                // Connect faults.
                opening.Wait(token);
            }
            catch (OperationCanceledException)
            {
                DisconnectLate(opening);
                throw;
            }
            catch (AggregateException ex)
            {
                throw ex.InnerException;
            }
            _client = opening.Result;
        }

        public void Close()
        {
            MqttClient client = _client;
            // The field is cleared before disconnecting, so IsOpen turns false for any Read woken
            // by the pulse below. A second Close only pulses.
            _client = null;
            if (client != null)
            {
                client.Disconnect();
            }
            lock (_received)
            {
                // Wakes every blocked Read. Each one then finds IsOpen false and throws
                // IOException instead of waiting out its timeout.
                Monitor.PulseAll(_received);
            }
        }

        public void DiscardInBuffer()
        {
            lock (_received)
            {
                // Drops leftover bytes, such as a late reply to an earlier request, so they are
                // not read as the next answer.
                _received.Clear();
            }
        }

        /// <summary>
        /// Waits up to <see cref="ReadTimeout"/> for reply bytes.
        /// </summary>
        public int Read(byte[] buffer, int offset, int count)
        {
            lock (_received)
            {
                // The deadline is fixed once, so repeated wake-ups do not extend the total wait.
                DateTime deadline = DateTime.UtcNow.AddMilliseconds(ReadTimeout);
                while (_received.Count == 0)
                {
                    // The open check is only made while the buffer is empty, so bytes that arrived
                    // before Close are still returned.
                    if (!IsOpen)
                    {
                        throw new IOException("The MQTT link is closed.");
                    }
                    int remaining = (int)(deadline - DateTime.UtcNow).TotalMilliseconds;
                    if (remaining <= 0)
                    {
                        throw new TimeoutException("The device did not answer in time.");
                    }
                    // Wait releases the lock so OnMessageReceived can append. The loop then
                    // rechecks the buffer, the link state and the remaining time.
                    Monitor.Wait(_received, remaining);
                }

                // Returns what is available up to count. For example, with 12 bytes buffered and
                // count 8, it returns 8 and leaves 4 for the next Read.
                int n = Math.Min(count, _received.Count);
                _received.CopyTo(0, buffer, offset, n);
                _received.RemoveRange(0, n);
                return n;
            }
        }

        /// <summary>
        /// Publishes the frame as one message; a broker failure surfaces as IOException, so the
        /// Modbus transport retries it.
        /// </summary>
        public void Write(byte[] buffer, int offset, int count)
        {
            // Local copy, so a concurrent Close cannot null the client between the check and the
            // publish.
            MqttClient client = _client;
            if (client == null || !client.IsConnected)
            {
                throw new IOException("The MQTT link is closed.");
            }

            // Only the requested slice is published, not the whole buffer.
            var frame = new byte[count];
            Array.Copy(buffer, offset, frame, 0, count);
            try
            {
                // WriteTimeout is applied as the client's receive timeout, and a timeout from
                // Publish is mapped to TimeoutException below.
                client.Settings.TimeoutOnReceiving = WriteTimeout;
                client.Publish(PublishTopic, WrapFrame(frame), QosLevel, false);
            }
            catch (MqttTimeoutException ex)
            {
                throw new TimeoutException("The MQTT server did not acknowledge the request in time.", ex);
            }
            catch (Exception ex) when (ex is MqttCommunicationException || ex is MqttClientException)
            {
                // Other M2Mqtt link failures surface as IOException. Any other exception type
                // propagates unchanged.
                throw new IOException(ex.Message, ex);
            }
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// The payload published for a frame; the frame itself unless overridden.
        /// </summary>
        protected virtual byte[] WrapFrame(byte[] frame)
        {
            return frame;
        }

        /// <summary>
        /// The frame bytes of a reply payload, or null to leave it out of the stream.
        /// </summary>
        protected virtual byte[] UnwrapFrame(string topic, byte[] payload)
        {
            return payload;
        }

        /// <summary>
        /// Publishes a message other than a frame, at QoS 0.
        /// </summary>
        protected void PublishMessage(string topic, byte[] payload)
        {
            MqttClient client = _client;
            if (client == null)
            {
                throw new IOException("The MQTT link is closed.");
            }
            // QoS is fixed at 0 here, whatever QosLevel is. Unlike Write, only a null client is
            // checked.
            client.Publish(topic, payload, MqttMsgBase.QOS_LEVEL_AT_MOST_ONCE, false);
        }

        private MqttClient Connect()
        {
            var client = new MqttClient(ServerAddress, ServerPort, SslEnabled);
            // M2Mqtt gets a finite connect timeout; zero or less means 30000 ms here, even though
            // Open itself may wait without limit.
            client.Settings.TimeoutOnConnection = ConnectionTimeout > 0 ? ConnectionTimeout : 30000;
            // The same bound covers the replies awaited while connecting and subscribing. Write
            // overwrites it later.
            client.Settings.TimeoutOnReceiving = client.Settings.TimeoutOnConnection;
            // The handler is attached before connecting and subscribing, so replies that arrive
            // right after the subscription are not lost.
            client.MqttMsgPublishReceived += OnMessageReceived;
            client.ConnectionClosed += (sender, args) =>
            {
                lock (_received)
                {
                    Monitor.PulseAll(_received);
                }
            };

            byte returnCode;
            try
            {
                // Returns the broker's CONNACK code. Transport failures and timeouts are mapped to
                // MqttServiceException below.
                returnCode = client.Connect(ClientId, UserName, Password, CleanSession, KeepAliveSeconds);
            }
            catch (MqttConnectionException ex)
            {
                throw new MqttServiceException(ex.Message, ex);
            }
            catch (MqttTimeoutException ex)
            {
                throw new MqttServiceException("The MQTT server did not answer the connection request.", ex);
            }
            catch (MqttCommunicationException ex)
            {
                throw new MqttServiceException(ex.Message, ex);
            }

            // Any code other than accepted, for example a refusal for bad credentials, fails the
            // open.
            if (returnCode != MqttMsgConnack.CONN_ACCEPTED)
            {
                throw new MqttServiceException(string.Format("The MQTT server refused the connection (code {0}).", returnCode), null);
            }

            // One QoS entry per topic, all set to QosLevel. For example, two reply topics at QoS 1
            // give [1, 1].
            var qosLevels = new byte[SubscribeTopics.Length];
            for (int i = 0; i < qosLevels.Length; i++)
            {
                qosLevels[i] = QosLevel;
            }
            client.Subscribe(SubscribeTopics, qosLevels);
            return client;
        }

        /// <summary>
        /// An Open given up on may still connect later; that client is disconnected then.
        /// </summary>
        private static void DisconnectLate(Task<MqttClient> opening)
        {
            opening.ContinueWith(t =>
            {
                // Only a completed task holds a client; a faulted or cancelled connect left
                // nothing to disconnect.
                if (t.Status == TaskStatus.RanToCompletion)
                {
                    t.Result.Disconnect();
                }
            });
        }

        /// <summary>
        /// Runs on M2Mqtt's receive thread. Payloads are concatenated without boundaries, so one
        /// Read may return part of a message or bytes from two messages.
        /// </summary>
        private void OnMessageReceived(object sender, MqttMsgPublishEventArgs args)
        {
            byte[] frame = UnwrapFrame(args.Topic, args.Message);
            // Subclasses return null for messages that are not frames, such as a gateway's ping
            // answer, keeping them out of the Modbus stream.
            if (frame == null)
            {
                return;
            }

            lock (_received)
            {
                _received.AddRange(frame);
                Monitor.PulseAll(_received);
            }
        }
    }
}
