/*
 * Holds one waveform record: a name, the parsed cfg file contents, the dat file format and the dat
 * sample data, stored as a list of lists of ISamData.
 */
using GARDERA.DRALAVIA.Toolkits.Src.Entity;
using System.Collections.Generic;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public class WaveFileData
    {
        public string WaveName { get; set; }
        /// <summary>
        /// cfg文件内容
        /// </summary>
        public CfgFileInfo CfgFile { get; set; }
        /// <summary>
        /// dat文件格式
        /// </summary>
        public DatFormat DataFormat { get; set; }
        /// <summary>
        /// dat文件采样数据
        /// </summary>
        public List<List<ISamData>> SampleData { get; set; }
    }
}
