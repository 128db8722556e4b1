/*
 * Wraps the device's wave-record reader and a wave-file writer, reads the wave file list on demand
 * and exports chosen files to a folder. The constructor picks the reader by the device's protocol
 * and forwards reader and writer progress to the base class handlers, then loads the file list
 * with InitWaveFiles. Both public operations run their work through one TaskExecutor, which
 * returns an ICancel and raises the given completion event when the work ends. Export handles each
 * file in turn as read and then write, sharing one cancellation token.
 */
using System;
using System.Threading;
using System.ComponentModel;

using GARDERA.DRALAVIA.EasyConfig;

namespace GARDERA.DRALAVIA.WaveRecord
{
    /// <summary>
    /// WaveFileService类
    /// </summary>
    public class WaveFileService : WaveFileServiceBase
    {
        /// <summary>
        /// IWaveDataReader类
        /// </summary>
        private readonly IWaveDataReader _waveDataReader;

        /// <summary>
        /// WaveFileWriter类
        /// </summary>
        private readonly WaveFileWriter _waveFileWriter;

        /// <summary>
        /// TaskExecutor类
        /// </summary>
        private readonly TaskExecutor _taskExecutor;

        /// <summary>
        /// 录波文件更新事件
        /// </summary>
        public override event EventHandler<AsyncCompletedEventArgs> WaveFilesUpdated;

        /// <summary>
        /// 导出录波文件完成事件
        /// </summary>
        public override event EventHandler<AsyncCompletedEventArgs> ExportCompleted;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="device">在线设备</param>
        public WaveFileService(OnlineDevice device)
            : base(device)
        {
            // The protocol is compared case-insensitively, so "Modbus" and "MODBUS" both match.
            if (device.ModelInfo.Protocol.ToLowerInvariant() == "modbus")
            {
                _waveDataReader = WaveDataModbusReader.BuildWaveDataReader(device);
                _waveDataReader.ProgressChanged += OnReadingProgressChanged;
            }
            else
            {
                // Every other protocol fails here, so the constructor never returns a service
                // without a reader.
                throw new NotSupportedException();
            }

            // Progress from the writer is forwarded through its own handler, separate from reading
            // progress, so listeners can tell the two stages apart.
            _waveFileWriter = new WaveFileWriter();
            _waveFileWriter.ProgressChanged += OnWritingProgressChanged;
            _taskExecutor = new TaskExecutor(this);
            // The file list is loaded last, after the reader, writer and executor exist; the
            // reader later fills this same WaveFiles collection in BeginObtainWaveInfo.
            InitWaveFiles(device);
        }

        /// <summary>
        /// 开始获取录波信息
        /// </summary>
        /// <returns>取消对象</returns>
        public override ICancel BeginObtainWaveInfo()
        {
            // The reader updates the shared WaveFiles in place, and WaveFilesUpdated is raised
            // when the work ends; it is not raised per file.
            return _taskExecutor.BeginExecute(cancellation => _waveDataReader.ObtainWaveInfo(WaveFiles, cancellation.Token), WaveFilesUpdated);
        }

        /// <summary>
        /// 开始导出录波文件
        /// </summary>
        /// <param name="indices">录波文件序号</param>
        /// <param name="exportPath">导出路径</param>
        /// <returns>取消对象</returns>
        public override ICancel BeginExportWaveFiles(System.Collections.Generic.IList<int> indices, string exportPath)
        {
            return _taskExecutor.BeginExecute(cancellation =>
                {
                    // The indices are zero-based positions in WaveFiles; the view model converts
                    // its 1-based row numbers before calling.
                    foreach (var index in indices)
                    {
                        try
                        {
                            ExportWaveToFile(WaveFiles[index], exportPath, cancellation.Token);
                        }
                        catch (OperationCanceledException)
                        {
                            // Cancellation is rethrown so that it stops the whole loop and ends
                            // the task as cancelled, rather than being reported as a per-file
                            // error.
                            throw;
                        }
                        catch (Exception e)
                        {
                            // Any other failure is reported for that file only, with progress -1,
                            // which the view model's progress handler shows as an error text; the
                            // loop then goes on to the next index.
                            NotifyProgressChanged(WaveFiles[index].FileName, e.Message, -1);
                        }
                        // Waits 200 ms after every file, failed or not, so an export of five files
                        // takes at least one second longer.
                        Thread.Sleep(200);
                    }
                }, ExportCompleted);
        }

        /// <summary>
        /// 录波文件写入方法
        /// </summary>
        /// <param name="waveFile">录波文件</param>
        /// <param name="exportPath">导出路径</param>
        /// <param name="token">取消令牌</param>
        private void ExportWaveToFile(WaveFile waveFile, string exportPath, CancellationToken token)
        {
            // Checked before reading so that a cancel made during the previous file's pause stops
            // the export before any new device read starts.
            token.ThrowIfCancellationRequested();
            var waveFileData = _waveDataReader.ReadWaveData(waveFile, token);
            _waveFileWriter.GenerateWaveFile(waveFileData, exportPath, token);
        }

        /// <summary>
        /// 初始化录波文件信息
        /// </summary>
        /// <param name="device">在线设备</param>
        protected void InitWaveFiles(OnlineDevice device)
        {
            var uri = device.Uri.ToString();
            // The record type is the URI's tail from the first "FaultRecord" onward, or plain
            // "FaultRecord" when the URI lacks it; for a URI ending in "/FaultRecord2" it gives
            // "FaultRecord2".
            var recordType = uri.Contains("FaultRecord") ? device.Uri.ToString().Substring(uri.IndexOf("FaultRecord", System.StringComparison.Ordinal)) : "FaultRecord";
            var modelInfo = device.ModelInfo;
            var supportPackage = BusinessInstanceCreator.Instance<ISupportPackageWave>();
            // The wave file list comes from the model's support package, not from the device, so
            // it is available before any read.
            WaveFiles = supportPackage.QueryWaveFileInfo(modelInfo.SupportPackageId, recordType);
        }
    }
}
