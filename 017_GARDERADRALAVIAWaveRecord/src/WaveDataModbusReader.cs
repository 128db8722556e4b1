/*
 * Reads fault-record (wave) files from a device over Modbus registers. The files are exposed
 * through a set of registers: the caller writes a file name and a byte offset, then reads the file
 * length and a buffer whose first word is the count of valid bytes. BuildWaveDataReader chooses
 * the reader class from the kind of transfer info the support package returns. ObtainWaveInfo maps
 * the device's record count onto the supplied WaveFile slots and reads each valid slot's header.
 * ReadWaveData pulls one whole file in chunks and reports progress after each chunk. Both hand the
 * bytes to the support package service for parsing.
 */
using GARDERA.DRALAVIA.EasyConfig;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using GARDERA.ZENRIREX.Framework;

namespace GARDERA.DRALAVIA.WaveRecord
{
    public class WaveDataModbusReader : ProgressNotifier, IWaveDataReader
    {
        #region Factory

        /// <summary>
        /// Tests the runtime type of the transfer info in a fixed order and builds the matching
        /// subclass. Any other type falls back to this base reader.
        /// </summary>
        public static IWaveDataReader BuildWaveDataReader(OnlineDevice device)
        {
            var info = BuildWaveDataTransferInfo(device);
            if (info is NoFileSystemWaveDataModbusTransferInfo)
            {
                return new NoFileSystemWaveDataModbusReader(device, (NoFileSystemWaveDataModbusTransferInfo)info);
            }
            if (info is OneChannelWaveDataModbusTransferInfo)
            {
                return new OneChannelWaveDataModbusReader(device, (OneChannelWaveDataModbusTransferInfo)info);
            }
            if (info is WriteIndexWaveDataModbusTransferInfo)
            {
                return new WriteIndexWaveDataModbusReader(device, (WriteIndexWaveDataModbusTransferInfo)info);
            }

            return new WaveDataModbusReader(device, info);
        }

        #endregion

        #region Member Variables

        /// <summary>
        /// Support package service that parses the raw bytes; it also serves the subclasses.
        /// </summary>
        protected readonly ISupportPackageWave SupportPackageWaveService;
        protected readonly ModbusService ModbusService;
        protected readonly ExpressionCalculator ExpressionCalculator;
        #region 寄存器解析器

        private readonly ModbusRegParser _regParser;

        #endregion
        private readonly EventNotifier _notifier;
        private readonly WaveDataModbusTransferInfo _transferInfo;

        //最大可读取寄存器数量约为120
        private const int MaxRegistersPerRead = 120;

        #endregion

        #region Construct Methods

        public WaveDataModbusReader(OnlineDevice device, WaveDataModbusTransferInfo info)
        {
            SupportPackageWaveService = BusinessInstanceCreator.Instance<ISupportPackageWave>();

            // The direct cast throws InvalidCastException if the device's register service is not
            // a ModbusService.
            ModbusService = (ModbusService)device.Device.DevCommService.RegCommService;
            ExpressionCalculator = new ExpressionCalculator(device);
            _regParser = new ModbusRegParser(device.ModelInfo.SupportPackageId);
            _notifier = new EventNotifier(this);
            _transferInfo = info;
        }

        #endregion

        #region Public Methods

        public void ObtainWaveInfo(IList<WaveFile> waveFiles, CancellationToken token)
        {
            // The slots act as a ring: record number n sits in slot (n-1)%count. Example: with
            // count=8 and total=10, lastGroupBeginIndex is 1, so slot 0 holds record 9 and slot 1
            // holds record 10. Slot 2 gives offGroupNum 8-(2-1)=7 and holds record 3; slot 7 holds
            // record 8.
            int count = waveFiles.Count;

            //读取录波总数
            ModbusService.ReadRegisters(_transferInfo.TotalCount);
            int total = _regParser.ParseModbusRegister<int>(_transferInfo.TotalCount);

            int lastGroupBeginIndex = total - 1;
            if (total > count)
            {
                lastGroupBeginIndex = (total - 1)%count;
            }

            for (int i = 0; i < waveFiles.Count; i++)
            {
                token.ThrowIfCancellationRequested();
                // When total is not above count, only slots 0..total-1 have been written. Example:
                // total=3 marks slots 3 and up invalid, and their computed Index (such as -4) is
                // never used.
                waveFiles[i].IsValid = total > count || !(i > lastGroupBeginIndex);
                int offGroupNum = i <= lastGroupBeginIndex ? lastGroupBeginIndex - i : count - (i - lastGroupBeginIndex);
                waveFiles[i].Index = total - offGroupNum;
                if (waveFiles[i].IsValid)
                {
                    ReadWaveBasicInfo(waveFiles[i]);
                }
                else
                {
                    LoggingService.Debug("记录值是非法的，过滤！");
                }
            }
        }

        public virtual WaveFileData ReadWaveData(WaveFile waveFile, CancellationToken token)
        {
            //写入录波号
            WriteWaveId(waveFile);
            uint fileLength = ObtainFileLength();
            // 240 bytes is room for the largest chunk ReadFileBytesInBuffer can return, which is
            // 119 data registers, or 238 bytes.
            var buffer = new byte[MaxRegistersPerRead * 2];
            byte[] fileBytes;
            using (var fileStream = new MemoryStream())
            {
                uint offset = 0;
                while (offset < fileLength)
                {
                    token.ThrowIfCancellationRequested();
                    // Each pass writes the offset register before reading the buffer, so every
                    // chunk comes from the requested position.
                    SetFileOffsetInBuffer(offset);
                    uint readBytes = ReadFileBytesInBuffer(buffer, 0);
                    // Clamps the last chunk so bytes beyond fileLength are not written to the
                    // stream.
                    uint remaining = fileLength - offset;
                    if (readBytes > remaining)
                    {
                        readBytes = remaining;
                    }
                    fileStream.Write(buffer, 0, (int)readBytes);
                    offset += readBytes;
                    NotifyReadingProgressChanged(waveFile.FileName, fileLength, offset);
                }
                fileBytes = fileStream.ToArray();
            }
            WaveData waveData = BuildWaveData(waveFile, fileBytes, fileBytes.Length);
            return ParseWaveData(waveData);
        }

        #endregion

        #region Private Methods

        private static WaveDataModbusTransferInfo BuildWaveDataTransferInfo(OnlineDevice device)
        {
            DeviceModelInfo modelInfo = device.ModelInfo;
            string address = device.Uri.ToString();
            // Takes the URI text from "FaultRecord" to its end as the record view ID, for example
            // ".../FaultRecord2" gives "FaultRecord2". A URI without that word uses "FaultRecord".
            string recordViewID = address.Contains("FaultRecord") ? device.Uri.ToString().Substring(address.IndexOf("FaultRecord", StringComparison.Ordinal)) : "FaultRecord";

            //通过获取VIEW中对应录波的子VIEW ID来获得TAG
            var service = BusinessInstanceCreator.Instance<ISupportPackageWave>();
            WaveDataModbusTransferInfo transferInfo = service.QueryWaveFileModbusInfo(modelInfo.SupportPackageId, recordViewID);
            transferInfo.DeviceModel = modelInfo;
            transferInfo.RecordType = recordViewID;
            return transferInfo;
        }

        protected virtual void ReadWaveBasicInfo(WaveFile waveFile)
        {
            //写入录波号
            WriteWaveId(waveFile);
            uint fileLength = ObtainFileLength();
            //读取录波基本信息
            var fileBytes = new byte[Math.Min(fileLength, (uint)(MaxRegistersPerRead * 2))];
            SetFileOffsetInBuffer(0);
            int validLen = (int)ReadFileBytesInBuffer(fileBytes, 0);
            WaveData waveData = BuildWaveData(waveFile, fileBytes, validLen);
            SupportPackageWaveService.ParseWaveBasicInfo(_transferInfo.DeviceModel.SupportPackageId, _transferInfo.RecordType, waveData, waveFile);
        }

        protected virtual void WriteWaveId(WaveFile waveFile)
        {
            WriteFileName(waveFile.FileName);
        }

        private void WriteFileName(string fileName)
        {
            //ancii码
            byte[] anciiCode = new byte[_transferInfo.FileName.Data.Count * 2];
            System.Text.Encoding.ASCII.GetBytes(fileName, 0, fileName.Length, anciiCode, 0);
            _transferInfo.FileName.StoreBytes(anciiCode, false);
            ModbusService.WriteRegisters(_transferInfo.FileName);
        }

        private uint ObtainFileLength()
        {
            ModbusService.ReadRegisters(_transferInfo.FileLength);
            return _regParser.ParseModbusRegister<uint>(_transferInfo.FileLength);
        }

        private void SetFileOffsetInBuffer(uint offset)
        {
            _transferInfo.ReadingOffset.StoreRegData(offset);
            ModbusService.WriteRegisters(_transferInfo.ReadingOffset);
        }

        /// <summary>
        /// The read starts at the valid-count register and covers the buffer registers behind it in
        /// one request, capped at 120 registers. The first returned word is the valid byte count.
        /// That count is capped at two bytes per remaining word, then at the room left in fileBytes
        /// after offset. Example: 120 words allow at most 238 bytes. A reply with no words returns
        /// 0.
        /// </summary>
        private uint ReadFileBytesInBuffer(byte[] fileBytes, uint offset)
        {
            //数据有效字节数+数据项数=需要读取的寄存器数量
            int length = _transferInfo.ValidBytesCountInBuffer.Data.Count + _transferInfo.Buffer.Data.Count;
            //最大可读取寄存器数量约为120
            if (length > MaxRegistersPerRead)
            {
                length = MaxRegistersPerRead;
            }
            ushort[] datas = ModbusService.ReadRegisters(_transferInfo.ValidBytesCountInBuffer.RegType, _transferInfo.ValidBytesCountInBuffer.StartAddress, (ushort)length);
            if (datas.Length > 0)
            {
                uint valid = datas[0];
                //最大可能的字节数=数据项数*2
                uint max = (uint)((datas.Length - 1)*2);
                if (valid > max)
                {
                    valid = max;
                }
                uint space = offset < (uint)fileBytes.Length ? (uint)fileBytes.Length - offset : 0;
                if (valid > space)
                {
                    valid = space;
                }
                StoreWordsToByteArray(datas, 1, fileBytes, offset, valid);
                return valid;
            }
            return 0;
        }

        /// <summary>
        /// Unpacks registers with the high byte first: word 0x4142 gives 0x41 then 0x42. An odd
        /// count takes only the high byte of the last word.
        /// </summary>
        protected void StoreWordsToByteArray(ushort[] words, uint wordOffset, byte[] bytes, uint byteOffset, uint count)
        {
            for (int i = 0; i < count; i++)
            {
                //按照ASCII码规则：寄存器高8位是第一个码，寄存器低8位是第二个码
                if (i%2 == 0)
                {
                    bytes[byteOffset + i] = (byte)(words[wordOffset + i/2]/256);
                }
                else
                {
                    bytes[byteOffset + i] = (byte)(words[wordOffset + i/2]%256);
                }
            }
        }

        protected int ObtainDurationBeforeFailure(WaveFile waveFile)
        {
            return ExpressionCalculator.Calculate<int>(waveFile.DurationBeforeFailureExp, true);
        }

        private double ObtainFrequency(WaveFile waveFile)
        {
            return ExpressionCalculator.Calculate<double>(waveFile.FrequencyExp, true);
        }

        private int ObtainInterval(WaveFile waveFile)
        {
            return ExpressionCalculator.Calculate<int>(waveFile.IntervalExp, true);
        }

        /// <summary>
        /// Evaluates the duration, frequency and interval expressions against the device each time
        /// it is called. It is called once per header read and once per full file.
        /// </summary>
        protected virtual WaveData BuildWaveData(WaveFile waveFile, byte[] fileBytes, int validLen)
        {
            int msBeforeFailure = ObtainDurationBeforeFailure(waveFile);
            double frequency = ObtainFrequency(waveFile);
            int interval = ObtainInterval(waveFile);
            return new WaveData
            {
                Name = waveFile.FileName,
                DeviceModel = _transferInfo.DeviceModel.Model,
                MillisecondsBeforeFailure = msBeforeFailure,
                Frequency = frequency,
                Interval = interval,
                IntervalUnit = waveFile.IntervalUnit,
                Data = fileBytes,
                DataValidLength = validLen,
                SampleValueType = waveFile.SampleValueType
            };
        }

        protected virtual WaveFileData ParseWaveData(WaveData waveData)
        {
            return SupportPackageWaveService.ParseWaveData(_transferInfo.DeviceModel.SupportPackageId, _transferInfo.RecordType, waveData);
        }

        /// <summary>
        /// Integer percentage: 240 of 500 bytes gives 48. ReadWaveData calls it only while offset
        /// is below fileLength, so fileLength is never zero here.
        /// </summary>
        protected void NotifyReadingProgressChanged(string fileName, uint fileLength, uint readBytesCount)
        {
            NotifyProgressChanged(_notifier, (int)(readBytesCount * 100 / fileLength), fileName);
        }

        #endregion
    }
}
