/*
 * Supplies fixtures for the meter tests. Sample loads the sample support package through a support
 * service and reads texts from the comm service assembly's resources. MeterLink starts an
 * in-process meter server and connects a TCP client to its port on the loopback address. It then
 * hands that connection to a comm service whose device id is the meter's address. Dispose closes
 * the client before disposing the server.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Resources;
using System.Threading;
using Dlt645Meter;
using GARDERA.DRALAVIA.DLT645Config;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.SupportPackage.Interface;

namespace Dlt645.Tests
{
    /// <summary>
    /// Shared helpers: the sample support package, its resource texts, and a meter stand-in with a link to it.
    /// </summary>
    internal static class Sample
    {
        public const string DevType = "DLT645-M1";
        public const string Version = "V1.0";

        /// <summary>
        /// Climbs five folders up from the test binaries' folder, so the package is found only
        /// while the build output keeps that depth.
        /// </summary>
        public static readonly string PackagePath = Path.GetFullPath(Path.Combine(
            AppDomain.CurrentDomain.BaseDirectory, "../../../../../006_GARDERADRALAVIAEasyConfig/SupportPackage/DLT645-M1_DLT645"));

        private static readonly ResourceManager Resources =
            new ResourceManager("GARDERA.DRALAVIA.DLT645Config.Properties.Resources", typeof(DLT645CommServiceImpl).Assembly);

        public static string Text(string key)
        {
            return Resources.GetString(key);
        }

        /// <summary>
        /// Loads the sample package as SupportPackageManagementBusiness.LoadSupportPackage does for a DLT645 model.
        /// </summary>
        public static string Load(Dlt645SupportServiceImpl service, out TNode rootNode)
        {
            var support = new DeviceSupport { DevType = DevType };
            support.VersionLst.Add(new ProtocolVersion(Version, GARDERA.DRALAVIA.SupportPackage.Interface.ProtocolType.DLT645) { PackagePath = PackagePath });
            string msg = string.Empty;
            rootNode = null;
            // rootNode starts null, so the caller sees null unless BuildDevSupportEntity sets it;
            // any message written into msg is dropped.
            return service.BuildDevSupportEntity(support, DevType, Version, ref rootNode, ref msg);
        }
    }

    internal sealed class MeterLink : IDisposable
    {
        public MeterLink(ulong address)
        {
            Meter = new Dlt645MeterServer(address);
            Client = new TcpClient();
            Client.Connect("127.0.0.1", Meter.Port);
            Service = new DLT645CommServiceImpl(new CommunicationSettings { DeviceId = address, ReadTimeout = 1000, WriteTimeout = 1000 });
            Service.ConfigTransport(Client);
        }

        public Dlt645MeterServer Meter { get; private set; }
        public TcpClient Client { get; private set; }
        public DLT645CommServiceImpl Service { get; private set; }

        /// <summary>Broadcast frames get no reply; waits until the meter has taken one.</summary>
        public static T WaitFor<T>(Func<T> value) where T : class
        {
            // Polls at most 100 times at 20 ms, about two seconds, then returns whatever value()
            // gives, which can still be null.
            for (int i = 0; i < 100 && value() == null; i++)
            {
                Thread.Sleep(20);
            }
            return value();
        }

        public void Dispose()
        {
            Client.Close();
            Meter.Dispose();
        }
    }
}
