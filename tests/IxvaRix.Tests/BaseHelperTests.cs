/*
 * Tests the checksum, hash, Base64, zip and CSV helpers against known values, and round-trips
 * files through a temporary folder. xUnit builds the class anew for each test, so every test gets
 * its own GUID-named folder from the constructor. Dispose deletes that folder with everything the
 * test wrote in it.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using IxvaRix.Base;
using IxvaRix.Base.Src.Util;
using Xunit;

namespace IxvaRix.Tests
{
    /// <summary>
    /// The checksum, hash, zip and CSV helpers of IxvaRix.Base.
    /// </summary>
    public class BaseHelperTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public BaseHelperTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void Crc16IsTheModbusChecksumOverTheGivenLength()
        {
            var bytes = Encoding.ASCII.GetBytes("123456789");

            // 0x4B37 is the standard Modbus CRC-16 check value for the ASCII digits 1 to 9.
            Assert.Equal(0x4B37, CrcHelper.Crc16(bytes, bytes.Length));
            // Only the first length bytes count; a Modbus frame read request 01 03 00 00 00 01.
            Assert.Equal(0x0A84, CrcHelper.Crc16(new byte[] { 1, 3, 0, 0, 0, 1, 0xFF }, 6));
            // Null data gives 0 rather than an exception, even with a nonzero length.
            Assert.Equal(0, CrcHelper.Crc16(null, 4));
        }

        [Fact]
        public void HashesAndBase64MatchTheStandardValues()
        {
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", EncriptionHelper.Md5Encode("abc"));
            Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", EncriptionHelper.GetHash256Value("abc"));
            // The expected value implies the text is encoded as UTF-8: three bytes become four
            // Base64 characters with no padding.
            Assert.Equal("5Lit", EncriptionHelper.GetBase64Value("中"));
            Assert.Equal(string.Empty, EncriptionHelper.GetBase64Value(null));
            Assert.Equal(string.Empty, EncriptionHelper.GetHash256Value(null));

            var file = Path.Combine(_folder, "abc.txt");
            File.WriteAllText(file, "abc");
            // CalculateMd5 returns upper-case hex, while Md5Encode returns lower-case hex for the
            // same input "abc".
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", EncriptionHelper.CalculateMd5(file));
            // A file that cannot be read gives an empty checksum instead of an exception.
            Assert.Equal(string.Empty, EncriptionHelper.CalculateMd5(Path.Combine(_folder, "missing.txt")));
        }

        [Fact]
        public void CompressedFolderUnpacksToTheSameTree()
        {
            var source = Path.Combine(_folder, "source");
            Directory.CreateDirectory(Path.Combine(source, "sub", "deeper"));
            Directory.CreateDirectory(Path.Combine(source, "empty"));
            File.WriteAllText(Path.Combine(source, "top.txt"), "top");
            File.WriteAllBytes(Path.Combine(source, "sub", "deeper", "data.bin"), new byte[] { 0, 1, 2, 254, 255 });
            var zip = Path.Combine(_folder, "pack.zip");
            // A file already sits at the zip path, so the test also relies on CompressDirectory
            // replacing it rather than failing or appending.
            File.WriteAllText(zip, "an older archive is replaced");

            CompressionHelper.CompressDirectory(source, zip);
            var target = Path.Combine(_folder, "target");
            CompressionHelper.Decompress(zip, target);

            Assert.Equal("top", File.ReadAllText(Path.Combine(target, "top.txt")));
            Assert.Equal(new byte[] { 0, 1, 2, 254, 255 }, File.ReadAllBytes(Path.Combine(target, "sub", "deeper", "data.bin")));
            // The empty folder checks that directory entries are stored too, not only the folders
            // implied by file paths.
            Assert.True(Directory.Exists(Path.Combine(target, "empty")));
        }

        [Fact]
        public void SingleFileIsStoredUnderItsInnerName()
        {
            var source = Path.Combine(_folder, "config.dat");
            File.WriteAllText(source, "payload");
            var zip = Path.Combine(_folder, "single.zip");

            CompressionHelper.Compress(source, "inner.cfg", zip);
            var target = Path.Combine(_folder, "out");
            CompressionHelper.Decompress(zip, target);

            // The target holds exactly one file, named by the inner name passed to Compress rather
            // than by the source file's name.
            Assert.Equal(new[] { Path.Combine(target, "inner.cfg") }, Directory.GetFiles(target));
            Assert.Equal("payload", File.ReadAllText(Path.Combine(target, "inner.cfg")));
        }

        [Fact]
        public void CsvRoundTripKeepsCellsAndStopsAtAShortLine()
        {
            var table = new DataTable();
            table.Columns.Add("Name");
            table.Columns.Add("Value");
            table.Rows.Add("b", "2");
            table.Rows.Add("a", "1");
            // A comma, a quote and a line break in a cell are kept over the round trip.
            string quoted = "say \"hi\"," + Environment.NewLine + "bye";
            // The cell holds a comma, embedded quotes and a newline, so SaveCsv must quote and
            // escape it for OpenCsv to split it back correctly.
            table.Rows.Add("c, d", quoted);
            var file = Path.Combine(_folder, "csv", "points.csv");

            CsvFileHelper.SaveCsv(table, file);
            var read = CsvFileHelper.OpenCsv(file);

            Assert.Equal(new[] { "Name", "Value" }, new[] { read.Columns[0].ColumnName, read.Columns[1].ColumnName });
            Assert.Equal(3, read.Rows.Count);
            Assert.Equal("b", read.Rows[0]["Name"]);
            Assert.Equal("2", read.Rows[0]["Value"]);
            Assert.Equal("c, d", read.Rows[2]["Name"]);
            Assert.Equal(quoted, read.Rows[2]["Value"]);
            // Sorted by the first column in the default view only.
            Assert.Equal("a", read.DefaultView[0]["Name"]);

            // The appended line "c" has one field but the table has two columns. OpenCsv stops
            // reading at that line, so the following "d,4" row is not read either, and the count
            // stays at 3.
            File.AppendAllText(file, "c\r\nd,4\r\n");
            var partial = CsvFileHelper.OpenCsv(file);
            Assert.Equal(3, partial.Rows.Count);
        }
    }
}
