/*
 * Plain data holders for a waveform: WaveData carries the raw bytes with their valid length,
 * timing and device fields, and a list of SampleInfo entries, each pairing a sampling frequency
 * with a segment end.
 */
using System.Collections.Generic;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public class SampleInfo
    {
        public int Frequency { get; set; }
        public int SegmentEnd { get; set; }
    }

    public class WaveData
    {
        public string Name { get; set; }
        public string DeviceModel { get; set; }
        public int MillisecondsBeforeFailure { get; set; }
        public double Frequency { get; set; }
        public int Interval { get; set; }
        public string IntervalUnit { get; set; }
        public byte[] Data { get; set; }
        public int DataValidLength { get; set; }
        public List<SampleInfo> SampleInfos { get; set; }
        public string SampleValueType { get; set; }
        /// <summary>
        /// The constructor starts with an empty SampleInfos list, so callers can add entries
        /// without a null check, and sets SampleValueType to "S".
        /// </summary>
        public WaveData()
        {
            this.SampleInfos = new List<SampleInfo>();
            //默认为有符号数
            this.SampleValueType = "S";
        }
    }
}
