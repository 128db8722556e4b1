/*
 * Runs wave-record reads and exports for one device through a TaskExecutor, passing the matching
 * completion event with each job. The constructor wires the reader's progress into the base
 * class's ExportingProgressChanged event. BeginObtainWaveInfo has the reader append entries to the
 * shared WaveFiles list. BeginExportWaveFiles then indexes that same list, so info has to be
 * obtained before exporting.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using GARDERA.DRALAVIA.EasyConfig;

namespace GARDERA.DRALAVIA.WaveRecord
{
    public class StoredFileWaveSerivce : WaveFileServiceBase
    {
        private readonly IWaveFileReader _waveFileReader;
        private readonly TaskExecutor _taskExecutor;

        public override event EventHandler<AsyncCompletedEventArgs> WaveFilesUpdated;
        public override event EventHandler<AsyncCompletedEventArgs> ExportCompleted;

        public StoredFileWaveSerivce(OnlineDevice device) : base(device)
        {
            _waveFileReader = new StoredInFileWaveDataModbusReader(device);
            _waveFileReader.ProgressChanged += OnReadingProgressChanged;

            _taskExecutor = new TaskExecutor(this);

            WaveFiles = new List<WaveFile>();
        }

        public override ICancel BeginObtainWaveInfo()
        {
            return _taskExecutor.BeginExecute(cancellation => 
                _waveFileReader.ObtainWaveInfo(WaveFiles, cancellation.Token), WaveFilesUpdated);
        }

        public override ICancel BeginExportWaveFiles(IList<int> indices, string exportPath) 
        {
            return _taskExecutor.BeginExecute(cancellation =>
            {
                foreach (var i in indices)
                {
                    try
                    {
                        // If one file fails, its error message is reported as progress -1 and the
                        // loop moves on to the next index. Cancellation is rethrown instead, which
                        // ends the whole export.
                        _waveFileReader.ExportWaveToFile(WaveFiles[i], exportPath, cancellation.Token);
                    }
                    catch (OperationCanceledException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        NotifyProgressChanged(WaveFiles[i].FileName, ex.Message, -1);
                    }
                    // Waits 200 ms after each file, whether its export succeeded or failed.
                    Thread.Sleep(200);
                }
            }, ExportCompleted);
        }
    }
}
