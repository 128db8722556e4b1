/*
 * Reads a recorded wave from a device over Modbus, where the wave is exposed as one register
 * buffer that is reread for each sample channel. The wave index is written once, then each channel
 * is selected in turn by writing its number. Every channel's buffer starts with a 30-register
 * header, and the first part of that header is basic info common to all channels. The rest of each
 * channel's header, and its samples, are copied into that channel's slot in one byte array. The
 * support package service then parses the assembled bytes.
 */
using System;
using System.Threading;
using GARDERA.DRALAVIA.EasyConfig;

namespace GARDERA.DRALAVIA.WaveRecord
{
    public class NoFileSystemWaveDataModbusReader : WriteIndexWaveDataModbusReader, IWaveDataReader
    {
        private readonly NoFileSystemWaveDataModbusTransferInfo _noFileSystemTransferInfo;
        private readonly int _basicInfoRegCount;
        private readonly int _extraInfoRegCount;
        private readonly int _sampleChannelStartNum;
        private readonly int _sampleChannelCount;

        public NoFileSystemWaveDataModbusReader(OnlineDevice device, NoFileSystemWaveDataModbusTransferInfo info)
            : base(device, info)
        {
            _noFileSystemTransferInfo = info;
            _basicInfoRegCount = ExpressionCalculator.Calculate<int>(_noFileSystemTransferInfo.BasicInfoRegCountExp, true);
            // The header region is fixed at 30 registers. If the expression-derived basic count
            // exceeds it, the channel-info copy length becomes negative and Array.Copy throws.
            _extraInfoRegCount = 30;
            _sampleChannelStartNum = ExpressionCalculator.Calculate<int>(_noFileSystemTransferInfo.SampleChannelStartNumExp, true);
            _sampleChannelCount = ExpressionCalculator.Calculate<int>(_noFileSystemTransferInfo.SampleChannelCountExp, true);
        }

        /// <summary>
        /// 读取波形基本信息
        /// </summary>
        /// <param name="waveFile"></param>
        protected override void ReadWaveBasicInfo(WaveFile waveFile)
        {
            WriteWaveId(waveFile);
            // Only the first channel is selected here, because its info sits directly after the
            // shared basic info. That makes the first 60 bytes of the array equal to the header.
            WriteSampleChannelNum(_sampleChannelStartNum);

            Byte[] fileBytes = InitFileBytes();
            int headerLen = _extraInfoRegCount * 2;

            ReadWaveFileHeader(fileBytes, headerLen, 0);

            // The valid length is the header length, so only the header bytes are offered to the
            // basic-info parser.
            var waveData = BuildWaveData(waveFile, fileBytes, headerLen);
            SupportPackageWaveService.ParseWaveBasicInfo(_noFileSystemTransferInfo.DeviceModel.SupportPackageId, _noFileSystemTransferInfo.RecordType, waveData, waveFile);
        }

        public override WaveFileData ReadWaveData(WaveFile waveFile, CancellationToken token)
        {
            // The wave index is written once, and only the channel number changes inside the loop.
            WriteWaveId(waveFile);

            Byte[] fileBytes = InitFileBytes();

            // 读取通道数据
            for (int i = 0; i < _sampleChannelCount; i++)
            {
                token.ThrowIfCancellationRequested();
                WriteSampleChannelNum(_sampleChannelStartNum + i);

                ReadWaveFileHeader(fileBytes, _extraInfoRegCount * 2, i);
                ReadWaveFileSampleData(fileBytes, i, _extraInfoRegCount, waveFile.FileName, token);
            }

            var waveData = BuildWaveData(waveFile, fileBytes, fileBytes.Length);
            return ParseWaveData(waveData);
        }

        private Byte[] InitFileBytes()
        {
            // The layout in registers is the basic info once, then, for each channel, the buffer
            // minus the basic part. For example, basic 10, buffer 1030 and 3 channels give 10 +
            // 1020*3 = 3070 registers, which is 6140 bytes.
            int fileRedCount = _basicInfoRegCount + (_noFileSystemTransferInfo.Buffer.Data.Count - _basicInfoRegCount) * _sampleChannelCount;
            return new Byte[fileRedCount * 2];
        }

        private void ReadWaveFileHeader(byte[] fileBytes, int headerLen, int channelIndex)
        {
            Byte[] tmpBytes = new byte[headerLen];

            // The 60-byte header is within one FrameMaxBytes chunk, and it is read from the start
            // of the buffer into a temporary array.
            SegmentationProcessor.Process(headerLen, (int)FrameMaxBytes, (startIndex, count) =>
            {
                ReadToFileBytes(tmpBytes, (uint)startIndex, (uint)count);
            });
            Array.Copy(tmpBytes, 0, fileBytes, 0, _basicInfoRegCount * 2);
            // The channel info goes into the channel's slot after the basic info; with the example
            // sizes, channel 1 starts at byte (10 + 1020)*2 = 2060. The basic info at byte 0 is
            // rewritten for every channel.
            Array.Copy(tmpBytes, _basicInfoRegCount * 2, fileBytes, (_basicInfoRegCount + (channelIndex * (_noFileSystemTransferInfo.Buffer.Data.Count - _basicInfoRegCount))) * 2, (_extraInfoRegCount - _basicInfoRegCount) * 2);
        }

        private void WriteSampleChannelNum(int channelNum)
        {
            _noFileSystemTransferInfo.SampleChannelNum.StoreRegData(channelNum);
            ModbusService.WriteRegisters(_noFileSystemTransferInfo.SampleChannelNum);
        }

        private void ReadWaveFileSampleData(byte[] fileBytes, int channelIndex, int sampleDataOffset, string fileName,CancellationToken token)
        {
            uint fileLen = (uint)fileBytes.Length;
            int channelInfoRegCount = _extraInfoRegCount - _basicInfoRegCount;
            // Samples follow the 30-register header in the device buffer, so a 1030-register
            // buffer yields 1000 per channel. These are read in chunks of at most 120 registers,
            // and the chunk unit here is registers, not bytes.
            int channelSampleDataCount = _noFileSystemTransferInfo.Buffer.Data.Count - sampleDataOffset;            

            // 分包读取文件区数据
            SegmentationProcessor.Process(channelSampleDataCount, (int)(FrameMaxBytes / 2), (startIndex, count) =>
            {
                token.ThrowIfCancellationRequested();
                var words = ModbusService.ReadRegisters(_noFileSystemTransferInfo.Buffer.RegType,
                (ushort)(_noFileSystemTransferInfo.Buffer.StartAddress + sampleDataOffset + startIndex),
                (ushort)count);

                // The destination is the channel slot plus its channel info; with the example
                // sizes, channel 1's first chunk lands at byte (10 + 1020 + 20)*2 = 2100.
                uint offset = (uint)((_basicInfoRegCount + (channelIndex * (_noFileSystemTransferInfo.Buffer.Data.Count - _basicInfoRegCount)) + channelInfoRegCount + startIndex) * 2);
                uint batchCount = (uint)(count * 2);

                StoreWordsToByteArray(words, 0, fileBytes, offset, batchCount);
                // Progress is the chunk's end byte within the whole multi-channel array, so it
                // keeps rising across channels toward fileLen.
                NotifyReadingProgressChanged(fileName, fileLen, offset + batchCount);
            });
        }        

        /// <summary>
        /// No sampling interval is set here; only the unit is given.
        /// </summary>
        protected override WaveData BuildWaveData(WaveFile waveFile, Byte[] fileBytes, int validLen)
        {
            int millisecondsBeforeFailure = ObtainDurationBeforeFailure(waveFile);
            return new WaveData
            {
                Name = waveFile.FileName,
                DeviceModel = _noFileSystemTransferInfo.DeviceModel.Model,
                MillisecondsBeforeFailure = millisecondsBeforeFailure,
                IntervalUnit = "us",
                Data = fileBytes,
                DataValidLength = validLen,
                SampleValueType = waveFile.SampleValueType,
            };
        }

        protected override WaveFileData ParseWaveData(WaveData waveData)
        {
            return SupportPackageWaveService.ParseStandardWaveData(_noFileSystemTransferInfo.DeviceModel.SupportPackageId, _noFileSystemTransferInfo.RecordType, waveData);
        }
    }
}
