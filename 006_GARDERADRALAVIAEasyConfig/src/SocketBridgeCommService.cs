/*
 * TCP connection that connects to a socket bridge's address and port in place of the base Ethernet
 * settings. After every successful Start, it sends the registration code as raw bytes and reads a
 * reply. A read timeout counts as success, while a dropped connection raises DevCommException.
 */
using System;
using System.Net.Sockets;
using System.Threading;

namespace GARDERA.DRALAVIA.EasyConfig
{
	internal class SocketBridgeCommService : TcpCommService
	{
		public string RegistrationCode { get; private set; }

		public SocketBridgeCommService(CommunicationSettings settings)
			: base(settings)
		{
			SocketBridgeSettings socketBridgeSettings = settings.SocketBridgeConfig;
			EthernetSettings ethernetSettings = new EthernetSettings
			{
				IpAddr = socketBridgeSettings.IpAddr,
				Port = socketBridgeSettings.Port
			};
			// The base settings are replaced with an EthernetSettings built from the bridge's
			// address and port, so the base TCP logic connects to the bridge.
			Settings = ethernetSettings;

			RegistrationCode = socketBridgeSettings.RegistrationCode;
		}

		public override void Start(int timeout = 2000)
		{
			base.Start(timeout);
			Register();
		}

		public override void Start(CancellationToken token)
		{
			base.Start(token);
			Register();
		}

		private void Register()
		{
			SendRegisterBytes();
			ReceiveRegisterResponse();
		}

		private void SendRegisterBytes()
		{
			byte[] registerBytes = ParseRegistrationCode(RegistrationCode);
			SendPacket(registerBytes, 0, registerBytes.Length);
		}

		private byte[] ParseRegistrationCode(string code)
		{
			string hexCode = code;
			// The code is read as hex. An odd length gets a leading zero, so "ABC" becomes "0ABC"
			// and yields the bytes 0x0A and 0xBC. A bad digit throws DevCommException naming the
			// code.
			if (hexCode.Length % 2 == 1)
			{
				hexCode = hexCode.Insert(0, "0");
			}
			var bytes = new byte[hexCode.Length/2];
			for (var i = 0; i < bytes.Length; i++)
			{
			    try
			    {
			        bytes[i] = Convert.ToByte(hexCode.Substring(i * 2, 2), 16);
			    }
			    catch (Exception e)
			    {
			        throw new DevCommException(string.Format(Properties.Resources.InvalidRegistrationCode, code), e);
			    }
			}

			return bytes;
		}

		private void ReceiveRegisterResponse()
		{
			try
			{
				var buffer = new byte[256];
				// The reply's content is not checked. Only whether the connection is still alive
				// afterwards decides success.
				ReceivePacket(buffer, 0, buffer.Length);
				if (!IsConnectionAlive())
				{
					throw new DevCommException(Properties.Resources.NoDeviceMatchRegisterBytes);
				}
			}
			catch (Exception e)
			{
				// A plain timeout, or an IOException whose base exception is a socket timeout,
				// means no reply came and is treated as a successful registration.
				if (e is TimeoutException)
				{
					return;
				}

				if (e is System.IO.IOException)
				{
					var socketException = e.GetBaseException() as SocketException;
					if (socketException != null && socketException.SocketErrorCode == SocketError.TimedOut)
					{
						return;
					}
				}

				// Other errors, including the dead-connection exception thrown above, are rethrown
				// as DevCommException only when the connection has dropped. With the connection
				// still alive, they are swallowed.
				if (!IsConnectionAlive())
				{
					throw new DevCommException(Properties.Resources.NoDeviceMatchRegisterBytes, e);
				}
			}
		}
	}
}
