/*
 * Reads a fault record from a device over Modbus, selecting each channel by writing the wave index
 * and channel number together into the index registers. For each channel, it reads the 30-register
 * header and the sample registers from the shared buffer. These go into one byte array that holds
 * the basic info once, then each channel's info and samples. A pause of the configured Modbus
 * frame interval follows each selection write and each channel's reads. The bytes, with a sampling
 * interval evaluated from the wave file's expression, are parsed under the fixed record type
 * "FaultRecord".
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using GARDERA.DRALAVIA.EasyConfig;

namespace GARDERA.DRALAVIA.WaveRecord
{
    public class OneChannelWaveDataModbusReader : WriteIndexWaveDataModbusReader, IWaveDataReader
    {
        private readonly OneChannelWaveDataModbusTransferInfo _waveDataTransferInfo;
        private readonly int _basicInfoRegCount;
        private readonly int _extraInfoRegCount;
        private readonly int _sampleChannelStartNum;
        private readonly int _sampleChannelCount;

        public OneChannelWaveDataModbusReader(OnlineDevice device, OneChannelWaveDataModbusTransferInfo info)
            : base(device, info)
        {
            _waveDataTransferInfo = info;
            _basicInfoRegCount = ExpressionCalculator.Calculate<int>(_waveDataTransferInfo.BasicInfoRegCountExp, true);
            _extraInfoRegCount = 30;
            _sampleChannelStartNum = ExpressionCalculator.Calculate<int>(_waveDataTransferInfo.SampleChannelStartNumExp, true);
            _sampleChannelCount = ExpressionCalculator.Calculate<int>(_waveDataTransferInfo.SampleChannelCountExp, true);
        }

        /// <summary>
        /// 读取波形基本信息
        /// </summary>
        /// <param name="waveFile"></param>
        protected override void ReadWaveBasicInfo(WaveFile waveFile)
        {
            WriteWaveId(waveFile, _sampleChannelStartNum);
            // The reader waits the configured frame interval after the selection write and before
            // reading the header.
            Thread.Sleep(AppConfig.CommSettings.ModbusFrameInterval);

            Byte[] fileBytes = InitFileBytes();
            int headerLen = _extraInfoRegCount * 2;

            ReadWaveFileHeader(fileBytes, headerLen, 0);

            var waveData = BuildWaveData(waveFile, fileBytes, headerLen);
            // The record type is fixed to "FaultRecord" instead of being taken from the transfer
            // info.
            SupportPackageWaveService.ParseWaveBasicInfo(_waveDataTransferInfo.DeviceModel.SupportPackageId, "FaultRecord", waveData, waveFile);
        }

        public override WaveFileData ReadWaveData(WaveFile waveFile, CancellationToken token)
        {
            Byte[] fileBytes = InitFileBytes();

            // 读取通道数据
            for (int i = 0; i < _sampleChannelCount; i++)
            {
                token.ThrowIfCancellationRequested();
                // The index and channel are rewritten together for every channel, because both go
                // out in one register write.
                WriteWaveId(waveFile, _sampleChannelStartNum + i);
                Thread.Sleep(AppConfig.CommSettings.ModbusFrameInterval);

                ReadWaveFileHeader(fileBytes, _extraInfoRegCount * 2, i);
                ReadWaveFileSampleData(fileBytes, i, _extraInfoRegCount, waveFile.FileName, token);
                // A further pause follows each channel's reads, before the next selection write.
                Thread.Sleep(AppConfig.CommSettings.ModbusFrameInterval);
            }

            var waveData = BuildWaveData(waveFile, fileBytes, fileBytes.Length);
            return ParseWaveData(waveData);
        }

        private Byte[] InitFileBytes()
        {
            // Registers hold the basic info once plus (buffer - basic) per channel; basic 10,
            // buffer 1030 and 2 channels give 2050 registers, which is 4100 bytes.
            int fileRedCount = _basicInfoRegCount + (_waveDataTransferInfo.Buffer.Data.Count - _basicInfoRegCount) * _sampleChannelCount;
            return new Byte[fileRedCount * 2];
        }

        private void ReadWaveFileHeader(byte[] fileBytes, int headerLen, int channelIndex)
        {
            Byte[] tmpBytes = new byte[headerLen];

            SegmentationProcessor.Process(headerLen, (int)FrameMaxBytes, (startIndex, count) =>
            {
                ReadToFileBytes(tmpBytes, (uint)startIndex, (uint)count);
            });
            Array.Copy(tmpBytes, 0, fileBytes, 0, _basicInfoRegCount * 2);
            // Channel info goes after the basic info in this channel's slot. The shared basic info
            // at byte 0 is overwritten on each pass.
            Array.Copy(tmpBytes, _basicInfoRegCount * 2, fileBytes, (_basicInfoRegCount + (channelIndex * (_waveDataTransferInfo.Buffer.Data.Count - _basicInfoRegCount))) * 2, (_extraInfoRegCount - _basicInfoRegCount) * 2);
        }

        private void ReadWaveFileSampleData(byte[] fileBytes, int channelIndex, int sampleDataOffset, string fileName, CancellationToken token)
        {
            uint fileLen = (uint)fileBytes.Length;
            int channelInfoRegCount = _extraInfoRegCount - _basicInfoRegCount;
            // Samples start after the 30-register header and are read in chunks of at most 120
            // registers.
            int channelSampleDataCount = _waveDataTransferInfo.Buffer.Data.Count - sampleDataOffset;

            // 分包读取文件区数据
            SegmentationProcessor.Process(channelSampleDataCount, (int)(FrameMaxBytes / 2), (startIndex, count) =>
            {
                token.ThrowIfCancellationRequested();
                var words = ModbusService.ReadRegisters(_waveDataTransferInfo.Buffer.RegType,
                (ushort)(_waveDataTransferInfo.Buffer.StartAddress + sampleDataOffset + startIndex),
                (ushort)count);

                // The byte offset is the channel slot, plus its channel info, plus the chunk
                // start, all doubled from registers to bytes.
                uint offset = (uint)((_basicInfoRegCount + (channelIndex * (_waveDataTransferInfo.Buffer.Data.Count - _basicInfoRegCount)) + channelInfoRegCount + startIndex) * 2);
                uint batchCount = (uint)(count * 2);

                StoreWordsToByteArray(words, 0, fileBytes, offset, batchCount);
                // Progress is measured against the whole array, so it advances across all
                // channels.
                NotifyReadingProgressChanged(fileName, fileLen, offset + batchCount);
            });
        }

        /// <summary>
        /// Packs the index as 4 big-endian bytes and the channel as 2, giving 6 bytes written as 3
        /// registers at the index start address. On a little-endian host, index 5 and channel 2
        /// give 00 00 00 05 00 02, which become registers 0x0000, 0x0005 and 0x0002.
        /// </summary>
        private void WriteWaveId(WaveFile waveFile, int channelId)
        {
            int index = waveFile.Index;
            ushort startAddress = _waveDataTransferInfo.Index.StartAddress;
            Byte[] writeBytes = new byte[6];

            // Convert throws OverflowException for a negative index, and for a channel outside
            // 0..65535 below.
            Byte[] indexes = BitConverter.GetBytes(Convert.ToUInt32(index));
            // BitConverter returns host order, and reversing gives big-endian bytes on a
            // little-endian host.
            Array.Reverse(indexes);
            Byte[] channels = BitConverter.GetBytes(Convert.ToUInt16(channelId));
            Array.Reverse(channels);

            Array.Copy(indexes, 0, writeBytes, 0, indexes.Length);
            Array.Copy(channels, 0, writeBytes, 4, channels.Length);

            this.ModbusService.WriteRegisters(ModbusRegType.Normal, startAddress, NetworkBytesToHostUInt16(writeBytes));
        }

        /// <summary>
        /// Turns each byte pair into one register value read big-endian, so 0x12 then 0x34 gives
        /// 0x1234. A null array or an odd length throws.
        /// </summary>
        public static UInt16[] NetworkBytesToHostUInt16(byte[] networkBytes)
        {
            if (networkBytes == null) throw new ArgumentNullException("invalid hex networkBytes");
            if (networkBytes.Length % 2 != 0) throw new FormatException("invalid hex networkBytes Length");
            var hostUint16 = new UInt16[networkBytes.Length / 2];
            for (var index = 0; index < hostUint16.Length; index++)
            {
                // ToInt16 reads in host order, and NetworkToHostOrder undoes that on little-endian
                // hosts, so each pair is read big-endian whatever the host order.
                hostUint16[index] = (UInt16)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(networkBytes, index * 2));
            }
            return hostUint16;
        }

        protected override WaveData BuildWaveData(WaveFile waveFile, Byte[] fileBytes, int validLen)
        {
            int millisecondsBeforeFailure = ObtainDurationBeforeFailure(waveFile);
            // The interval is labelled in microseconds by IntervalUnit below.
            int interval = ObtainInterval(waveFile);
            return new WaveData
            {
                Name = waveFile.FileName,
                DeviceModel = _waveDataTransferInfo.DeviceModel.Model,
                MillisecondsBeforeFailure = millisecondsBeforeFailure,
                Interval = interval,
                IntervalUnit = "us",
                Data = fileBytes,
                DataValidLength = validLen,
                SampleValueType = waveFile.SampleValueType,
            };
        }

        protected override WaveFileData ParseWaveData(WaveData waveData)
        {
            // Parsing goes through a model-specific parser, not the standard one.
            return SupportPackageWaveService.Parse350A2WaveData(_waveDataTransferInfo.DeviceModel.SupportPackageId, "FaultRecord", waveData);
        }

        private int ObtainInterval(WaveFile waveFile)
        {
            // The expression is evaluated per wave file, so channels of one file share a single
            // interval.
            return ExpressionCalculator.Calculate<int>(waveFile.IntervalExp, true);
        }
    }
}
