// Stand-in for a device that takes remote firmware upgrades through an MQTT broker (the real
// device can't be had). It answers the RC upgrade requests on "{prefix}/{sn}/down" with replies on
// "{prefix}/{sn}/up": version query, start (answers its packet size and, when it already holds the
// start of the same image, the packet to resume from), and firmware packets (acknowledged, with a
// progress report). When the last packet is in and size and CRC-32 match, it takes the image's
// first four bytes (little-endian) as its new version number, e.g. 10204 for v1.02.04.
// Message body: [func 0x87][sequence u16][error u16][data], all little-endian.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using uPLibrary.Networking.M2Mqtt;
using uPLibrary.Networking.M2Mqtt.Messages;

namespace MqttUpgradeDevice
{
    public class UpgradeDevice : IDisposable
    {
        private const byte FuncCode = 0x87;
        private readonly object _syncRoot = new object();
        private readonly string _brokerHost;
        private readonly int _brokerPort;
        private MqttClient _client;
        private uint _expectedSize, _expectedCrc;
        private byte[] _image;
        private int _totalPackets;

        public UpgradeDevice(string brokerHost, int brokerPort, string topicPrefix, string serialNumber, int version, uint packetSize)
        {
            _brokerHost = brokerHost;
            _brokerPort = brokerPort;
            DownTopic = string.Format("{0}/{1}/down", topicPrefix, serialNumber);
            UpTopic = string.Format("{0}/{1}/up", topicPrefix, serialNumber);
            Version = version;
            PacketSize = packetSize;
            Log = Console.Out;
        }

        public string DownTopic { get; private set; }

        public string UpTopic { get; private set; }

        /// <summary>
        /// The running firmware's version, e.g. 10203 for v1.02.03.
        /// </summary>
        public int Version { get; private set; }

        public uint PacketSize { get; private set; }

        /// <summary>
        /// Packets of the pending image held in order from the first.
        /// </summary>
        public int ReceivedPacketCount { get; private set; }

        /// <summary>
        /// The packet number the last start request was answered with.
        /// </summary>
        public int LastStartPacketNum { get; private set; }

        /// <summary>
        /// Every firmware packet taken, repeats included.
        /// </summary>
        public int PacketsTaken { get; private set; }

        public TextWriter Log { get; set; }

        /// <summary>
        /// Joins the broker; what it has received so far is kept across Stop and Start.
        /// </summary>
        public void Start()
        {
            var client = new MqttClient(_brokerHost, _brokerPort, false);
            client.MqttMsgPublishReceived += OnMessage;
            byte code = client.Connect("upgrade-device-" + Guid.NewGuid().ToString("N"), null, null, true, 60);
            if (code != MqttMsgConnack.CONN_ACCEPTED)
            {
                throw new InvalidOperationException("The broker refused the device, code " + code);
            }
            client.Subscribe(new[] { DownTopic }, new[] { MqttMsgBase.QOS_LEVEL_AT_LEAST_ONCE });
            _client = client;
            Log.WriteLine("upgrade device v{0} listening on {1}", Version, DownTopic);
        }

        public void Stop()
        {
            MqttClient client = _client;
            _client = null;
            if (client != null)
            {
                client.Disconnect();
            }
        }

        public void Dispose()
        {
            Stop();
        }

        private void OnMessage(object sender, MqttMsgPublishEventArgs args)
        {
            byte[] message = args.Message;
            if (message.Length < 7 || message[0] != FuncCode)
            {
                return;
            }
            ushort sequence = (ushort)(message[1] | message[2] << 8);
            byte[] data = message.Skip(5).ToArray();
            List<byte[]> replies;
            lock (_syncRoot)
            {
                replies = Process(data);
            }
            MqttClient client = (MqttClient)sender;
            foreach (byte[] reply in replies)
            {
                var body = new List<byte> { FuncCode, (byte)sequence, (byte)(sequence >> 8), 0, 0 };
                body.AddRange(reply);
                client.Publish(UpTopic, body.ToArray(), MqttMsgBase.QOS_LEVEL_AT_MOST_ONCE, false);
            }
        }

        private List<byte[]> Process(byte[] data)
        {
            var replies = new List<byte[]>();
            if (data[0] == 0 && data[1] == 2)
            {
                Log.WriteLine("version query, v{0}", Version);
                replies.Add(Concat(new byte[] { 0, 2, 1, 0 }, BitConverter.GetBytes(Version)));
            }
            else if (data[0] == 0 && data[1] == 0 && data.Length >= 10)
            {
                uint size = BitConverter.ToUInt32(data, 2), crc = BitConverter.ToUInt32(data, 6);
                if (_image == null || size != _expectedSize || crc != _expectedCrc)
                {
                    _expectedSize = size;
                    _expectedCrc = crc;
                    _image = new byte[size];
                    _totalPackets = (int)((size + PacketSize - 1) / PacketSize);
                    ReceivedPacketCount = 0;
                }
                LastStartPacketNum = Math.Min(ReceivedPacketCount + 1, Math.Max(_totalPackets, 1));
                Log.WriteLine("start, {0} bytes, from packet {1}", size, LastStartPacketNum);
                replies.Add(Concat(new byte[] { 0, 0 }, BitConverter.GetBytes(PacketSize), BitConverter.GetBytes((ushort)LastStartPacketNum)));
            }
            else if (data[0] == 1 && data.Length >= 9 && _image != null)
            {
                ushort total = BitConverter.ToUInt16(data, 1), number = BitConverter.ToUInt16(data, 3);
                uint size = BitConverter.ToUInt32(data, 5);
                long offset = (long)(number - 1) * PacketSize;
                if (number < 1 || number > ReceivedPacketCount + 1 || total != _totalPackets
                    || data.Length != 9 + size || offset + size > _image.Length)
                {
                    Log.WriteLine("packet {0}/{1} refused", number, total);
                    return replies;
                }
                PacketsTaken++;
                Array.Copy(data, 9, _image, offset, size);
                if (number == ReceivedPacketCount + 1)
                {
                    ReceivedPacketCount++;
                }
                Log.WriteLine("packet {0}/{1}", number, total);
                replies.Add(Concat(new byte[] { 1 }, BitConverter.GetBytes(total), BitConverter.GetBytes(number)));
                replies.Add(Status(1, 0, ReceivedPacketCount * 100 / _totalPackets));
                if (ReceivedPacketCount == _totalPackets)
                {
                    replies.Add(Install());
                }
            }
            return replies;
        }

        /// <summary>
        /// Runs the image when it is whole; a bad one leaves the old version and is dropped.
        /// </summary>
        private byte[] Install()
        {
            bool valid = Crc32(_image) == _expectedCrc && _image.Length >= 4;
            if (valid)
            {
                Version = BitConverter.ToInt32(_image, 0);
            }
            Log.WriteLine(valid ? "image installed, v{0}" : "image refused (CRC), v{0}", Version);
            _image = null;
            ReceivedPacketCount = 0;
            return Status(2, valid ? 0 : 1, Version);
        }

        private static byte[] Status(byte state, int resultCode, int appendix)
        {
            return Concat(new byte[] { 0, 3, state }, BitConverter.GetBytes(resultCode), BitConverter.GetBytes(appendix));
        }

        private static byte[] Concat(params byte[][] parts)
        {
            return parts.SelectMany(p => p).ToArray();
        }

        private static uint Crc32(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            return ~crc;
        }
    }
}
