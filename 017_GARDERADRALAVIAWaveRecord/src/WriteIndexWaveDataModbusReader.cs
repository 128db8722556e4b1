/*
 * Reads a wave whose whole record sits in one Modbus register buffer, after the wave's index is
 * written to an index register. Data is fetched in frames of at most 240 bytes (120 registers)
 * into a byte array that the support package service parses. Subclasses reuse the index write, the
 * frame size and the byte-addressed buffer read.
 */
namespace GARDERA.DRALAVIA.WaveRecord
{
    using System;
    using System.Linq;
    using System.Threading;
    using global::GARDERA.DRALAVIA.EasyConfig;
    using GARDERA.DRALAVIA.EasyConfig;

    public class WriteIndexWaveDataModbusReader : WaveDataModbusReader, IWaveDataReader
    {
        private readonly WriteIndexWaveDataModbusTransferInfo _writeIndexTransferInfo;
        protected readonly uint FrameMaxBytes = 240;

        public WriteIndexWaveDataModbusReader(OnlineDevice device, WriteIndexWaveDataModbusTransferInfo info)
            : base(device, info)
        {
            _writeIndexTransferInfo = info;
        }

        public override WaveFileData ReadWaveData(WaveFile waveFile, CancellationToken token)
        {
            WriteWaveId(waveFile);

            uint fileLen = (uint)_writeIndexTransferInfo.Buffer.Data.Count * 2;
            Byte[] fileBytes = new byte[fileLen];

            //读取数据区图
            uint offset = 0;

            while (offset < fileLen)
            {
                token.ThrowIfCancellationRequested();
                // A 1000-register buffer is 2000 bytes, which is read as eight 240-byte frames and
                // then a final 80.
                uint batchCount = offset + FrameMaxBytes <= fileLen ? FrameMaxBytes : fileLen - offset;

                ReadToFileBytes(fileBytes, offset, batchCount);

                offset = offset + batchCount;
                // Progress is reported after each frame as bytes read so far out of fileLen.
                NotifyReadingProgressChanged(waveFile.FileName, fileLen, offset);
            }
            
            var waveData = BuildWaveData(waveFile, fileBytes, fileBytes.Length);
            return ParseWaveData(waveData);
        }

        /// <summary>
        /// 读取波形基本信息
        /// </summary>
        /// <param name="waveFile"></param>
        protected override void ReadWaveBasicInfo(WaveFile waveFile)
        {
            WriteWaveId(waveFile);
            Byte[] fileBytes = new byte[_writeIndexTransferInfo.Buffer.Data.Count * 2];

            // Only the first frame is read for basic info, or the whole buffer if it is smaller,
            // and the valid length limits parsing to those bytes.
            uint frameLen = Math.Min(FrameMaxBytes, (uint)fileBytes.Length);
            ReadToFileBytes(fileBytes, 0, frameLen);

            var waveData = BuildWaveData(waveFile, fileBytes, (int)frameLen);
            SupportPackageWaveService.ParseWaveBasicInfo(_writeIndexTransferInfo.DeviceModel.SupportPackageId, _writeIndexTransferInfo.RecordType, waveData, waveFile);
        }

        protected override void WriteWaveId(WaveFile waveFile)
        {
            WriteIndex(waveFile.Index);
        }

        private void WriteIndex(int index)
        {
            _writeIndexTransferInfo.Index.StoreRegData(index);
            ModbusService.WriteRegisters(_writeIndexTransferInfo.Index);
        }

        /// <summary>
        /// Offset and count are in bytes and are halved to a register address and count, so both
        /// must be even or the last byte goes unread.
        /// </summary>
        protected void ReadToFileBytes(byte[] fileBytes, uint offset, uint count)
        {
            var words = ModbusService.ReadRegisters(_writeIndexTransferInfo.Buffer.RegType,
                (ushort)(_writeIndexTransferInfo.Buffer.StartAddress + offset / 2),
                (ushort)(count / 2));

            StoreWordsToByteArray(words, 0, fileBytes, offset, count);
        }
    }
}
