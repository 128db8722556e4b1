/*
 * Writes a COMTRADE configuration file and data files through ComtradeServiceImpl and checks their
 * exact contents. The data file must first be opened with InitComtradeDataFile; blocks then go in
 * through WriteComtradeDatFile, and a call with the end flag set closes it. A block whose format
 * differs from the one the file was opened with is refused. Each test gets its own temporary
 * directory, created in the constructor and removed in Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GARDERA.DRALAVIA.Toolkits.Interface;
using GARDERA.DRALAVIA.Toolkits.Src.Entity;
using GARDERA.DRALAVIA.Toolkits.Src.Service;
using Xunit;

namespace Parts.Tests
{
    /// <summary>
    /// The COMTRADE files of a wave record export: 016's ComtradeServiceImpl driven the way
    /// 006's WaveFileWriter drives it (cfg first, then the dat file in blocks, closed by an empty last block).
    /// </summary>
    public class ComtradeFilesTests : IDisposable
    {
        /// <summary>
        /// The GUID keeps test instances from sharing a directory.
        /// </summary>
        private readonly string _directory = Path.Combine(Path.GetTempPath(), "Parts.Tests.Comtrade." + Guid.NewGuid().ToString("N"));

        public ComtradeFilesTests()
        {
            Directory.CreateDirectory(_directory);
        }

        public void Dispose()
        {
            Directory.Delete(_directory, true);
        }

        /// <summary>
        /// Every block must be accepted; the final empty block with the end flag closes the file,
        /// and its result is not checked.
        /// </summary>
        private static void WriteDat(IComtradeService service, string datPath, DatFormat format, List<List<ISamData>> blocks)
        {
            Assert.True(service.InitComtradeDataFile(datPath, format));
            foreach (var block in blocks)
            {
                Assert.True(service.WriteComtradeDatFile(new DatFileInfo(format, block), false));
            }
            service.WriteComtradeDatFile(new DatFileInfo(format, new List<ISamData>()), true);
        }

        [Fact]
        public void Wave_record_is_written_as_cfg_text_and_binary_dat()
        {
            IComtradeService service = new ComtradeServiceImpl();
            // The arguments 3, 2, 1 reappear as the "3,2A,1D" channel counts, 50 as the frequency
            // line, 1 as the number of rates, and {3200, 2} as the rate line.
            var cfg = new CfgFileInfo("PMC-53A", "SN1", 3, 2, 1,
                new List<AnalogChan>
                {
                    new AnalogChan(1, "Ua", "V", 0.1, 0, 32767, -32768, 220, 100, "P", "A"),
                    new AnalogChan(2, "Ia", "A", 0.001, 0.5, 32767, -32768, 5, 1, "P", "A")
                },
                new List<DigitalChan> { new DigitalChan(1, "DI1", 0) },
                50, 1, new List<int[]> { new[] { 3200, 2 } },
                "13/12/2026,10:00:00.000000", "13/12/2026,10:00:00.000312", 1);
            string cfgPath = Path.Combine(_directory, "wave.cfg");
            string datPath = Path.Combine(_directory, "wave.dat");

            Assert.True(service.MakeComtradeCfgFile(cfgPath, cfg));
            WriteDat(service, datPath, DatFormat.kBinary, new List<List<ISamData>>
            {
                new List<ISamData> { new SamDataBinary(1, 0, new List<short> { 100, -1 }, new List<ushort> { 0x0001 }) },
                new List<ISamData> { new SamDataBinary(2, 312, new List<short> { -32768, 7 }, new List<ushort> { 0x8000 }) }
            });

            // In each analog line the phase argument "A" comes third, the next field is empty,
            // skew is written as 0, values take six decimals, and the range comes out as -32768
            // then 32767, the reverse of the order given; the header's third field is 2007 though
            // no argument supplies it.
            Assert.Equal(
                "PMC-53A,SN1,2007\n" +
                "3,2A,1D\n" +
                "1,Ua,A,,V,0.100000,0.000000,0,-32768,32767,220.000000,100.000000,P\n" +
                "2,Ia,A,,A,0.001000,0.500000,0,-32768,32767,5.000000,1.000000,P\n" +
                "1,DI1,,,0\n" +
                "50.000000\n" +
                "1\n" +
                "3200.000000,2\n" +
                "13/12/2026,10:00:00.000000\n" +
                "13/12/2026,10:00:00.000312\n" +
                "BINARY\n" +
                "1.0\n",
                File.ReadAllText(cfgPath));

            // Each sample: order and time stamp as 4 bytes, then 2 bytes per analog value and per
            // digital word, little-endian.
            using (var reader = new BinaryReader(File.OpenRead(datPath)))
            {
                // Each sample takes 4 + 4 bytes of order and time, two 2-byte analog values and
                // one 2-byte digital word, 14 bytes, so two samples give 28.
                Assert.Equal(2 * (4 + 4 + 2 + 2 + 2), reader.BaseStream.Length);
                Assert.Equal(new object[] { 1u, 0u, (short)100, (short)-1, (ushort)1 },
                    new object[] { reader.ReadUInt32(), reader.ReadUInt32(), reader.ReadInt16(), reader.ReadInt16(), reader.ReadUInt16() });
                // -32768 and 0x8000 check that the extreme values survive unchanged.
                Assert.Equal(new object[] { 2u, 312u, (short)-32768, (short)7, (ushort)0x8000 },
                    new object[] { reader.ReadUInt32(), reader.ReadUInt32(), reader.ReadInt16(), reader.ReadInt16(), reader.ReadUInt16() });
            }
        }

        [Fact]
        public void Ascii_dat_has_one_line_a_sample_and_a_block_of_the_other_format_is_refused()
        {
            IComtradeService service = new ComtradeServiceImpl();
            string datPath = Path.Combine(_directory, "wave.dat");

            // Nothing is written before the dat file was opened.
            Assert.False(service.WriteComtradeDatFile(new DatFileInfo(DatFormat.kAscii, new List<ISamData>()), false));

            Assert.True(service.InitComtradeDataFile(datPath, DatFormat.kAscii));
            // The binary block on a file opened as ASCII returns false and writes nothing, as the
            // final text shows.
            Assert.False(service.WriteComtradeDatFile(new DatFileInfo(DatFormat.kBinary, new List<ISamData> { new SamDataBinary() }), false));
            // The end flag on this same call closes the file, so no separate empty block is
            // needed.
            Assert.True(service.WriteComtradeDatFile(new DatFileInfo(DatFormat.kAscii, new List<ISamData>
            {
                new SamDataAscii("1", "0", new List<string> { "100", "-1" }, new List<string> { "1" }),
                new SamDataAscii("2", "312", new List<string> { "7", "8" }, new List<string> { "0" })
            }), true));

            // Each ASCII sample is order, time, analog values then digital values,
            // comma-separated, with LF line ends.
            Assert.Equal("1,0,100,-1,1\n2,312,7,8,0\n", File.ReadAllText(datPath));
        }
    }
}
