// Stand-in for a metering device reached over the network (the real device can't be had): listens on
// 127.0.0.1 for Modbus TCP and for RTU frames over TCP, optionally behind a fixed ASCII header, and
// answers from a ModbusSlave register map; behind a socket bridge it first takes the bridge's
// registration code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace ModbusDevice
{
    public class ModbusDeviceServer : IDisposable
    {
        private readonly TcpListener _tcpListener;
        private readonly TcpListener _rtuListener;
        private readonly List<TcpClient> _clients = new List<TcpClient>();
        private volatile bool _stopped;

        /// <summary>
        /// Port 0 takes any free port; <see cref="TcpPort"/> and <see cref="RtuPort"/> tell which.
        /// </summary>
        public ModbusDeviceServer(ModbusSlave slave, int tcpPort, int rtuPort)
        {
            Slave = slave;
            Line = new List<ModbusSlave> { slave };
            FixedHeader = new byte[0];
            RegistrationCode = new byte[0];
            _tcpListener = new TcpListener(IPAddress.Loopback, tcpPort);
            _rtuListener = new TcpListener(IPAddress.Loopback, rtuPort);
        }

        public ModbusSlave Slave { get; private set; }

        /// <summary>
        /// The devices on the line behind this address (a terminal's RS-485 line), Slave first;
        /// each request is answered by the one it addresses.
        /// </summary>
        public List<ModbusSlave> Line { get; private set; }

        /// <summary>
        /// A header expected before every request and sent before every answer (fixed-header
        /// devices); empty for plain Modbus.
        /// </summary>
        public byte[] FixedHeader { get; set; }

        /// <summary>
        /// The registration code a socket bridge expects first on every connection; a connection
        /// with another code matches no device and is closed. Empty when not behind a bridge.
        /// </summary>
        public byte[] RegistrationCode { get; set; }

        public int TcpPort
        {
            get { return ((IPEndPoint)_tcpListener.LocalEndpoint).Port; }
        }

        public int RtuPort
        {
            get { return ((IPEndPoint)_rtuListener.LocalEndpoint).Port; }
        }

        public void Start()
        {
            _tcpListener.Start();
            _rtuListener.Start();
            Slave.Log.WriteLine("Modbus device {0}: Modbus TCP on 127.0.0.1:{1}, RTU over TCP on 127.0.0.1:{2}", Slave.SlaveAddress, TcpPort, RtuPort);
            StartThread(() => Accept(_tcpListener, false));
            StartThread(() => Accept(_rtuListener, true));
        }

        public void Dispose()
        {
            _stopped = true;
            _tcpListener.Stop();
            _rtuListener.Stop();
            lock (_clients)
            {
                foreach (TcpClient client in _clients)
                {
                    client.Close();
                }
            }
        }

        private void Accept(TcpListener listener, bool rtu)
        {
            while (!_stopped)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }

                lock (_clients)
                {
                    _clients.Add(client);
                }
                Slave.Log.WriteLine("Client connected ({0})", rtu ? "RTU over TCP" : "Modbus TCP");
                StartThread(() => Serve(client, rtu));
            }
        }

        private void Serve(TcpClient client, bool rtu)
        {
            NetworkStream stream = client.GetStream();
            Func<int, byte[]> read = count => ReadExactly(stream, count);
            try
            {
                byte[] code = read(RegistrationCode.Length);
                if (!code.SequenceEqual(RegistrationCode))
                {
                    Slave.Log.WriteLine("Registration code {0} matches no device", BitConverter.ToString(code));
                    return;
                }
                while (!_stopped)
                {
                    byte[] header = read(FixedHeader.Length);
                    if (!header.SequenceEqual(FixedHeader))
                    {
                        Slave.Log.WriteLine("Wrong header {0}, ignored", BitConverter.ToString(header));
                        continue;
                    }

                    byte[] response;
                    if (rtu)
                    {
                        byte[] request = ModbusSlave.ReadRtuRequest(read);
                        response = Line.Select(slave => slave.ProcessRtuFrame(request)).FirstOrDefault(answer => answer != null);
                    }
                    else
                    {
                        byte[] mbap = read(6);
                        byte[] rest = read((mbap[4] << 8) | mbap[5]);
                        response = Line.Select(slave => slave.ProcessTcpFrame(mbap.Concat(rest).ToArray())).FirstOrDefault(answer => answer != null);
                    }

                    if (response != null)
                    {
                        byte[] frame = FixedHeader.Concat(response).ToArray();
                        stream.Write(frame, 0, frame.Length);
                    }
                }
            }
            catch (Exception)
            {
                Slave.Log.WriteLine("Client disconnected");
            }
            finally
            {
                client.Close();
            }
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

        private static void StartThread(ThreadStart start)
        {
            new Thread(start) { IsBackground = true }.Start();
        }
    }
}
