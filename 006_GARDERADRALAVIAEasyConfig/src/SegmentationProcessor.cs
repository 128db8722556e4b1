/*
 * Splits a range of items into consecutive (startIndex, count) segments and calls an action for
 * each one. Segments come either from a fixed size or from an explicit list of sizes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public static class SegmentationProcessor
    {
        public static void Process(int totalCount, int countPerSegment, Action<int, int> action)
        {
            // A total that fits in one segment gets a single call at (0, totalCount), with no
            // pause.
            if (totalCount <= countPerSegment)
            {
                action(0, totalCount);
                return;
            }

            // Ceiling division, where the last segment takes the remainder. For example, 25 items
            // in segments of 10 give calls (0,10), (10,10), (20,5).
            int segmentCount = totalCount % countPerSegment == 0
                                   ? totalCount / countPerSegment
                                   : totalCount / countPerSegment + 1;
            int lastSegmentCount = totalCount % countPerSegment == 0
                                       ? countPerSegment
                                       : totalCount % countPerSegment;

            for (int i = 0; i < segmentCount; i++)
            {
                int startIndex = i*countPerSegment;
                int count = i == segmentCount - 1 ? lastSegmentCount : countPerSegment;
                action(startIndex, count);
                // The pause follows every segment, including the last, and uses the configured
                // Modbus frame interval.
                Thread.Sleep(AppConfig.CommSettings.ModbusFrameInterval);
            }
        }

        public static void Process(IList<int> segments, Action<int, int> action)
        {
            // Start indexes accumulate from the sizes. For example, [4,6] gives (0,4) and then
            // (4,6), and no pause is inserted.
            int startIndex = 0;
            for (int i = 0; i < segments.Count; i++)
            {
                action(startIndex, segments[i]);
                startIndex += segments[i];
            }
        }

        public static void ProcessWithSegmentListOrDefaultCount(this IList<int> segments, int totalCount, int defaultCount, Action<int, int> action)
        {
            // A null list, or sizes summing past totalCount, falls back to fixed-size segments. A
            // list summing below totalCount is used as is and covers only that prefix.
            if (segments == null || segments.Sum() > totalCount)
            {
                Process(totalCount, defaultCount, action);
                return;
            }
            Process(segments, action);
        }
    }
}
