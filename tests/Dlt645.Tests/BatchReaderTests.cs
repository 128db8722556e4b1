/*
 * Runs DLT645BatchReader against a local meter server that holds a few data identifiers, and
 * checks the result strings it collects, one per listed meter id.
 */
using System.Collections.Generic;
using System.Linq;
using Dlt645Meter;
using GARDERA.DRALAVIA.EasyConfig;
using Xunit;

namespace Dlt645.Tests
{
    public class BatchReaderTests
    {
        [Fact]
        public void ReadsEachAddressIntoOneResultRow()
        {
            // Disposing the server at the end of the using block stops the local meter.
            using (var meter = new Dlt645MeterServer(1ul))
            {
                meter.DataTable[0x02800020] = new byte[] { 0x00, 0x50, 0x01, 0x00 };            // 1.5000
                meter.DataTable[0x00900200] = new byte[] { 0x23, 0x01, 0x00, 0x00 };            // 1.23
                meter.DataTable[0x00900201] = new byte[4];
                meter.DataTable[0x05010001] = new byte[] { 0x30, 0x12, 0x15, 0x06, 0x24 };      // 24-06-15 12:30
                meter.DataTable[0x05010101] = Enumerable.Range(1, 5).SelectMany(i => new byte[] { (byte)i, 0, 0, 0 }).ToArray();
                meter.DataTable[0x03900001] = new byte[49];
                // 0x00900220 (remaining free amount) is not kept by this meter.

                var results = new List<string>();
                var packets = new List<string>();
                // Only address 1 is served, so id 2 is expected to end in the no-answer row
                // checked below.
                var reader = new DLT645BatchReader("127.0.0.1", meter.Port) { Ids = new List<ulong> { 1ul, 2ul } };
                reader.PacketsTransferred += (s, a) => packets.Add(a.PacketMessage);

                // The assertions follow directly, so the test relies on Start having filled
                // results for every id by the time it returns.
                reader.Start(results);

                Assert.Equal(2, results.Count);
                // Fields are joined with '_', and the first field is the address padded to 12
                // digits.
                var row = results[0].Split('_');
                Assert.Equal(31, row.Length);
                Assert.Equal(new[] { "000000000001", "1.5000", "1.23", "0.00", "", "24", "6", "15", "12", "30", "0.01", "0.02" },
                    row.Take(12).ToArray());
                Assert.Equal("0", row[15]);
                Assert.Equal("0.00", row[30]);
                Assert.Equal("000000000002_无应答", results[1]);
                Assert.NotEmpty(packets);
            }
        }
    }
}
