/*
 * Builds config files from the package that PackageRoot installs. Each test changes parameters
 * through the ParameterConfig objects that the Config helper finds by register name, then saves,
 * reopens or reports. Together they check the dirty flag around saves, refusal of a hand-edited
 * file, saved model options, copying a group onto the groups with its tag, and a trigger-computed
 * virtual register. They also cover the xlsx report, including after cancellation, and the
 * per-group error list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using GARDERA.DRALAVIA.EasyConfig;
using Xunit;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace Offline.Tests
{
    /// <summary>
    /// A config file made from the installed package, edited, saved and read back
    /// (OpenedConfigFile and OfflineDevice, which XmlConfigFileReader/Writer serve), a group copied
    /// onto its siblings and the configuration report.
    /// </summary>
    public class ConfigFileTests
    {
        private static ParameterConfig Config(OfflineDevice device, string regName)
        {
            // Searches every group's parameters in dictionary order and returns the first whose
            // Uri ends in "/" + regName; the slash keeps a longer register name ending in the same
            // text from matching, and First throws if nothing matches.
            return device.EditingConfigDict.Values.SelectMany(g => g.ParameterConfigData).First(c => c.Uri.ToString().EndsWith("/" + regName));
        }

        [Fact]
        public void A_file_from_the_package_keeps_a_changed_parameter_over_save_and_reopen()
        {
            // The package business must list the installed model and exactly one protocol,
            // "Modbus".
            var packages = BusinessInstanceCreator.Instance<ISupportPackageManagementBusiness>();
            var model = PackageRoot.PackageModel();
            Assert.Contains(PackageRoot.Model, packages.GetSupportDeviceModels());
            Assert.Equal(new[] { PackageRoot.Protocol }, packages.GetSupportProtocols(PackageRoot.Model));
            string path = Path.Combine(PackageRoot.NewFolder(), "Config.ecfg");

            var file = new OpenedConfigFile(model, path);
            // The first save writes the file, so IsFileDirty starts out false.
            file.OfflineDevice.SaveConfig(path);
            Assert.False(file.IsFileDirty);
            // Setting Value alone marks the file dirty; the next save clears it again.
            Config(file.OfflineDevice, "Setup.PT1").Value = "200";
            Assert.True(file.IsFileDirty);
            file.OfflineDevice.SaveConfig(path);
            Assert.False(file.IsFileDirty);

            var reopened = new OpenedConfigFile(path);
            Assert.Equal("200", Config(reopened.OfflineDevice, "Setup.PT1").Value);
            // PT2 was never touched and reads back its package value, "100".
            Assert.Equal("100", Config(reopened.OfflineDevice, "Setup.PT2").Value);
            Assert.Equal(PackageRoot.Model, reopened.OfflineDevice.ModelInfo.Model);
            // PackageModel picks each option's first choice, which for WiringMode is "3P4W".
            Assert.Equal("3P4W", reopened.OfflineDevice.ModelInfo.OptionType["WiringMode"]);
            Assert.False(reopened.IsFileDirty);

            // Save as: a copy with its own Uri is written, the open file keeps its path.
            string copyPath = Path.Combine(Path.GetDirectoryName(path), "Copy.ecfg");
            // Clone makes the save-as copy; saving it to copyPath gives it its own Uri and leaves
            // reopened's FilePath on the original path.
            var copy = reopened.OfflineDevice.Clone();
            copy.SaveConfig(copyPath);
            Assert.NotEqual(reopened.FileUri, copy.Uri);
            Assert.Equal(path, reopened.OfflineDevice.FilePath);
            Assert.Equal("200", Config(new OfflineDevice(copyPath), "Setup.PT1").Value);
        }

        [Fact]
        public void A_hand_edited_file_is_refused_by_its_hash_check()
        {
            string path = Path.Combine(PackageRoot.NewFolder(), "Config.ecfg");
            new OpenedConfigFile(PackageRoot.PackageModel(), path).OfflineDevice.SaveConfig(path);
            string text = File.ReadAllText(path);
            // The check matches the saved XML text exactly, so it depends on the writer's
            // attribute order and quoting.
            Assert.Contains("RegName=\"Setup.PT1\" Name=\"PT Primary\" Value=\"100\"", text);

            // Only the value changes from 100 to 300, and nothing else in the file is updated, so
            // the stored hash no longer matches and opening must throw ConfigFileException.
            File.WriteAllText(path, text.Replace("RegName=\"Setup.PT1\" Name=\"PT Primary\" Value=\"100\"", "RegName=\"Setup.PT1\" Name=\"PT Primary\" Value=\"300\""));

            Assert.Throws<ConfigFileException>(() => new OpenedConfigFile(path));
        }

        [Fact]
        public void Changed_model_options_mark_the_file_edited_and_are_saved()
        {
            string path = Path.Combine(PackageRoot.NewFolder(), "Config.ecfg");
            var file = new OpenedConfigFile(PackageRoot.PackageModel(), path);
            file.OfflineDevice.SaveConfig(path);

            // What OpenedConfigFile.ModifyDeviceOptions does before it marks the tree node.
            file.OfflineDevice.SwitchDeviceOptions(new Dictionary<string, string> { { "WiringMode", "3P3W" } });

            // SwitchDeviceOptions alone has to make the device dirty for the file's Uri, because
            // that is what a save decision looks at.
            Assert.True(file.OfflineDevice.IsConfigDirty(file.FileUri));
            file.OfflineDevice.SaveConfig(path);
            Assert.Equal("3P3W", new OfflineDevice(path).ModelInfo.OptionType["WiringMode"]);
        }

        [Fact]
        public void A_group_is_copied_onto_the_groups_sharing_its_tag()
        {
            string path = Path.Combine(PackageRoot.NewFolder(), "Twin.ecfg");
            // The twin package's first page is tagged Attribute="Setup" and followed by a copy
            // named "Basic 2", so "Basic" has exactly one sibling.
            var file = new OpenedConfigFile(PackageRoot.PackageModel(PackageRoot.TwinModel), path);
            var source = file.OfflineDevice.EditingConfigDict.Values.Single(g => g.GroupName == "Basic");
            var siblings = new List<ParamConfigGroup>();
            // The source group is not among its own results; Assert.Single below proves only
            // "Basic 2" comes back.
            file.FindConfigGroupsWithSameTag(source.Uri, siblings);
            var sibling = Assert.Single(siblings);
            Assert.Equal("Basic 2", sibling.GroupName);

            source.ParameterConfigData[0].Value = "250";
            source.ParameterConfigData[1].Value = "120";
            // A parameter the sibling has disabled keeps its own value.
            sibling.ParameterConfigData[1].State = ConfigableState.Disable;
            // Values are copied index by index; index 1 is disabled on the sibling, so it keeps
            // "100" while index 0 takes "250".
            ParamConfigGroup.CopyConfigs(source.ParameterConfigData, sibling.ParameterConfigData);

            Assert.Equal("250", sibling.ParameterConfigData[0].Value);
            Assert.Equal("100", sibling.ParameterConfigData[1].Value);
            Assert.True(file.OfflineDevice.IsConfigDirty(sibling.Uri));

            // The untagged groups (Characters, Logic) are no copy targets of one another.
            var untagged = new List<ParamConfigGroup>();
            // Characters has no tag, so it has no copy targets at all.
            file.FindConfigGroupsWithSameTag(file.OfflineDevice.EditingConfigDict.Values.Single(g => g.GroupName == "Characters").Uri, untagged);
            Assert.Empty(untagged);
        }

        [Fact]
        public void A_changed_PT1_runs_the_trigger_that_recomputes_the_PT_ratio()
        {
            // The file is never saved; the trigger runs when the value is set.
            var file = new OpenedConfigFile(PackageRoot.PackageModel(), Path.Combine(PackageRoot.NewFolder(), "Config.ecfg"));

            // CalcPTRatio (TriggerVar PT1, PT2) writes PT1 / PT2 into its virtual register.
            Config(file.OfflineDevice, "Setup.PT1").Value = "250";

            // PT1 250 divided by PT2's package value 100 gives 2.5, stored under
            // "Virtual.PTRatio".
            Assert.Equal(2.5, Convert.ToDouble(file.OfflineDevice.DeviceDataBuffer["Virtual.PTRatio"]));
        }

        [Fact]
        public void The_configuration_report_is_written_as_xlsx_and_reads_back()
        {
            string folder = PackageRoot.NewFolder();
            var file = new OpenedConfigFile(PackageRoot.PackageModel(), Path.Combine(folder, "Config.ecfg"));
            Config(file.OfflineDevice, "Setup.PT1").Value = "200";
            string report = Path.Combine(folder, "Report.xlsx");

            var groups = file.OfflineDevice.EditingConfigDict.Keys.ToList();
            // Every group key is passed in, so the report must have one sheet per group.
            file.OfflineDevice.GenerateConfigReport(report, groups, CancellationToken.None);

            using (var document = SpreadsheetDocument.Open(report, false))
            {
                var workbook = document.WorkbookPart;
                // One sheet a group, named by the group's path.
                var sheets = workbook.Workbook.Sheets.Elements<Sheet>().ToList();
                Assert.Equal(groups.Count, sheets.Count);
                // The sheet name ends with the group name "Basic".
                var sheet = Assert.Single(sheets, s => s.Name.Value.EndsWith("Basic"));
                var part = (WorksheetPart)workbook.GetPartById(sheet.Id);
                var shared = workbook.SharedStringTablePart;
                var rows = part.Worksheet.Descendants<Row>()
                               .Select(r => r.Elements<Cell>().Select(c => CellText(c, shared)).ToList())
                               .ToList();
                Assert.Contains(rows, r => r.Any(t => t.Contains(PackageRoot.Model)));
                // List.Contains matches whole cell text, so exactly one row must hold a cell that
                // is exactly "PT Primary"; its value cell carries the unit, "200V".
                var pt1 = rows.Single(r => r.Contains("PT Primary"));
                Assert.Contains("200V", pt1);
            }
        }

        [Fact]
        public void A_cancelled_report_stops_and_still_closes_the_workbook()
        {
            string folder = PackageRoot.NewFolder();
            var file = new OpenedConfigFile(PackageRoot.PackageModel(), Path.Combine(folder, "Config.ecfg"));
            string report = Path.Combine(folder, "Report.xlsx");
            var cancelled = new CancellationTokenSource();
            // The token is cancelled before the call, so the report throws at once, yet the file
            // must still open as a workbook with a single sheet.
            cancelled.Cancel();

            Assert.Throws<OperationCanceledException>(() => file.OfflineDevice.GenerateConfigReport(report, file.OfflineDevice.EditingConfigDict.Keys.ToList(), cancelled.Token));

            using (var document = SpreadsheetDocument.Open(report, false))
            {
                Assert.Single(document.WorkbookPart.Workbook.Sheets.Elements<Sheet>());
            }
        }

        [Fact]
        public void Invalid_parameters_are_reported_once_per_group_before_saving()
        {
            string path = Path.Combine(PackageRoot.NewFolder(), "Config.ecfg");
            var file = new OpenedConfigFile(PackageRoot.PackageModel(), path);
            var errors = new List<string>();
            // A fresh file has no invalid parameters and so no errors.
            file.GetErrorInfo(errors);
            Assert.Empty(errors);

            file.InvalidParameters.Add(Config(file.OfflineDevice, "Setup.PT1").Uri);
            file.InvalidParameters.Add(Config(file.OfflineDevice, "Setup.PT2").Uri);
            // Both invalid parameters sit in "Basic", so only one line comes out: the file path, a
            // separator, then the group path ending in "Basic".
            file.GetErrorInfo(errors);

            var error = Assert.Single(errors);
            Assert.StartsWith(path + Path.DirectorySeparatorChar, error);
            Assert.EndsWith("Basic", error);
        }

        private static string CellText(Cell cell, SharedStringTablePart shared)
        {
            // A shared-string cell holds an index into the shared string table; for example,
            // CellValue "3" reads the fourth item. ElementAt walks the table from the start each
            // time.
            if (cell.DataType != null && cell.DataType.Value == CellValues.SharedString)
            {
                return shared.SharedStringTable.Elements<SharedStringItem>().ElementAt(int.Parse(cell.CellValue.Text)).InnerText;
            }
            if (cell.DataType != null && cell.DataType.Value == CellValues.InlineString)
            {
                return cell.InlineString.InnerText;
            }
            // An inline string has no CellValue; any other cell gives its CellValue text, or its
            // inner text when it has none.
            return cell.CellValue == null ? cell.InnerText : cell.CellValue.Text;
        }
    }
}
