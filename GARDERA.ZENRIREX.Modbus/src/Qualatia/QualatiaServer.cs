using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using GARDERA.ZENRIREX.Modbus.Server;

namespace GARDERA.ZENRIREX.Modbus
{
    /// <summary>
    /// Waits for a device to connect in on the configured port and log in with its id, then carries
    /// Modbus RTU frames and firmware to it over that link.
    /// </summary>
    public class QualatiaServer
    {
        private const int FirmwarePacketSize = 512;

        private readonly QualatiaCommSettings _settings;
        private readonly List<byte> _received = new List<byte>();
        private readonly object _sendLock = new object();
        private readonly object _confirmLock = new object();
        private int _lastConfirmedPacket = -1;
        private TcpListener _listener;
        private TcpClient _device;
        private volatile bool _linkUp;

        public QualatiaServer(QualatiaCommSettings settings)
        {
            _settings = settings;
        }

        /// <summary>
        /// Raised on the server's receiving thread when the link to the device fails.
        /// </summary>
        public event ErrorEventHandler LinkErrorOccurred;

        /// <summary>
        /// Raised after each firmware packet the device confirmed, with the percentage sent.
        /// </summary>
        public event ProgressChangedEventHandler UpgradeProgressChanged;

        public bool HasStarted
        {
            get { return _linkUp; }
        }

        /// <summary>
        /// The id the connected device logged in with.
        /// </summary>
        public string DeviceId { get; private set; }

        internal int ReadTimeout
        {
            get { return _settings.ReadTimeout; }
        }

        internal int WriteTimeout
        {
            get { return _settings.WriteTimeout; }
        }

        /// <summary>
        /// Waits up to timeout milliseconds for the device; TimeoutException when none logs in.
        /// </summary>
        public void Start(int timeout, string deviceQualatiaId)
        {
            using (var timeoutSource = new CancellationTokenSource(timeout))
            {
                try
                {
                    Start(timeoutSource.Token, deviceQualatiaId);
                }
                catch (OperationCanceledException ex)
                {
                    throw new TimeoutException(string.Format("No device connected to port {0} within {1} ms.", _settings.Port, timeout), ex);
                }
            }
        }

        /// <summary>
        /// Listens until a device logs in, with the given id when one is given, or until the token
        /// is cancelled. A device with another id is turned away.
        /// </summary>
        public void Start(CancellationToken token, string deviceQualatiaId)
        {
            _listener = new TcpListener(IPAddress.Any, _settings.Port);
            _listener.Start();
            try
            {
                using (token.Register(() => _listener.Stop()))
                {
                    while (true)
                    {
                        TcpClient device;
                        try
                        {
                            device = _listener.AcceptTcpClient();
                        }
                        catch (Exception ex)
                        {
                            if (token.IsCancellationRequested)
                            {
                                throw new OperationCanceledException(token);
                            }
                            throw new IOException(ex.Message, ex);
                        }

                        string id = Login(device);
                        if (id != null && (string.IsNullOrEmpty(deviceQualatiaId) || id == deviceQualatiaId))
                        {
                            DeviceId = id;
                            _device = device;
                            _linkUp = true;
                            new Thread(ReceiveLoop) { IsBackground = true, Name = "Qualatia " + id }.Start();
                            return;
                        }
                        device.Close();
                    }
                }
            }
            finally
            {
                _listener.Stop();
            }
        }

        public void Stop()
        {
            _linkUp = false;
            if (_listener != null)
            {
                _listener.Stop();
            }
            if (_device != null)
            {
                _device.Close();
            }
            lock (_received)
            {
                Monitor.PulseAll(_received);
            }
        }

        /// <summary>
        /// Sends the firmware file in packets of 512 bytes, each confirmed by the device, within
        /// timeout milliseconds in all.
        /// </summary>
        public void UpgradeDevice(string firmwarePath, int timeout)
        {
            byte[] firmware = File.ReadAllBytes(firmwarePath);
            int packetCount = (firmware.Length + FirmwarePacketSize - 1) / FirmwarePacketSize;
            DateTime deadline = DateTime.UtcNow.AddMilliseconds(timeout);
            for (int index = 0; index < packetCount; index++)
            {
                var data = new List<byte> { (byte)index, (byte)(index >> 8), (byte)packetCount, (byte)(packetCount >> 8) };
                data.AddRange(firmware.Skip(index * FirmwarePacketSize).Take(FirmwarePacketSize));
                Send(new QualatiaFrame(QualatiaFrame.FileTransfer, data.ToArray()));

                lock (_confirmLock)
                {
                    while (_lastConfirmedPacket != index)
                    {
                        int remaining = (int)(deadline - DateTime.UtcNow).TotalMilliseconds;
                        if (!_linkUp)
                        {
                            throw new IOException("The link to the device is down.");
                        }
                        if (remaining <= 0)
                        {
                            throw new TimeoutException(string.Format("The device did not confirm firmware packet {0} in time.", index + 1));
                        }
                        Monitor.Wait(_confirmLock, remaining);
                    }
                }

                ProgressChangedEventHandler handler = UpgradeProgressChanged;
                if (handler != null)
                {
                    handler(this, new ProgressChangedEventArgs((index + 1) * 100 / packetCount, null));
                }
            }
        }

        internal void SendData(byte[] frame)
        {
            Send(new QualatiaFrame(QualatiaFrame.DataForwarding, frame));
        }

        internal void DiscardData()
        {
            lock (_received)
            {
                _received.Clear();
            }
        }

        /// <summary>
        /// Waits up to timeout milliseconds for forwarded bytes from the device.
        /// </summary>
        internal int ReadData(byte[] buffer, int offset, int count, int timeout)
        {
            lock (_received)
            {
                DateTime deadline = DateTime.UtcNow.AddMilliseconds(timeout);
                while (_received.Count == 0)
                {
                    if (!_linkUp)
                    {
                        throw new IOException("The link to the device is down.");
                    }
                    int remaining = (int)(deadline - DateTime.UtcNow).TotalMilliseconds;
                    if (remaining <= 0)
                    {
                        throw new TimeoutException("The device did not answer in time.");
                    }
                    Monitor.Wait(_received, remaining);
                }

                int n = Math.Min(count, _received.Count);
                _received.CopyTo(0, buffer, offset, n);
                _received.RemoveRange(0, n);
                return n;
            }
        }

        /// <summary>
        /// The first frame must be a link frame carrying the id; it is confirmed. Null when the
        /// device sends anything else or nothing in time.
        /// </summary>
        private string Login(TcpClient device)
        {
            try
            {
                device.ReceiveTimeout = _settings.ReadTimeout;
                QualatiaFrame login = QualatiaFrame.Read(device.GetStream());
                if (login.Afn != QualatiaFrame.Link)
                {
                    return null;
                }
                device.ReceiveTimeout = 0;
                device.SendTimeout = _settings.WriteTimeout;
                byte[] confirm = new QualatiaFrame(QualatiaFrame.Confirm, new byte[0]).ToBytes();
                device.GetStream().Write(confirm, 0, confirm.Length);
                return Encoding.ASCII.GetString(login.Data);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private void Send(QualatiaFrame frame)
        {
            TcpClient device = _device;
            if (!_linkUp || device == null)
            {
                throw new IOException("The link to the device is down.");
            }

            byte[] bytes = frame.ToBytes();
            lock (_sendLock)
            {
                device.GetStream().Write(bytes, 0, bytes.Length);
            }
        }

        /// <summary>
        /// Forwarded data goes to the Modbus stream, confirmations to the upgrade, heartbeats are
        /// confirmed. A failure of the link raises LinkErrorOccurred unless Stop ended it.
        /// </summary>
        private void ReceiveLoop()
        {
            TcpClient device = _device;
            try
            {
                while (_linkUp)
                {
                    QualatiaFrame frame = QualatiaFrame.Read(device.GetStream());
                    switch (frame.Afn)
                    {
                        case QualatiaFrame.DataForwarding:
                            lock (_received)
                            {
                                _received.AddRange(frame.Data);
                                Monitor.PulseAll(_received);
                            }
                            break;
                        case QualatiaFrame.Confirm:
                            lock (_confirmLock)
                            {
                                _lastConfirmedPacket = frame.Data.Length >= 2 ? frame.Data[0] | (frame.Data[1] << 8) : -1;
                                Monitor.PulseAll(_confirmLock);
                            }
                            break;
                        case QualatiaFrame.Link:
                            Send(new QualatiaFrame(QualatiaFrame.Confirm, new byte[0]));
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                if (_linkUp)
                {
                    _linkUp = false;
                    lock (_received)
                    {
                        Monitor.PulseAll(_received);
                    }
                    lock (_confirmLock)
                    {
                        Monitor.PulseAll(_confirmLock);
                    }
                    ErrorEventHandler handler = LinkErrorOccurred;
                    if (handler != null)
                    {
                        try
                        {
                            handler(this, new ErrorEventArgs(ex));
                        }
                        catch (Exception)
                        {
                            // The handler runs on this receiving thread; what it throws (a failed
                            // reconnect) must not end the process.
                        }
                    }
                }
            }
        }
    }
}
