/*
 * Runs one action repeatedly at a fixed interval through a DispatcherTimer, only while started.
 */
using System;
using System.Windows.Threading;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 在界面线程上按固定周期执行一个动作的定时器，只在Start与Stop之间运行
    /// </summary>
    public class UiActionTimer
    {
        private readonly DispatcherTimer _timer;
        private readonly Action _action;

        public UiActionTimer(int intervalMilliseconds, Action action)
        {
            _action = action;
            // DispatcherTimer raises Tick on the dispatcher of the thread that creates it, so
            // constructing this on the UI thread is what puts the action there.
            _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(intervalMilliseconds) };
            _timer.Tick += (sender, args) => _action();
        }

        public void Start()
        {
            _timer.Start();
        }

        public void Stop()
        {
            _timer.Stop();
        }
    }
}
