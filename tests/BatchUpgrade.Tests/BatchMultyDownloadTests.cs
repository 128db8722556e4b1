using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using GARDERA.DRALAVIA.BatchMultyDownload;
using ModbusDevice;
using MqttModbusDevice;
using Xunit;

namespace BatchUpgrade.Tests
{
    /// <summary>
    /// A parameter sheet (one row per meter) read by BatchMultyDownloadSetting.FromData and
    /// written by BatchMultyDownloadMaster to PMC-350 stand-ins behind the broker on 127.0.0.1:1883.
    /// </summary>
    public class BatchMultyDownloadTests
    {
        private const string Broker = "127.0.0.1";
        private const ushort BrokerPort = 1883;
        private const string Model = "PMC-350-Meter";
        /// <summary>
        /// Random isn't thread-safe, so NewSerialNumber takes it under a lock.
        /// </summary>
        private static readonly Random Random = new Random();

        private static string NewSerialNumber()
        {
            lock (Random)
            {
                return Random.Next(1000000000, int.MaxValue).ToString();
            }
        }

        private static Dictionary<string, string> Row(string sn, string id, string pt1, string ct1)
        {
            return new Dictionary<string, string> { { "SN", sn }, { "ID", id }, { "PT1", pt1 }, { "CT1", ct1 } };
        }

        [Fact]
        public void RefusesASheetWithADuplicateSerialNumberOrAMissingId()
        {
            string sn = NewSerialNumber();
            string error = null;
            var duplicate = new Dictionary<int, Dictionary<string, string>>
            {
                { 1, Row(sn, "1", "10000", "100") },
                { 2, Row(sn, "2", "20000", "200") }
            };
            Assert.False(new BatchMultyDownloadSetting().FromData(Broker, BrokerPort, Model, duplicate, out error));
            // The error names the offending serial; an empty ID is refused the same way below.
            Assert.Contains(sn, error);

            var noId = new Dictionary<int, Dictionary<string, string>> { { 1, Row(sn, "", "10000", "100") } };
            Assert.False(new BatchMultyDownloadSetting().FromData(Broker, BrokerPort, Model, noId, out error));
            Assert.Contains(sn, error);
        }

        [Fact]
        public void DownloadsEachMetersOwnValuesOverMqttAndReportsTheAbsentOneFailed()
        {
            string sn1 = NewSerialNumber(), sn2 = NewSerialNumber(), absent = NewSerialNumber();
            var sheet = new Dictionary<int, Dictionary<string, string>>
            {
                { 1, Row(sn1, "1", "10000", "100") },
                { 2, Row(sn2, "2", "20000", "200") },
                { 3, Row(absent, "3", "30000", "300") }
            };
            string error = null;
            var setting = new BatchMultyDownloadSetting();
            Assert.True(setting.FromData(Broker, BrokerPort, Model, sheet, out error), error);

            // With no retries and no pause after a failed parameter, the absent meter fails after
            // one receive timeout.
            var commSetting = new BatchMultyCommSetting
            {
                SslEnabled = false,
                ConnectionTimeout = 5000,
                ReceiveTimeout = 1000,
                SingleParamMaxRetryNum = 0,
                IntervalAfterParamFailed = 0
            };
            // Keyed by ProgressPercentage, which the assertions below read as row index 0 to 2; a
            // later status for a row replaces the earlier one.
            var statuses = new Dictionary<int, DownloadStatus>();
            // Stays null unless Finished is raised, so the final assert also checks that it was
            // raised.
            bool? finishedWithError = null;
            using (MqttDevice meter1 = StartMeter(sn1, 1), meter2 = StartMeter(sn2, 2))
            {
                var master = new BatchMultyDownloadMaster(setting, commSetting);
                master.DownloadProgressChanged += (s, e) =>
                {
                    lock (statuses)
                    {
                        statuses[e.ProgressPercentage] = (DownloadStatus)e.UserState;
                    }
                };
                master.Finished += (s, e) => finishedWithError = e.Cancelled;

                master.Download(CancellationToken.None);

                // PT1 10000 takes two registers from 0x1770, high word first, so 0 then 10000; CT1
                // 100 sits the same way at 0x1774.
                Assert.Equal(new ushort[] { 0, 10000, 0, 100 }, Registers(meter1, 0x1770, 0x1771, 0x1774, 0x1775));
                Assert.Equal(new ushort[] { 0, 20000, 0, 200 }, Registers(meter2, 0x1770, 0x1771, 0x1774, 0x1775));
            }
            Assert.Equal(DownloadStatus.Success, statuses[0]);
            Assert.Equal(DownloadStatus.Success, statuses[1]);
            Assert.Equal(DownloadStatus.Fail, statuses[2]);
            Assert.Equal(false, finishedWithError);
        }

        /// <summary>
        /// A PMC-350 stand-in: its parameter area around 0x1700-0x2700 plus the routing bytes of the
        /// meter link.
        /// </summary>
        private static MqttDevice StartMeter(string sn, byte id)
        {
            var slave = new ModbusSlave(id) { Log = TextWriter.Null };
            // Zeroes 0x1700 to 0x26FF, 4096 registers, so the parameter area exists before any
            // write.
            for (int address = 0x1700; address < 0x2700; address++)
            {
                slave.HoldingRegisters[(ushort)address] = 0;
            }
            var meter = new MqttDevice(slave, Broker, BrokerPort, "garderaMeter/PMC350/" + sn + "/down", "garderaMeter/PMC350/" + sn + "/up", false, 4);
            meter.Start();
            return meter;
        }

        private static ushort[] Registers(MqttDevice meter, params ushort[] addresses)
        {
            return Array.ConvertAll(addresses, a => meter.Slave.HoldingRegisters[a]);
        }
    }
}
