// Stand-in for a device that connects in to the program's QualatiaServer (the real device can't be
// had): logs in with its id, answers the Modbus RTU frames forwarded to it from a ModbusSlave
// register map, and confirms and keeps the firmware packets it is sent.
// Frames: 68 L L 68 AFN DATA CS 16 (AFN 00 confirm, 02 login, 0F file packet, 10 forwarded data).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ModbusDevice;

namespace QualatiaDevice
{
    public class QualatiaDevice : IDisposable
    {
        private readonly string _host;
        private readonly int _port;
        private TcpClient _client;

        public QualatiaDevice(ModbusSlave slave, string host, int port, string deviceId)
        {
            Slave = slave;
            _host = host;
            _port = port;
            DeviceId = deviceId;
            Firmware = new List<byte>();
        }

        public ModbusSlave Slave { get; private set; }

        public string DeviceId { get; private set; }

        /// <summary>
        /// The firmware bytes received so far.
        /// </summary>
        public List<byte> Firmware { get; private set; }

        /// <summary>
        /// Connects, logs in and waits for the server's confirmation, then serves in the background.
        /// </summary>
        public void Connect()
        {
            _client = new TcpClient(_host, _port);
            NetworkStream stream = _client.GetStream();
            Send(stream, 0x02, Encoding.ASCII.GetBytes(DeviceId));
            _client.ReceiveTimeout = 5000;
            byte afn;
            ReadFrame(stream, out afn);
            _client.ReceiveTimeout = 0;
            Slave.Log.WriteLine("Qualatia device {0} logged in to {1}:{2}", DeviceId, _host, _port);
            new Thread(() => Serve(stream)) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            if (_client != null)
            {
                _client.Close();
            }
        }

        private void Serve(NetworkStream stream)
        {
            try
            {
                while (true)
                {
                    byte afn;
                    byte[] data = ReadFrame(stream, out afn);
                    if (afn == 0x10)
                    {
                        byte[] answer = Slave.ProcessRtuFrame(data);
                        if (answer != null)
                        {
                            Send(stream, 0x10, answer);
                        }
                    }
                    else if (afn == 0x0F)
                    {
                        int index = data[0] | (data[1] << 8), count = data[2] | (data[3] << 8);
                        Slave.Log.WriteLine("firmware packet {0} of {1}", index + 1, count);
                        Firmware.AddRange(data.Skip(4));
                        Send(stream, 0x00, new[] { data[0], data[1] });
                    }
                }
            }
            catch (Exception)
            {
                Slave.Log.WriteLine("Qualatia device {0}: link closed", DeviceId);
            }
        }

        private static void Send(Stream stream, byte afn, byte[] data)
        {
            int length = data.Length + 1;
            var frame = new List<byte> { 0x68, (byte)length, (byte)(length >> 8), 0x68, afn };
            frame.AddRange(data);
            frame.Add((byte)(afn + data.Sum(b => b)));
            frame.Add(0x16);
            stream.Write(frame.ToArray(), 0, frame.Count);
        }

        private static byte[] ReadFrame(Stream stream, out byte afn)
        {
            byte[] head = ReadExactly(stream, 4);
            int length = head[1] | (head[2] << 8);
            byte[] body = ReadExactly(stream, length + 2);
            afn = body[0];
            return body.Skip(1).Take(length - 1).ToArray();
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n == 0)
                {
                    throw new EndOfStreamException();
                }
                read += n;
            }
            return buffer;
        }
    }
}
