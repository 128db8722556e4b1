using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using GARDERA.DRALAVIA.DLT645Config;

// The batch-read dialog (namespace GARDERA.DRALAVIA.EasyConfig.Src.UI.View.Dialog.DLT645) names this class
// without importing GARDERA.DRALAVIA.DLT645Config, so it lives in the program's namespace.
namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// Reads, over one TCP link, the prepayment and energy data of every meter address in Ids and adds one
    /// row per meter to the results: the address and 30 values joined by '_', in the column order of the
    /// batch-read result sheet. A meter that does not answer gets the row "address_无应答"; an item the
    /// meter refuses leaves its columns empty.
    /// </summary>
    public class DLT645BatchReader
    {
        private const int Timeout = 2000;

        /// <summary>
        /// Data identifier and, per column, (offset, length, divisor) of the BCD field in the item's data.
        /// </summary>
        private static readonly List<Tuple<int, int[][]>> ReadItems = new List<Tuple<int, int[][]>>
        {
            Item(0x02800020, new[] { 0, 4, 10000 }),                    // 当前电价
            Item(0x00900200, new[] { 0, 4, 100 }),                      // 剩余金额
            Item(0x00900201, new[] { 0, 4, 100 }),                      // 透支金额
            Item(0x00900220, new[] { 0, 4, 100 }),                      // 剩余免费金额
            Item(0x05010001, Fields(new[] { 4, 3, 2, 1, 0 }, 1, 1)),    // (上1次)瞬时冻结时间 YYMMDDhhmm
            Item(0x05010101, Fields(new[] { 0, 4, 8, 12, 16 }, 4, 100)),// (上1次)瞬时冻结正向有功总及费率1-4电能
            Item(0x03900001, Fields(new[] { 4, 3, 2, 1, 0 }, 1, 1)      // 本月账单时间、总电费、正反向有功总及费率电能
                .Concat(Fields(Enumerable.Range(0, 11).Select(k => 5 + 4 * k).ToArray(), 4, 100)).ToArray()),
        };

        private readonly string _ip;
        private readonly int _port;

        public event EventHandler<PacketsTransferredEventArgs> PacketsTransferred;

        public List<ulong> Ids { get; set; }

        public DLT645BatchReader(string ip, int port)
        {
            _ip = ip;
            _port = port;
            Ids = new List<ulong>();
        }

        public void Start(List<string> results)
        {
            using (var tcpClient = new TcpClient())
            {
                tcpClient.Connect(_ip, _port);
                var settings = new CommunicationSettings { ReadTimeout = Timeout, WriteTimeout = Timeout };
                var commService = new DLT645CommServiceImpl(settings);
                commService.PacketsTransferred += (s, a) =>
                {
                    if (PacketsTransferred != null)
                    {
                        PacketsTransferred(this, a);
                    }
                };
                commService.ConfigTransport(tcpClient);

                foreach (var id in Ids)
                {
                    commService.DeviceId = id;
                    results.Add(ReadMeter(commService, id));
                }
            }
        }

        private static string ReadMeter(DLT645CommServiceImpl commService, ulong id)
        {
            var row = new StringBuilder(id.ToString("D12"));
            foreach (var item in ReadItems)
            {
                byte[] data = null;
                try
                {
                    data = commService.ReadData(item.Item1);
                }
                catch (TimeoutException)
                {
                    return string.Format("{0:D12}_无应答", id);
                }
                catch (InvalidOperationException)
                {
                    // The meter refused this item: its columns stay empty.
                }
                foreach (var field in item.Item2)
                {
                    row.Append('_');
                    if (data != null && data.Length >= field[0] + field[1])
                    {
                        var value = ConvertHelper.ParseIntVal(data.Skip(field[0]).Take(field[1]).ToArray());
                        row.Append(field[2] == 1
                            ? value.ToString(CultureInfo.InvariantCulture)
                            : ((decimal)value / field[2]).ToString("F" + (int)Math.Log10(field[2]), CultureInfo.InvariantCulture));
                    }
                }
            }
            return row.ToString();
        }

        private static Tuple<int, int[][]> Item(int identifier, params int[][] fields)
        {
            return Tuple.Create(identifier, fields);
        }

        private static int[][] Fields(int[] offsets, int length, int divisor)
        {
            return offsets.Select(o => new[] { o, length, divisor }).ToArray();
        }
    }
}
