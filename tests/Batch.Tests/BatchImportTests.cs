using System;
using System.IO;
using System.Linq;
using System.Threading;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.Toolkits.Interface;
using ModbusDevice;
using Online.Tests;
using Xunit;
using Texts = GARDERA.DRALAVIA.EasyConfig.Properties.Resources;

namespace Batch.Tests
{
    /// <summary>
    /// The batch download dialog's imports: an Excel list read by the address list service,
    /// one target per row built from the dialog's link settings, downloaded by the downloader the
    /// dialog's Confirm picks. BatchDownloadViewModel itself holds its WPF window and can't load
    /// under Mono, so its steps are taken here as it takes them, on ExtendCommDataViewModel.
    /// </summary>
    public class BatchImportTests
    {
        /// <summary>
        /// One service instance, fetched once through BusinessInstanceCreator, is shared by every
        /// test in the class.
        /// </summary>
        private static readonly IAddrListService Lists = BusinessInstanceCreator.Instance<IAddrListService>();

        /// <summary>The dialog's link settings for the file's model, as its GetDevice loads them.</summary>
        private static CommDataViewModel Dialog(OfflineDevice device, string entry)
        {
            // The view model is found by name and created with nonPublic set to true, so a
            // non-public parameterless constructor still works; it is then used only through its
            // CommDataViewModel base.
            var type = typeof(CommDataViewModel).Assembly.GetType("GARDERA.DRALAVIA.EasyConfig.ExtendCommDataViewModel");
            var dialog = (CommDataViewModel)Activator.CreateInstance(type, true);
            // The protocol is set from the config file's model before the link type entry is
            // chosen.
            dialog.InitialProtocol(device.ModelInfo.Model, device.ModelInfo.Protocol);
            dialog.CommTypeStr = entry;
            return dialog;
        }

        /// <summary>An .xlsx with one sheet "模板" of text cells, as a user's own list would be.</summary>
        private static string Xlsx(params string[][] rows)
        {
            // The file goes under Sample.Root with a GUID name, so each call writes its own file.
            string path = Path.Combine(Sample.Root, Guid.NewGuid().ToString("N") + ".xlsx");
            using (var document = SpreadsheetDocument.Create(path, SpreadsheetDocumentType.Workbook))
            {
                var workbookPart = document.AddWorkbookPart();
                workbookPart.Workbook = new Workbook();
                var worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
                // Each inner array becomes one row in order, the first being the header; every
                // cell is an inline string, so no shared-string table is written.
                worksheetPart.Worksheet = new Worksheet(new SheetData(rows.Select(values =>
                    new Row(values.Select(v => new Cell { DataType = CellValues.String, CellValue = new CellValue(v) })))));
                // The sheet's Id ties this Sheet entry to the worksheet part, and its name must
                // match the sheet name later passed to the list service.
                workbookPart.Workbook.AppendChild(new Sheets(new Sheet { Id = workbookPart.GetIdOfPart(worksheetPart), SheetId = 1, Name = "模板" }));
            }
            return path;
        }

        private static ModbusSlave Meter(byte address)
        {
            // Logging goes to TextWriter.Null to keep test output quiet; the slave comes back from
            // SamplePackageModel.Apply.
            return SamplePackageModel.Apply(new ModbusSlave(address) { Log = TextWriter.Null });
        }

        [Fact]
        public void ModbusIdListGoesToEachDeviceOnTheLine()
        {
            var device = Sample.CreateConfigFile();
            using (ModbusDeviceServer terminal = Sample.StartPmc53A(1))
            {
                // A second meter at address 2 joins the same line, so one TCP port serves both IDs
                // in the list.
                terminal.Line.Add(Meter(2));
                string msg;
                // The rows give IDs "1" and "2", and byte.Parse below turns each into a slave
                // address.
                var ids = Lists.GetAddressList(Xlsx(new[] { "No.", "ID" }, new[] { "1", "1" }, new[] { "2", "2" }), "模板", out msg);
                var dialog = Dialog(device, Texts.Connect_1380);
                dialog.IpAddr1380 = "127.0.0.1";
                dialog.Port1380 = terminal.RtuPort.ToString();

                // MultiImport: a target per ID, stored as the Modbus branch of Confirm reads it.
                var targets = ids.Select(id =>
                {
                    var comm = dialog.GetCommParam();
                    comm.DeviceId = byte.Parse(id);
                    return comm;
                }).ToList();
                Assert.Equal(CommType.TcpRtu, targets[0].CommunicationType);
                // Confirm: one downloader for the line with every target's ID.
                var downloader = new BatchDownloadService().BuildBatchDownloader(device.ModelInfo.Protocol, targets.Last(), targets.Select(t => (byte)t.DeviceId).ToList());
                var reports = BatchDownloadTests.Run(downloader, device, CancellationToken.None);

                // Every slave on the terminal's line must have received the download.
                Assert.All(terminal.Line, meter => Assert.Equal(100, meter.HoldingRegisters[6001]));
                Assert.Contains(reports, r => r.SubjectId == "127.0.0.1:2" && r.Progress == 100);
            }
        }

        [Fact]
        public void GatewayIdsGoEachThroughTheirOwnGatewayAndReportUnderIt()
        {
            var device = Sample.CreateConfigFile();
            // Both meters use address 1, so only the gateway serial tells them apart; a download
            // routed through the wrong gateway would leave one register unset.
            ModbusSlave first = Meter(1), second = Meter(1);
            using (var broker = new TlsBroker())
            using (broker.Device(first, "rc/100000001/down/0", "rc/100000001/up/0", false, 0))
            using (broker.Device(second, "rc/100000002/down/0", "rc/100000002/up/0", false, 0))
            {
                string msg;
                // The columns are No., SN and ID; each entry's Key is the SN, and its Value is the
                // ID that byte.Parse reads below.
                var gateways = Lists.GetDevRomoteAddressList(Xlsx(new[] { "No.", "SN", "ID" }, new[] { "1", "100000001", "1" }, new[] { "2", "100000002", "1" }), "模板", out msg);
                var dialog = Dialog(device, Texts.Connect_Remote);
                dialog.ServerAddress = "127.0.0.1";
                dialog.ServerPort = broker.TlsPort.ToString();
                dialog.CommDevType = "rc";

                // MultiDeviceRemoteCmdImport: a target per gateway; on different gateways Confirm
                // takes the list downloader, a link through each target's own gateway.
                var targets = gateways.Select(gateway =>
                {
                    var comm = dialog.GetCommParam();
                    comm.DeviceId = byte.Parse(gateway.Value);
                    // The gateway serial sets the client id, which is what routes each target to
                    // its own gateway.
                    comm.RcMqttConfig.SmartGateClientId = gateway.Key;
                    return comm;
                }).ToList();
                Assert.Equal(CommType.RemoteRtu, targets[0].CommunicationType);
                var reports = BatchDownloadTests.Run(new BatchDownloadService().BuildBatchDownloader(device.ModelInfo.Protocol, targets), device, CancellationToken.None);

                Assert.Equal(100, first.HoldingRegisters[6001]);
                Assert.Equal(100, second.HoldingRegisters[6001]);
                // The rows are matched by gateway and ID.
                Assert.Contains(reports, r => r.SubjectId == "100000001:1" && r.Progress == 100);
                Assert.Contains(reports, r => r.SubjectId == "100000002:1" && r.Progress == 100);
            }
        }

        [Fact]
        public void GatewayListWithADeviceIdBeyondAByteIsRefused()
        {
            string msg;
            // The ID 300 is above 255, so it does not fit the byte-sized device ID.
            var list = Xlsx(new[] { "No.", "SN", "ID" }, new[] { "1", "100000001", "1" }, new[] { "2", "100000002", "300" });

            // The whole list is refused with null, not just the bad row.
            Assert.Null(Lists.GetDevRomoteAddressList(list, "模板", out msg));
            // The expected message names row 3 and column 3, counting the header as row 1, which
            // is where 300 sits.
            Assert.Equal("表单模板的3行3列数据错误！", msg);
        }

        [Fact]
        public void PqSerialNumbersReachTheirDevices()
        {
            var device = Sample.CreateConfigFile();
            ModbusSlave first = SamplePackageModel.Apply(new ModbusSlave(255) { Log = TextWriter.Null });
            ModbusSlave second = SamplePackageModel.Apply(new ModbusSlave(255) { Log = TextWriter.Null });
            // Each device listens on the cmd topic under its serial and answers on cmd_reply.
            const string Topic = "/device/YOUR_PRODUCT_KEY/";
            using (var broker = new TlsBroker())
            using (broker.Device(first, Topic + "100000003/cmd", Topic + "100000003/cmd_reply", true, 0))
            using (broker.Device(second, Topic + "100000004/cmd", Topic + "100000004/cmd_reply", true, 0))
            {
                string msg;
                // This list method takes no sheet name, unlike the other two.
                var serialNumbers = Lists.GetPqMqttSerialNumberList(Xlsx(new[] { "No.", "SN" }, new[] { "1", "100000003" }, new[] { "2", "100000004" }), out msg);
                var dialog = Dialog(device, CommDataViewModel.PqCommType);
                dialog.ServerAddress = "127.0.0.1";
                dialog.ServerPort = broker.TlsPort.ToString();

                // MultiImportPqSn: a target per serial number, on the dialog's PQ link type, which
                // Confirm downloads through the list downloader.
                var targets = serialNumbers.Select(sn =>
                {
                    var comm = dialog.GetCommParam();
                    comm.DeviceId = 255;
                    comm.RcMqttConfig.SmartGateClientId = sn;
                    return comm;
                }).ToList();
                Assert.Equal(CommType.PqMqttModbusTcp, targets[0].CommunicationType);
                var reports = BatchDownloadTests.Run(new BatchDownloadService().BuildBatchDownloader(device.ModelInfo.Protocol, targets), device, CancellationToken.None);

                Assert.Equal(100, first.HoldingRegisters[6001]);
                Assert.Equal(100, second.HoldingRegisters[6001]);
                // PQ targets report under the bare serial number, with no ID appended.
                Assert.Contains(reports, r => r.SubjectId == "100000003" && r.Progress == 100);
                Assert.Contains(reports, r => r.SubjectId == "100000004" && r.Progress == 100);
            }
        }
    }
}
