/*
 * Reads the records of a storage-reuse record group one index at a time through a
 * ReadRecordCommandExecutor instead of by pages. The index range comes from the record total and
 * the readable count. Each record is added to DataSet and progress is reported after every read,
 * and the loop stops early when a read returns null.
 */
using System;
using System.Linq;
using GARDERA.DRALAVIA.EasyConfig;
using System.Threading;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.Historical
{
    /// <summary>
    /// 补招下载记录读取器
    /// </summary>
    public class StorageReuseRecordDataReader : RecordDataReader
    {
        private readonly ReadRecordCommandExecutor _executor;

        public StorageReuseRecordDataReader(Uri groupUri)
            : base(groupUri)
        {
            this._executor = new ReadRecordCommandExecutor(this.OnlineDevice);
        }

        public override void ReadData(CancellationToken token)
        {
            DataGroup.ReadFromDevice(DataAccessor, token);

            int recordTotalCount;
            int recordNum;
            DataAccessor.ObtainRecordsInfo(DataGroup, out recordTotalCount, out recordNum);

            var firstIndex = 1;
            var numConcern = recordNum;
            var maxRecordIndex = recordNum;
            // A total of -1 is treated as unknown, so indexes 1 through recordNum are read;
            // recordNum 100 reads 1 to 100.
            if (recordTotalCount!=-1)
            {
                // With 250 stored and 100 readable, indexes 151 to 250 are read. With 60 stored
                // and 100 readable, indexes 1 to 60 are read and 60 becomes the expected count.
                if (recordTotalCount > recordNum)
                {
                    firstIndex = recordTotalCount - recordNum + 1;
                }
                else
                {
                    numConcern = recordTotalCount;
                } 

                maxRecordIndex = recordTotalCount;
            }

            DataSet.InitFilterCandidates(DataGroup.PropertiesCanFilter);
            DataSet.Clear();
            // An empty range, such as a total of 0, reports (0, 0) and returns, with DataSet
            // already cleared.
            if (firstIndex > maxRecordIndex)
            {
                NotifyProgressChanged(0, 0);
                return;
            }

            for (int i = firstIndex; i <= maxRecordIndex; i++)
            {
                token.ThrowIfCancellationRequested();
                var record = DataAccessor.ReadFromDevice(DataGroup, _executor, i);
                // A null record ends the loop and reports equal counts so listeners see the read
                // as finished.
                if (record == null)
                {
                    NotifyProgressChanged(DataSet.Count, DataSet.Count);
                    break;
                }

                DataSet.Add(record);
                NotifyProgressChanged(numConcern, DataSet.Count);
            }
        }
    }
}
