using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using GARDERA.DRALAVIA.EasyConfig;
using Xunit;

namespace ConfigPlugins.Tests
{
    /// <summary>
    /// What the font and logic panes' commands do with the device. Write goes through
    /// the connected device as OnlineConfigService.WriteGroupDataToDevice does (that method shows a
    /// WPF shade), read through OnlineConfigService.ReadGroupDataFromDevice, clear through the
    /// services OnlineConfigService.ClearCustomizedCharacters and ClearLogicCharts run.
    /// </summary>
    [Collection("Device")]
    public class FontAndLogicTests
    {
        private readonly DeviceFixture _device;

        public FontAndLogicTests(DeviceFixture device)
        {
            _device = device;
        }

        private static void ReadFromDevice(IDeviceFunctionGroup group)
        {
            Assert.Null(DeviceFixture.RunAndWait(h => OnlineConfigService.ReadFromDeviceCompleted += h,
                                                 h => OnlineConfigService.ReadFromDeviceCompleted -= h,
                                                 () => OnlineConfigService.ReadGroupDataFromDevice(group.Uri, CancellationToken.None)));
        }

        [Fact]
        public void CharacterMatrixIsWrittenReadBackAndCleared()
        {
            var group = _device.Group<ParamConfigGroup>("Characters");
            Assert.Equal(4, group.ParameterConfigData.Count);
            var character = (CustomizedCharacterConfig)group.ParameterConfigData[1];
            var service = new CustomizedCharacterService(_device.Device.ModelInfo);
            Assert.Equal(16, service.QueryCharacterMatrix(character).Width);

            // The font editor's result, as FontDataViewModel takes it in.
            byte[] matrix = Enumerable.Range(0, 32).Select(i => (byte)(i * 7 + 1)).ToArray();
            character.Character = "中";
            service.UpdateCharacterMatrix(character, matrix);
            _device.Connected.WriteGroupDataToDevice(group, CancellationToken.None);

            // Character 1 is records 17 to 33 of file 1: its GB2312 code, then the matrix.
            ushort[] file = _device.Slave.Files[1];
            Assert.Equal(0xD6D0, file[17]);
            Assert.Equal(matrix[0] * 256 + matrix[1], file[18]);
            Assert.Equal(matrix[30] * 256 + matrix[31], file[33]);
            Assert.All(file.Take(17), word => Assert.Equal(0, word));

            service.ClearCharacterContent(character);
            Assert.False(character.IsValid);
            ReadFromDevice(group);
            Assert.True(character.IsValid);
            Assert.Equal("中", character.Character);
            Assert.Equal(matrix, character.MatrixBytes);

            service.ClearCustomizedCharactersInDevice(_device.Device, new List<int> { 1 });
            Assert.All(file.Skip(17).Take(17), word => Assert.Equal(0, word));
            ReadFromDevice(group);
            Assert.False(character.IsValid);
            Assert.Equal(string.Empty, character.Character);
        }

        /// <summary>
        /// A chart file as PMCLogic saves it (the chart's byte order, low byte first): the fixed
        /// header, the name, the count of controls and their details, each starting with its code.
        /// </summary>
        private static byte[] ChartFile(string name, params byte[] controlCodes)
        {
            var file = new byte[310];
            new byte[] { 0x50, 0x4D, 0x43, 0x4C, 0x00, 0x01 }.CopyTo(file, 0);
            Encoding.GetEncoding("GB2312").GetBytes(name).CopyTo(file, 6);
            file[38] = (byte)controlCodes.Length;
            for (int i = 0; i < controlCodes.Length; i++)
            {
                file[40 + i * 8] = controlCodes[i];
                file[40 + i * 8 + 1] = (byte)(i + 1);
            }
            return file;
        }

        [Fact]
        public void LogicChartIsWrittenReadBackAndCleared()
        {
            var group = _device.Group<ParamConfigGroup>("Logic");
            Assert.Equal(2, group.ParameterConfigData.Count);
            var chart = (LogicChartConfig)group.ParameterConfigData[0];
            var service = new LogicChartService(_device.Device.ModelInfo);

            // The file PMCLogic saved, as LogicDataViewModel takes it in.
            byte[] saved = ChartFile("泵站", 0x01, 0x05);
            service.ObtainLogicChartConfigFromChartFileData(saved, chart);
            Assert.Equal("泵站", chart.ChartName);
            _device.Connected.WriteGroupDataToDevice(group, CancellationToken.None);

            // Chart 0 is file 10 from its fourth word (the device keeps the fixed header): the name as
            // it stands, the other words with their bytes swapped.
            ushort[] file = _device.Slave.Files[10];
            Assert.Equal(0xB1C3, file[3]);
            Assert.Equal(2, file[19]);

            service.ClearLogicChartContent(chart);
            Assert.Equal(string.Empty, chart.ChartName);
            ReadFromDevice(group);
            Assert.Equal("泵站", chart.ChartName);
            Assert.Equal(saved.Take(308), chart.ChartFileBytes.Take(308));

            // OnlineConfigService.ClearLogicCharts clears the charts one by one when some are left
            // out, all at once otherwise: 0xFF00 to the clearing file.
            service.ClearLogicChartsInDevice(_device.Device, new List<int> { 1 });
            Assert.Equal(0xFF00, _device.Slave.Files[20][1]);
            service.ClearAllLogicChartsInDevice(_device.Device);
            Assert.Equal(0xFF00, _device.Slave.Files[20][100]);
        }

        [Fact]
        public void ChartWithAControlTheDeviceLacksIsNotWritten()
        {
            var group = _device.Group<ParamConfigGroup>("Logic");
            var chart = (LogicChartConfig)group.ParameterConfigData[1];
            var service = new LogicChartService(_device.Device.ModelInfo);
            service.ObtainLogicChartConfigFromChartFileData(ChartFile("Bad", 0x01, 0x7F), chart);
            ushort[] before = _device.Slave.Files[11].ToArray();

            try
            {
                Assert.Throws<InvalidControlInLogicChartException>(() => _device.Connected.WriteGroupDataToDevice(group, CancellationToken.None));
                Assert.Equal(before, _device.Slave.Files[11]);
            }
            finally
            {
                service.ClearLogicChartContent(chart);
            }
        }
    }
}
