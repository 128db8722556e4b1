/*
 * Pads an operation to a minimum duration. The stopwatch starts at construction, and Process
 * sleeps for whatever remains of the given milliseconds.
 */
namespace ExtensionService.Util
{
    using System.Diagnostics;
    using System.Threading;

    /// <summary>
    /// 让一个操作至少持续给定的时间，使界面上的进度提示不会一闪而过
    /// </summary>
    public class TimeoutManager
    {
        private readonly int _milliseconds;
        private readonly Stopwatch _stopwatch;

        public TimeoutManager(int milliseconds)
        {
            _milliseconds = milliseconds;
            _stopwatch = Stopwatch.StartNew();
        }

        /// <summary>
        /// 等到开始后满给定的时间
        /// </summary>
        public void Process()
        {
            long remaining = _milliseconds - _stopwatch.ElapsedMilliseconds;
            // If that time has already passed, or milliseconds is zero or negative, Process
            // returns at once.
            if (remaining > 0)
            {
                Thread.Sleep((int)remaining);
            }
        }
    }
}
