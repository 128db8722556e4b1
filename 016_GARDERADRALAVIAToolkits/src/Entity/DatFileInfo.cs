/*
 * Pairs a data-file format with its list of samples. The parameterless constructor picks
 * DatFormat.kBinary and an empty list, and the other stores both arguments as given.
 */
using System.Collections.Generic;

namespace GARDERA.DRALAVIA.Toolkits.Src.Entity
{
    /// <summary>
    /// dat数据文件
    /// </summary>
    public class DatFileInfo
    {
        /// <summary>
        /// 数据格式
        /// </summary>
        public DatFormat Format { get; set; }
        /// <summary>
        /// 数据
        /// </summary>
        public List<ISamData> LstSamData { get; set; }

        public DatFileInfo()
        {
            Format = DatFormat.kBinary;
            LstSamData = new List<ISamData>();
        }

        public DatFileInfo(DatFormat _format, List<ISamData> _lstSamData)
        {
            Format = _format;
            LstSamData = _lstSamData;
        }
    }
}
