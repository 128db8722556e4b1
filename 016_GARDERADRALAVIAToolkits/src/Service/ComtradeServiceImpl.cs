/*
 * Writes COMTRADE-style recording files: a cfg text file in one call, and a dat file either in one
 * call or in chunks across calls. For the chunked path, InitComtradeDataFile opens the file and
 * creates a binary or text writer held in fields. Each WriteComtradeDatFile appends samples
 * through the writer matching the chunk's format, and a call with isEnd set closes that writer.
 * The cfg writer and the one-shot dat writer open their own streams and share only the
 * record-formatting helpers with the chunked path. Failures opening the data file or writing the
 * cfg file are traced and returned as false.
 */
using GARDERA.DRALAVIA.Toolkits.Interface;
using GARDERA.DRALAVIA.Toolkits.Src.Entity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace GARDERA.DRALAVIA.Toolkits.Src.Service
{
    public class ComtradeServiceImpl : IComtradeService
    {
        /// <summary>
        /// Data file stream opened by InitComtradeDataFile; the writer created over it owns it and
        /// closes it.
        /// </summary>
        private FileStream datafs_;
        /// <summary>
        /// Only the writer matching the format given to InitComtradeDataFile is created; the other
        /// stays null, so a chunk of the other format is refused.
        /// </summary>
        private BinaryWriter binarySw_;
        private StreamWriter asciiSw_;
        /// <summary>
        /// 生成录波文件cfg文件
        /// </summary>
        /// <param name="cfgPath">文件存储路径</param>
        public bool MakeComtradeCfgFile(string cfgPath, CfgFileInfo cfgInfo)
        {
            return MakeCfgFile(cfgPath, cfgInfo);
        }

        public bool InitComtradeDataFile(string datPath, DatFormat format)
        {
            try
            {
                // FileMode.Create truncates an existing file; FileShare.Read lets other processes
                // read it while chunks are still being appended.
                datafs_ = new FileStream(datPath, FileMode.Create, FileAccess.Write, FileShare.Read);

                if (format == DatFormat.kAscii)
                {
                    asciiSw_ = new StreamWriter(datafs_, Encoding.Default);
                }
                else if (format == DatFormat.kBinary)
                {
                    binarySw_ = new BinaryWriter(datafs_, Encoding.Default);
                }

                return true;
            }
            catch (System.Exception ex)
            {
                // Failures such as a bad path or a locked file are traced and then reported as
                // false below.
                System.Diagnostics.Trace.Write(ex.Message);
            }

            return false;
        }

        /// <summary>
        /// 生成录波文件dat文件
        /// </summary>
        public bool WriteComtradeDatFile(DatFileInfo datInfo, bool isEnd)
        {
            // Requires a prior successful InitComtradeDataFile; without it nothing is written and
            // false is returned.
            if (datafs_ != null)
            {
                // The format is taken from each chunk, not from Init, so every chunk must match
                // the opening format; e.g. Init with kAscii then a kBinary chunk finds binarySw_
                // null, breaks out and returns false.
                switch (datInfo.Format)
                {
                    case DatFormat.kBinary:
                        if (binarySw_ != null)
                        {
                            MakeBinaryDatFile(binarySw_, datInfo);
                            // isEnd marks the last chunk: closing the writer flushes it and closes
                            // datafs_ underneath, and the nulled field makes later writes return
                            // false until Init is called again.
                            if (isEnd)
                            {
                                binarySw_.Close();
                                binarySw_.Dispose();
                                binarySw_ = null;
                            }

                            return true;
                        }
                        break;
                    case DatFormat.kAscii:
                        if (asciiSw_ != null)
                        {
                            MakeAsciiDatFile(asciiSw_, datInfo);
                            if (isEnd)
                            {
                                asciiSw_.Close();
                                asciiSw_.Dispose();
                                asciiSw_ = null;
                            }
                            return true;
                        }
                        break;
                    default:
                        break;
                }
            }

            return false;
        }

        #region 录波文件生成

        /// <summary>
        /// 生成录波文件cfg文件
        /// </summary>
        /// <param name="path">文件存储路径</param>
        private bool MakeCfgFile(string path, CfgFileInfo cfgInfo)
        {
            try
            {
                // The StreamWriter takes ownership of this stream, so leaving the using block
                // flushes and closes both.
                FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read);
                using (StreamWriter sw = new StreamWriter(fs, Encoding.Default))
                {
                    // Every line ends with a bare \n rather than the platform newline. First line:
                    // device name, device trait and standard year, comma-separated.
                    sw.Write(cfgInfo.DevName + "," + cfgInfo.DevTrait + "," + cfgInfo.ComtradeVerYear + "\n");
                    // Counts carry A and D suffixes: 4 total, 3 analog and 1 digital give
                    // "4,3A,1D". They come from the count fields, not from the lengths of the
                    // channel lists written below.
                    sw.Write(cfgInfo.TotalChanNum.ToString() + "," + cfgInfo.AChanNum.ToString() + "A," + cfgInfo.DChanNum.ToString() + "D\n");

                    //模拟量通道
                    if (cfgInfo.LstAChanInfo != null)
                    {
                        foreach (AnalogChan chan in cfgInfo.LstAChanInfo)
                        {
                            // One line per analog channel. Gain and offset get six decimals (0.001
                            // gives "0.001000"), skew none, and the ratios three decimals padded
                            // with "000", so 1.5 gives "1.500000".
                            sw.Write(chan.Order.ToString() + "," + chan.Name + "," + chan.PH + "," + chan.CCBM + "," +
                                     chan.Unit + "," + chan.Gain.ToString("f6") + "," + chan.Offset.ToString("f6") + "," +
                                     chan.Skew.ToString("f0") + "," + chan.Min.ToString() + "," + chan.Max.ToString() + "," +
                                     chan.PrimaryRatio.ToString("f3") + "000," + chan.SecondaryRatio.ToString("f3") + "000," +
                                     chan.ValueType + "\n");
                        }
                    }

                    //开关量通道
                    if (cfgInfo.LstDChanInfo != null)
                    {
                        foreach (DigitalChan chan in cfgInfo.LstDChanInfo)
                        {
                            // One line per digital channel ending with its state; a null list
                            // writes no lines.
                            sw.Write(chan.Order.ToString() + "," + chan.Name + "," + chan.PhaseTrait + "," + chan.CCBM + "," + chan.State.ToString() + "\n");
                        }
                    }

                    // Rated frequency with six decimals, e.g. 50 gives "50.000000", then the
                    // sampling-rate count on its own line.
                    sw.Write(cfgInfo.RatedFreq.ToString("f6") + "\n");
                    sw.Write(cfgInfo.SamRate.ToString() + "\n");

                    if (cfgInfo.LstSamPerRate != null)
                    {
                        foreach (var item in cfgInfo.LstSamPerRate)
                        {
                            // Each item is written as a pair; a zero first value is written
                            // plainly, e.g. "0,1000", any other with six decimals, e.g.
                            // "4000.000000,1600".
                            if (item[0] == 0)
                            {
                                sw.Write(item[0].ToString() + "," + item[1].ToString() + "\n");
                            }
                            else
                            {
                                sw.Write(item[0].ToString("f6") + "," + item[1].ToString() + "\n");
                            }
                        }
                    }

                    // Start and trigger times are written exactly as given, then the dat format
                    // name; the time factor ends the file with one decimal, e.g. 1 gives "1.0".
                    sw.Write(cfgInfo.StartTime + "\n");
                    sw.Write(cfgInfo.TriggerTime + "\n");
                    sw.Write(cfgInfo.DatFileFormat + "\n");

                    sw.Write(cfgInfo.TimeFactor.ToString("f1") + "\n");
                }
            }
            catch (System.Exception ex)
            {
                System.Diagnostics.Trace.Write(ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// 生成分析仪高级电能质量dat文件
        /// </summary>
        /// <param name="path">文件存储路径</param>
        private bool MakeDatFile(string path, DatFileInfo datInfo)
        {
            try
            {
                // Opens its own stream, independent of datafs_, so it writes a whole dat file in
                // one call without InitComtradeDataFile; each using block closes the writer and
                // this stream.
                FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read);

                if (datInfo.Format == DatFormat.kBinary)
                {
                    using (BinaryWriter sw = new BinaryWriter(fs, Encoding.Default))
                    {
                        MakeBinaryDatFile(sw, datInfo);
                    }
                }
                else if (datInfo.Format == DatFormat.kAscii)
                {
                    using (StreamWriter sw = new StreamWriter(fs, Encoding.Default))
                    {
                        MakeAsciiDatFile(sw, datInfo);
                    }
                }
            }
            catch (System.Exception ex)
            {
                System.Diagnostics.Trace.Write(ex.Message);
            }

            return true;
        }

        /// <summary>
        /// Builds the whole chunk in memory and writes it in one call. Each record is the Order
        /// bytes, the TimeStamp bytes, then two bytes per analog value and two per digital word;
        /// e.g. 3 analog and 1 digital channels add 8 bytes after the order and timestamp. Samples
        /// that are not SamDataBinary are skipped.
        /// </summary>
        private void MakeBinaryDatFile(BinaryWriter sw, DatFileInfo datInfo)
        {
            List<byte> lstBytes = new List<byte>();
            foreach (var data in datInfo.LstSamData)
            {
                SamDataBinary samData = data as SamDataBinary;
                if (samData != null)
                {
                    // BitConverter emits the host's byte order in the width of the field's type.
                    byte[] orderBytes = BitConverter.GetBytes(samData.Order);
                    lstBytes.AddRange(orderBytes);

                    byte[] tsBytes = BitConverter.GetBytes(samData.TimeStamp);
                    lstBytes.AddRange(tsBytes);

                    //模拟量通道
                    if (samData.LstAChanSamValue != null)
                    {
                        foreach (short achan in samData.LstAChanSamValue)
                        {
                            // The cast keeps the two's-complement bits: -1 becomes 65535, bytes FF
                            // FF, so negative readings keep their value when read back as signed.
                            ushort datapoint = (ushort) achan;
                            byte[] databytes = BitConverter.GetBytes(datapoint);
                            lstBytes.AddRange(databytes);
                        }
                    }

                    //开关量通道
                    if (samData.LstDChanSamValue != null)
                    {
                        foreach (UInt16 dchan in samData.LstDChanSamValue)
                        {
                            byte[] databytes = BitConverter.GetBytes(dchan);
                            // Digital words are reversed on big-endian hosts, so they are stored
                            // little-endian on any host.
                            if (!BitConverter.IsLittleEndian)
                            {
                                Array.Reverse(databytes);
                            }

                            lstBytes.AddRange(databytes);
                        }
                    }
                }
            }

            // Bytes may stay buffered until the writer is closed by isEnd or by the caller's using
            // block.
            sw.Write(lstBytes.ToArray());
        }

        /// <summary>
        /// Produces one text line per SamDataAscii sample: order, timestamp, analog values, then
        /// digital values. E.g. order 1, timestamp 0, analog "12" and "-3", digital "1" give
        /// "1,0,12,-3,1". Other sample types are skipped and null channel lists add nothing.
        /// </summary>
        private void MakeAsciiDatFile(StreamWriter sw, DatFileInfo datInfo)
        {
            List<string> lstData = new List<string>();
            foreach (var data in datInfo.LstSamData)
            {
                SamDataAscii samData = data as SamDataAscii;
                if (samData != null)
                {
                    string strData = samData.Order + "," + samData.TimeStamp;

                    if (samData.LstAChanSamValue != null)
                    {
                        foreach (string achanValue in samData.LstAChanSamValue)
                        {
                            strData = strData + "," + achanValue;
                        }
                    }

                    if (samData.LstDChanSamValue != null)
                    {
                        foreach (string dchanValue in samData.LstDChanSamValue)
                        {
                            strData = strData + "," + dchanValue;
                        }
                    }

                    // Bare \n, matching the cfg file's line ends.
                    strData = strData + "\n";

                    lstData.Add(strData);
                }
            }

            // Lines are collected first and written afterwards; the StreamWriter buffers them
            // until it is flushed or closed.
            foreach (string strData in lstData)
            {
                sw.Write(strData);
            }
        }

        #endregion
    }
}
