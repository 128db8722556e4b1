/*
 * Holds the header fields of a COMTRADE configuration file: device identification, channel counts
 * with per-channel analog and digital descriptions, line frequency, sampling settings, start and
 * trigger times, data file format and time factor. It is a plain container with no logic of its
 * own. One constructor fills in defaults, and the other takes every value at once.
 */
using System.Collections.Generic;

namespace GARDERA.DRALAVIA.Toolkits.Src.Entity
{
    /// <summary>
    /// comtrade配置文件
    /// </summary>
    public class CfgFileInfo
    {
        /// <summary>
        /// 设备名称
        /// </summary>
        public string DevName { get; set; }
        /// <summary>
        /// 设备特征
        /// </summary>
        public string DevTrait { get; set; }
        /// <summary>
        /// comtrade格式版本
        /// </summary>
        public string ComtradeVerYear { get; set; }
        /// <summary>
        /// 通道总数目
        /// </summary>
        public int TotalChanNum { get; set; }
        /// <summary>
        /// 模拟通道数目
        /// </summary>
        public int AChanNum { get; set; }
        /// <summary>
        /// 开关量通道数目
        /// </summary>
        public int DChanNum { get; set; }
        /// <summary>
        /// 模拟通道信息
        /// </summary>
        public List<AnalogChan> LstAChanInfo { get; set; }
        /// <summary>
        /// 开关通道信息
        /// </summary>
        public List<DigitalChan> LstDChanInfo { get; set; }
        /// <summary>
        /// 线路频率
        /// </summary>
        public double RatedFreq { get; set; }
        /// <summary>
        /// 采样率
        /// </summary>
        public int SamRate { get; set; }
        /// <summary>
        /// 每个采样率下的采样点数
        /// </summary>
        public List<int[]> LstSamPerRate { get; set; }
        /// <summary>
        /// 录波数据起始时间
        /// </summary>
        public string StartTime { get; set; }
        /// <summary>
        /// 触发时间
        /// </summary>
        public string TriggerTime { get; set; }
        /// <summary>
        /// 数据文件格式
        /// </summary>
        public string DatFileFormat { get; set; }
        /// <summary>
        /// 时标系数
        /// </summary>
        public double TimeFactor { get; set; }

        /// <summary>
        /// Gives a usable empty object with version year "2007", data format "BINARY" and three
        /// empty lists, so callers can add channels and sample-rate rows without null checks. Names
        /// and times stay null, and counts, frequency, rate and factor stay 0.
        /// </summary>
        public CfgFileInfo()
        {
            ComtradeVerYear = "2007";     //目前版本默认为2007
            LstAChanInfo = new List<AnalogChan>();
            LstDChanInfo = new List<DigitalChan>();
            LstSamPerRate = new List<int[]>();
            DatFileFormat = "BINARY";
        }

        /// <summary>
        /// Stores each argument as given, lists included by reference, so later changes to the
        /// caller's lists show up here. The counts are not derived from the lists or from each
        /// other: passing 3 analog and 2 digital channels with _totalNum 4 keeps 4. The version and
        /// format defaults apply only when those arguments are omitted.
        /// </summary>
        public CfgFileInfo(string _devName, string _trait, int _totalNum, int _achanNum, int _dchanNum, List<AnalogChan> _lstAchan, List<DigitalChan> _lstDChan,
            double _freq, int _samRate, List<int[]> _lstSamPerRate, string _startTime, string _triggerTime, double _timeFactor, string _verYear = "2007", string _datFormat = "BINARY")
        {
            DevName = _devName;
            DevTrait = _trait;
            ComtradeVerYear = _verYear;
            TotalChanNum = _totalNum;
            AChanNum = _achanNum;
            DChanNum = _dchanNum;
            LstAChanInfo = _lstAchan;
            LstDChanInfo = _lstDChan;
            RatedFreq = _freq;
            SamRate = _samRate;
            LstSamPerRate = _lstSamPerRate;
            StartTime = _startTime;
            TriggerTime = _triggerTime;
            DatFileFormat = _datFormat;
            TimeFactor = _timeFactor;
        }
    }
}
