// Stand-in for a DL/T 645-2007 energy meter reached over TCP (the real meter can't be had): listens on
// 127.0.0.1, keeps a data table by data identifier and its communication address, answers read (11H)
// and write (14H) requests, reads and writes the address (13H/15H, address AA..AA), takes broadcast
// time (08H) and freeze (16H) frames, acknowledges the other control codes, and refuses an unknown
// identifier with an error reply (error word 02H). Frames for other addresses are left unanswered.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Dlt645Meter
{
    public class Dlt645MeterServer : IDisposable
    {
        private readonly TcpListener _listener;
        private readonly List<TcpClient> _clients = new List<TcpClient>();
        private readonly object _syncLock = new object();
        private volatile bool _stopped;

        public Dlt645MeterServer(ulong address, int port = 0)
        {
            Address = address;
            DataTable = new Dictionary<uint, byte[]>();
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            new Thread(AcceptLoop) { IsBackground = true }.Start();
        }

        public int Port { get { return ((IPEndPoint)_listener.LocalEndpoint).Port; } }

        /// <summary>12-digit communication address.</summary>
        public ulong Address { get; set; }

        /// <summary>Data by identifier, as it goes on the wire (lowest byte first, without the 33H offset).</summary>
        public Dictionary<uint, byte[]> DataTable { get; private set; }

        /// <summary>Time set by the last broadcast time frame.</summary>
        public DateTime? LastBroadcastTime { get; private set; }

        /// <summary>Data of the last freeze frame: minute, hour, day, month (BCD).</summary>
        public byte[] LastFreeze { get; private set; }

        /// <summary>Control code and data of the last other command.</summary>
        public Tuple<byte, byte[]> LastCommand { get; private set; }

        public event Action<string> FrameLogged;

        public void Dispose()
        {
            _stopped = true;
            _listener.Stop();
            lock (_clients)
            {
                foreach (var client in _clients)
                {
                    client.Close();
                }
            }
        }

        private void AcceptLoop()
        {
            while (!_stopped)
            {
                TcpClient client;
                try
                {
                    client = _listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                lock (_clients)
                {
                    _clients.Add(client);
                }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                var stream = client.GetStream();
                while (!_stopped)
                {
                    var request = ReadFrame(stream);
                    if (request == null)
                    {
                        return;
                    }
                    Log("RX " + BitConverter.ToString(request));
                    var reply = Handle(request);
                    if (reply != null)
                    {
                        Log("TX " + BitConverter.ToString(reply));
                        stream.Write(reply, 0, reply.Length);
                    }
                }
            }
            catch (Exception)
            {
                // The master closed the link.
            }
            finally
            {
                client.Close();
            }
        }

        /// <summary>Reads one frame from 68 to 16; frames with a bad checksum are dropped.</summary>
        private static byte[] ReadFrame(Stream stream)
        {
            while (true)
            {
                int b;
                do
                {
                    b = stream.ReadByte();
                    if (b < 0)
                    {
                        return null;
                    }
                } while (b != 0x68);
                var head = new byte[10];
                head[0] = 0x68;
                if (!ReadExactly(stream, head, 1, 9) || head[7] != 0x68)
                {
                    continue;
                }
                var frame = new byte[12 + head[9]];
                Array.Copy(head, frame, 10);
                if (!ReadExactly(stream, frame, 10, head[9] + 2))
                {
                    return null;
                }
                if (frame[frame.Length - 2] == Sum(frame, frame.Length - 2) && frame[frame.Length - 1] == 0x16)
                {
                    return frame;
                }
            }
        }

        private static bool ReadExactly(Stream stream, byte[] buffer, int offset, int count)
        {
            while (count > 0)
            {
                int n = stream.Read(buffer, offset, count);
                if (n <= 0)
                {
                    return false;
                }
                offset += n;
                count -= n;
            }
            return true;
        }

        private byte[] Handle(byte[] frame)
        {
            var address = frame.Skip(1).Take(6).ToArray();
            byte code = frame[8];
            var data = frame.Skip(10).Take(frame[9]).Select(b => (byte)(b - 0x33)).ToArray();
            bool broadcast = address.All(b => b == 0x99);
            bool wildcard = address.All(b => b == 0xAA);

            lock (_syncLock)
            {
                if (!broadcast && !wildcard && !address.SequenceEqual(AddressBytes()))
                {
                    return null;
                }
                switch (code)
                {
                    case 0x08:
                        if (broadcast && data.Length == 6)
                        {
                            var p = data.Select(FromBcd).ToArray();
                            LastBroadcastTime = new DateTime(2000 + p[5], p[4], p[3], p[2], p[1], p[0]);
                        }
                        return null;
                    case 0x11:
                        {
                            uint id = BitConverter.ToUInt32(data, 0);
                            byte[] value;
                            if (!DataTable.TryGetValue(id, out value))
                            {
                                return Reply(0xD1, new byte[] { 0x02 });
                            }
                            return Reply(0x91, data.Take(4).Concat(value).ToArray());
                        }
                    case 0x13:
                        return Reply(0x93, AddressBytes());
                    case 0x14:
                        {
                            // The password and operator code after the identifier are skipped
                            // without being read, so any password is accepted. A DL/T 645-2007
                            // meter checks the password and answers a wrong one with an error
                            // reply (error word 04H).
                            uint id = BitConverter.ToUInt32(data, 0);
                            if (!DataTable.ContainsKey(id))
                            {
                                return Reply(0xD4, new byte[] { 0x02 });
                            }
                            // DI(4) + password(4) + operator code(4) + data
                            DataTable[id] = data.Skip(12).ToArray();
                            return Reply(0x94, new byte[0]);
                        }
                    case 0x15:
                        Address = ulong.Parse(string.Concat(data.Take(6).Reverse().Select(b => b.ToString("X2"))));
                        return Reply(0x95, new byte[0]);
                    case 0x16:
                        LastFreeze = data;
                        return broadcast ? null : Reply(0x96, new byte[0]);
                    // Every other control code, including read-subsequent-data 12H, gets a normal
                    // reply (the code with bit 7 set) carrying no data. A DL/T 645-2007 meter
                    // answers 12H with the next frame of data or with an error reply.
                    default:
                        LastCommand = Tuple.Create(code, data);
                        return broadcast ? null : Reply((byte)(code | 0x80), new byte[0]);
                }
            }
        }

        private byte[] Reply(byte code, byte[] data)
        {
            var frame = new List<byte> { 0xFE, 0xFE, 0xFE, 0xFE, 0x68 };
            frame.AddRange(AddressBytes());
            frame.Add(0x68);
            frame.Add(code);
            frame.Add((byte)data.Length);
            frame.AddRange(data.Select(b => (byte)(b + 0x33)));
            var body = frame.Skip(4).ToArray();
            frame.Add(Sum(body, body.Length));
            frame.Add(0x16);
            return frame.ToArray();
        }

        private byte[] AddressBytes()
        {
            // 12 decimal digits, two per byte, lowest pair first.
            var digits = Address.ToString("D12");
            return Enumerable.Range(0, 6).Select(i => Convert.ToByte(digits.Substring(10 - 2 * i, 2), 16)).ToArray();
        }

        private static int FromBcd(byte b)
        {
            return (b >> 4) * 10 + (b & 0x0F);
        }

        private static byte Sum(byte[] bytes, int count)
        {
            int sum = 0;
            for (int i = 0; i < count; i++)
            {
                sum += bytes[i];
            }
            return (byte)sum;
        }

        private void Log(string text)
        {
            var handler = FrameLogged;
            if (handler != null)
            {
                handler(text);
            }
        }
    }
}
