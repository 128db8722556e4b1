/*
 * Fetches wave-record files from a device over Modbus. It writes a file name into registers, reads
 * the file's size, then reads the contents in frames that each carry a 6-byte header.
 * ObtainWaveInfo works out which file numbers the device holds from its total pointer. For each
 * one it downloads the cfg file, parses the trigger time and caches the bytes by index.
 * ExportWaveToFile reuses that cached cfg, downloads the matching dat file and writes both to
 * disk, so ObtainWaveInfo must run first. Progress of dat downloads goes out through the
 * ProgressNotifier base.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.WaveRecord.Properties;
using ModbusTransType = GARDERA.DRALAVIA.EasyConfig.DataFormat;

namespace GARDERA.DRALAVIA.WaveRecord
{
    /// <summary>
    /// 从文件中读取波形数据从MODBUS设备(PRS761U除外)
    /// </summary>
    public class StoredInFileWaveDataModbusReader : ProgressNotifier, IWaveFileReader
    {
        /// <summary>
        /// Register descriptions from the support package. The same register objects are re-filled
        /// and reused for every transfer.
        /// </summary>
        private readonly WaveFileModbusTransferInfo _transferInfo;
        /// <summary>
        /// Number of files the device keeps, taken from TotalCount; it bounds the window of file
        /// numbers read.
        /// </summary>
        private readonly int _maxFileCount;
        private readonly EventNotifier _notifier;
        /// <summary>
        /// Direct cast, so a device whose register service is not a ModbusService fails here with
        /// InvalidCastException.
        /// </summary>
        protected readonly ModbusService ModbusService;
        private readonly ModbusRegParser _regParser;

        /// <summary>
        /// Bytes requested per frame, including the 6-byte header that precedes the data.
        /// </summary>
        public ulong MaxFrameBytesNum { get; set;}
        private Dictionary<int, byte[]> _cfgFiles;//key－波形文件序号,value－波形cfg文件字节数组
        public StoredInFileWaveDataModbusReader(OnlineDevice device)
        {
            _transferInfo = BuildWaveDataTransferInfo(device);
            ModbusService = (ModbusService)device.Device.DevCommService.RegCommService;
            _regParser = new ModbusRegParser(device.ModelInfo.SupportPackageId);

            _maxFileCount = _transferInfo.TotalCount;
            _notifier = new EventNotifier(this);

            // 120 registers of 2 bytes each gives 240 bytes per frame, of which 234 are data.
            MaxFrameBytesNum = 120ul * 2;
        }
#region implement IWaveFileReader
        public void ObtainWaveInfo(IList<WaveFile> waveFiles, CancellationToken token)
        {
            // Recreated on each call, so cfg data from an earlier read is dropped.
            _cfgFiles = new Dictionary<int, byte[]>();

            ModbusService.ReadRegisters(_transferInfo.TotalPointer);
            // The pointer is the number of the newest file on the device.
            var curPointer=_regParser.ParseModbusRegister<int>(_transferInfo.TotalPointer);
            int startPos, endPos;
            // Example with _maxFileCount 10: a pointer of 4 gives files 1 to 4; a pointer of 25
            // gives start 16 and end 26, so files 16 to 25. A pointer of 0 yields no files.
            if (curPointer < _maxFileCount)
            {
                startPos = 1;
                endPos = curPointer+1;
            }
            else
            {
                startPos = curPointer-_maxFileCount+1;
                endPos = startPos+_maxFileCount;
            }
            // Display names run Wave1, Wave2 and so on by position in the window, not by device
            // file number.
            int num = 1;

            for (int i = startPos; i < endPos; i++)
            {
                token.ThrowIfCancellationRequested();
                //获取波形cfg文件
                var cfgBytes = ObtainWaveFilesFromDevice(i, "cfg", "", token);
                //解析波形cfg文件获取波形文件信息
                var info = new WaveFile
                {
                    IsValid =true,
                    TriggerTime = ObtainTimeFromCfg(cfgBytes),
                    Remark = Resources.InvalidData,
                    FileName = $"Wave{num++}",
                    Index = i
                };
                waveFiles.Add(info);

                // Keeps the cfg bytes so ExportWaveToFile does not have to download them again.
                _cfgFiles.Add(i, cfgBytes);
            }
        }

        public void ExportWaveToFile(WaveFile waveFile, string exportPath, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();

            // Throws KeyNotFoundException for an index that the last ObtainWaveInfo did not read.
            var cfgBytes = _cfgFiles[waveFile.Index];
            // Passing the file name turns on progress reporting for this download; cfg downloads
            // pass "" and report none.
            var datBytes = ObtainWaveFilesFromDevice(waveFile.Index, "dat", waveFile.FileName, token);

            //组合cfg和dat文件数据
            var cfgFileName =$"{waveFile.FileName}.cfg";
            var datFileName = $"{waveFile.FileName}.dat";

            var fileDict = new Dictionary<string, byte[]>{{cfgFileName, cfgBytes}, {datFileName, datBytes}};
            foreach (var kv in fileDict)
            {
                var err = "";
                // The cfg file is written before the dat file. Each write replaces any existing
                // file. A failure throws, and the service catches it and reports it for this file.
                if (!WriteFile(kv.Value, Path.Combine(exportPath, kv.Key), out err))
                {
                    throw new Exception(String.Format(Resources.Export_Error, cfgFileName, err));
                }
            }
        }
#endregion

        #region НСҪ
        /// <summary>
        /// 获取录波信息代表寄存器的集合
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        private static WaveFileModbusTransferInfo BuildWaveDataTransferInfo(OnlineDevice device)
        {
            var modelInfo = device.ModelInfo;
            string devUri = device.Uri.ToString();
            // If the URI contains "FaultRecord", everything from there to the end is used, e.g.
            // ".../FaultRecord2" gives "FaultRecord2". Otherwise the plain name is used.
            var faultRecordName = devUri.Contains("FaultRecord")
                ? device.Uri.ToString().Substring(devUri.IndexOf("FaultRecord", StringComparison.Ordinal))
                : "FaultRecord";

            ISupportPackageWave supportPackageWave = BusinessInstanceCreator.Instance<ISupportPackageWave>();
            var info = supportPackageWave.QueryWaveStoredFileModbusInfo(modelInfo.SupportPackageId, faultRecordName);
            info.DeviceModel = modelInfo;
            return info;
        }

        /// <summary>
        /// 从波形cfg文件获取触发时间
        /// </summary>
        /// <param name="cfgBytes"></param>
        private DateTime ObtainTimeFromCfg(byte[] cfgBytes)
        {
            // Decoded with the system default encoding and split on '\n'. The element five from
            // the end is taken, and its last character, the '\r' of a CRLF line, is removed.
            string str = Encoding.Default.GetString(cfgBytes);
            List<string> strList = new List<string>(str.Split('\n'));
            string strDateTime = strList[strList.Count-1-4];
            strDateTime = strDateTime.Substring(0, strDateTime.Length - 1);
            // Expects day/month/year, a comma, then the time with six fractional digits. A
            // FormatException results otherwise, and an ArgumentOutOfRangeException if the text
            // has fewer than five pieces.
            var timeStamp = DateTime.ParseExact(strDateTime, "dd/MM/yyyy,HH:mm:ss.ffffff", CultureInfo.InvariantCulture);
            return timeStamp;
        }

        /// <summary>
        /// 写文件
        /// </summary>
        /// <param name="bytes">数据数组</param>
        /// <param name="path">文件的路径和名称</param>
        private bool WriteFile(byte[] bytes, string path, out string errMsg)
        {
            try
            {
                errMsg = "";
                // FileMode.Create truncates an existing file. Errors are handed back through
                // errMsg instead of being thrown.
                FileStream fs = new FileStream(path, FileMode.Create);
                fs.Seek(0, SeekOrigin.Begin);
                fs.Write(bytes, 0, bytes.Length);
                fs.Close();
                return true;
            }
            catch (Exception e)
            {
                errMsg = e.Message;
                return false;
            }
        }

        /// <summary>
        /// 拼接波形数据
        /// </summary>
        /// <param name="datas"></param>
        private byte[] MapToBytes(List<byte[]> datas)
        {
            // Concatenates the frames in list order; for example, frames of 234, 234 and 100 bytes
            // give a 568-byte array.
            var lenlist = datas.Select(o => o.Count()).ToList();//获取每段字节数
            var length = lenlist.Sum();//获取字节数
            var data = new byte[length];//创建字节数
            var offset = 0;

            datas.ForEach(d =>
            {
                Array.Copy(d, 0, data, offset, d.Length);
                offset += d.Length;
            });
            return data;
        }

        /// <summary>
        /// 获取DAT波形数据
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private byte[] ObtainWaveFilesFromDevice(int index, string extName, string waveFileName, CancellationToken token)
        {
            var tmpStr = _transferInfo.FileNameRule;
            // The text before the first '$' is the prefix. The character two places after '$' is
            // the pad character, and the single digit five places after it is the width, so the
            // width is at most 9.
            var fileName = tmpStr.Substring(0, tmpStr.IndexOf("$", StringComparison.Ordinal));//文件名
            var str = tmpStr[tmpStr.IndexOf('$') + 2]; //$  R  4   后的字符
            var str2 = tmpStr[tmpStr.IndexOf('$') + 5].ToString();
            var str3 = Convert.ToInt32(str2);
            fileName += "{0}.{1}";
            // Example: prefix "REC", pad '0', width 4, index 7 and extension "cfg" give
            // "REC0007.cfg".
            var waveIndex = index.ToString().PadLeft(str3, str);//该索引用来拼接让文件名满足条件
            string name = string.Format(fileName, waveIndex, extName);
            var data = ObtainFilesFromDevice(name, waveFileName, token);
            return data;
        }

        /// <summary>
        /// 获取波形文件
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private byte[] ObtainFilesFromDevice(string fileName,string waveFileName, CancellationToken token)
        {
            //得到月录波文件
            var name = _transferInfo.FileName;
            // The name goes out as ASCII and is written before the size and frame reads, which
            // follow on from it.
            name.StoreString(fileName, Encoding.ASCII);
            ModbusService.WriteRegisters(name);//写录波文件路径并解析
            #region 获取录波文件大小
            var size = _transferInfo.FileSize;
            // The size is read as an unsigned little-endian 32-bit value.
            size.Format = (DataFormat)ModbusTransType.UInt32Le;
            ModbusService.ReadRegisters(size);//读文件大小并解析获取
            #endregion
            var wavefilesize = _regParser.ParseModbusRegister<ulong>(size);

            // pos holds the bytes still to read; a file size of 0 skips the loop and returns an
            // empty array.
            ulong pos = wavefilesize;

            var datas = new List<byte[]>();

            while (pos > 0)
            {
                token.ThrowIfCancellationRequested();
                var maxFrameBytesNum = MaxFrameBytesNum;
                // For a short remainder, the request is the remainder plus the 6-byte header. For
                // example, pos 100 gives 106 bytes, or 53 registers.
                if (pos < maxFrameBytesNum)
                {
                    maxFrameBytesNum = pos + 6;
                }
                // Register count is half the byte count because each Modbus register is 2 bytes;
                // an odd byte count is rounded up, so the last byte of an odd-length file is read
                // too (the spare byte of its register lies past the valid count).
                maxFrameBytesNum += maxFrameBytesNum % 2;
                int num = (int)maxFrameBytesNum / 2;
                var bytes = new ModbusReg(_transferInfo.ReadingOffset.StartAddress, num);
                ModbusService.ReadRegisters(bytes);

                var bytesArray = bytes.DataBytes;
                // Each frame starts with a 4-byte offset and a 2-byte valid count; the rest is
                // data.
                var offsetBytes = bytesArray.Take(4).ToArray();
                var readCountBytes = bytesArray.Skip(4).Take(2).ToArray();
                var dataBytes = bytesArray.Skip(6).ToArray();

                var offsetRegInfo = _transferInfo.ReadingOffset;
                offsetRegInfo.Format = (DataFormat)ModbusTransType.UInt32Le;
                offsetRegInfo.StoreBytes(offsetBytes, false);
                var offset = _regParser.ParseModbusRegister<uint>(offsetRegInfo);

                var readCountRegInfo = _transferInfo.Valid;
                readCountRegInfo.Format = (DataFormat)ModbusTransType.Int32Le;
                readCountRegInfo.StoreBytes(readCountBytes, false);//存值
                // The number of valid data bytes in this frame.
                var readCount = _regParser.ParseModbusRegister<uint>(readCountRegInfo);//有效数据个数
                //最后一行
                if (readCount < maxFrameBytesNum - 6)
                {
                    dataBytes = dataBytes.Take((int)readCount).ToArray();//数据字节数
                    datas.Add(dataBytes);//添加录波数据

                    pos = wavefilesize - offset - readCount;
                }
                else
                {
                    datas.Add(dataBytes);//添加录波数据
                    pos = wavefilesize - offset;

                    // Progress is raised only for named downloads and only on full frames, so a
                    // trailing short frame raises no progress event.
                    if (string.IsNullOrEmpty(waveFileName))
                        continue;
                    NotifyReadingProgressChanged(waveFileName, (uint)wavefilesize, offset);
                }
            }

            var data = MapToBytes(datas);

            return data;
        }

        protected void NotifyReadingProgressChanged(String fileName, uint fileLength, uint readBytesCount)
        {
            // Integer percentage: 4680 bytes of a 9360-byte file gives 50. A zero-length file
            // never reaches this, because its read loop does not run.
            NotifyProgressChanged(_notifier,(int)(readBytesCount * 100 / fileLength), fileName);
        }
        #endregion
    }
}
