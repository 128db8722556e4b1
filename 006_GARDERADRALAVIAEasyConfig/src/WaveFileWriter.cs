/*
 * Writes a recorded wave to disk through an IComtradeService, first as a .cfg file and then as a
 * .dat file, reporting progress and honouring cancellation. GenerateWaveFile is the entry point:
 * it obtains the service and writes the configuration in one call. It then writes the sample
 * blocks one at a time, reporting progress after each block. A step that reports failure raises
 * WaveFileException. A closing call with an empty block and true as its flag is made even when
 * writing stops early.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using GARDERA.DRALAVIA.Toolkits.Interface;
using GARDERA.DRALAVIA.Toolkits.Src.Entity;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 录波文件书写器
    /// </summary>
    public class WaveFileWriter : ProgressNotifier
    {
        /// <summary>
        /// 事件通知处理器
        /// </summary>
        private readonly EventNotifier _notifier;

        /// <summary>
        /// 构造函数
        /// </summary>
        public  WaveFileWriter()
        {
            // The notifier is bound to this writer and is passed to every progress notification.
            _notifier = new EventNotifier(this);
        }

        /// <summary>
        /// 生成录波文件
        /// </summary>
        /// <param name="waveFileData">录波文件数据</param>
        /// <param name="path">保存路径</param>
        /// <param name="token">用来取消操作的令牌</param>
        public void GenerateWaveFile(WaveFileData waveFileData,string path,CancellationToken token)
        {
            IComtradeService comtradeService = BusinessInstanceCreator.Instance<IComtradeService>();
            // The cfg file is written first; if it fails, the exception prevents the dat file from
            // being started.
            GenerateWaveCfgFile(comtradeService,waveFileData, path);
            GenerateWaveDatFile(comtradeService,waveFileData, path,token);
        }

        /// <summary>
        /// 生成录波文件的配置文件
        /// </summary>
        /// <param name="comtradeService">录波所需要的操作接口</param>
        /// <param name="waveFileData">录波文件数据</param>
        /// <param name="path">保存路径</param>
        private void GenerateWaveCfgFile(IComtradeService comtradeService, WaveFileData waveFileData, string path)
        {
            // Files are named after the wave: WaveName rec1 in folder path gives rec1.cfg there,
            // and the data file is rec1.dat.
            var cfgPath = Path.Combine(path, waveFileData.WaveName + ".cfg");
            bool result = comtradeService.MakeComtradeCfgFile(cfgPath, waveFileData.CfgFile);
            if (!result)
                throw new WaveFileException("Fail to generate cfg file.");
        }

        /// <summary>
        /// 生成录波文件的数据文件
        /// </summary>
        /// <param name="comtradeService">录波所需要的操作接口</param>
        /// <param name="waveFileData">录波文件数据</param>
        /// <param name="path">保存路径</param>
        /// <param name="token">用来取消操作的令牌</param>
        private void GenerateWaveDatFile(IComtradeService comtradeService, WaveFileData waveFileData, string path,CancellationToken token)
        {
            var datPath = Path.Combine(path, waveFileData.WaveName + ".dat");
            try
            {
                if (!comtradeService.InitComtradeDataFile(datPath, waveFileData.DataFormat))
                    throw new WaveFileException("Initialize dat file failed.");
                // The total sample count is summed up front, so progress after each block can be
                // given as a share of it.
                var totalCount = SumWaveFileSampleData(waveFileData);
                var writteCount = 0; 
                for (var i = 0; i < waveFileData.SampleData.Count; i++)
                {
                    // Cancellation is checked before each block, so a cancel takes effect after
                    // the current block and raises OperationCanceledException.
                    token.ThrowIfCancellationRequested();
                    if (!comtradeService.WriteComtradeDatFile(new DatFileInfo(waveFileData.DataFormat, waveFileData.SampleData[i]), false))
                        throw new WaveFileException("Fail to generate dat file.");
                    // Progress counts samples, not blocks: blocks of 100, 200 and 300 report 16,
                    // 50 and 100 percent.
                    writteCount += waveFileData.SampleData[i].Count;
                    NotifyWritingProgressChanged(waveFileData.WaveName, totalCount, writteCount);
                }
            }
            finally
            {
                // This closing call with an empty block and true runs on success, failure or
                // cancellation, and its own result is not checked.
                comtradeService.WriteComtradeDatFile(new DatFileInfo(waveFileData.DataFormat, new List<ISamData>()), true);
            }
            
        }

        /// <summary>
        /// 计算样式数据条数
        /// </summary>
        /// <param name="waveFileData">录波文件</param>
        /// <returns>返回样式数据总和</returns>
        private int SumWaveFileSampleData(WaveFileData waveFileData)
        {
            int sum = 0;
            for (int i = 0; i < waveFileData.SampleData.Count; i++)
                sum += waveFileData.SampleData[i].Count;
            return sum;
        }

        /// <summary>
        /// 通知正在写录波文件的进度
        /// </summary>
        private void NotifyWritingProgressChanged(string waveName,int totalCount, int writtenCount)
        {
            // Integer arithmetic truncates the percentage; for example, 1 of 3 samples written
            // gives 33.
            NotifyProgressChanged(_notifier, writtenCount * 100 / totalCount, waveName);
        }
    }
}
