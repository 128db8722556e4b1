/*
 * Counts 100 ms ticks on a DispatcherTimer from Start and, when End(true) is called, blocks the
 * calling thread for whatever remains of a minimum total duration in milliseconds.
 */
using System;
using System.Threading;
using System.Windows.Threading;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 延迟启动计时器
    /// </summary>
    class TimeCount
    {
        private int _count;
        private readonly int _total;
        private readonly DispatcherTimer _timer;

        public TimeCount(int totalTime)
        {
            _total = totalTime;
            _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100) };
            _timer.Tick += TimerOnTick;
        }

        private void TimerOnTick(object sender, EventArgs eventArgs)
        {
            _count++;
        }

        /// <summary>
        /// 界面计时启动
        /// </summary>
        public void Start()
        {
            _count = 0;
            _timer.Start();
        }
        
        public void End(bool isSleep)
        {
            if (isSleep)
            {
                // Worked example: total is 1000 and 7 ticks have passed, so 700 is less than 1000
                // and the thread sleeps for 300 ms.
                if (_count * 100 < _total)
                {
                     Thread.Sleep(TimeSpan.FromMilliseconds(_total - _count * 100));
                 }
            }
        }
    }
}
