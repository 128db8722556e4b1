using System;

namespace GARDERA.DRALAVIA.TimerRecord
{
    /// <summary>
    /// 读取动作进度改变事件参数
    /// </summary>
    public class ReadingRecordsProgressChangedEventArgs : EventArgs
    {
        /// <summary>
        /// 读取的记录总数
        /// </summary>
        public int RecordsTotalCount
        {
            get;
            private set;
        }

        /// <summary>
        /// 读取的记录数
        /// </summary>
        public int ReadRecordsCount
        {
            get;
            private set;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="totalCount">总数</param>
        /// <param name="readCount">已读个数</param>
        public ReadingRecordsProgressChangedEventArgs(int totalCount, int readCount)
        {
            // Both counts are plain values copied as given; nothing checks that the read count
            // stays at or below the total.
            RecordsTotalCount = totalCount;
            ReadRecordsCount = readCount;
        }
    }
}
