/*
 * Row view model for an SOE event grid that shows or hides the row's details on a double click, or
 * on two single clicks close together. A DispatcherTimer started by the first single click counts
 * ticks in _count. A second single click within _interval ticks toggles IsRowDetailsVisible when
 * RowDetails has text, then stops the timer and clears the count. DoubleClick toggles directly and
 * clears the same state.
 */
using System;
using System.Media;
using System.Windows.Threading;
using GARDERA.DRALAVIA.ControlLibrary;
using GARDERA.DRALAVIA.EasyConfig;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.Historical
{
    /// <summary>
    /// SOE事件记录视图控件的单行记录视图模型。
    /// </summary>
    public class SoeRowViewModel : RowDataViewModel
    {
        //是否展开。
        private bool _isExpanded;
        //定时器变量。
        private readonly DispatcherTimer _timer;
        //定时器启动后的计时次数。
        private int _count;
        //定时器响应时间内，单击按钮的次数计数上限。
        private int _interval;
        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="uri">事件数据对象对应的配置对象Uri。</param>
        /// <param name="parent">上级行数据视图模型对象。</param>
        public SoeRowViewModel(Uri uri, RowDataViewModel parent) : base(uri, parent)
        {
            _isExpanded = false;
            // The 1 ms interval makes each tick one step of the click window; _interval caps that
            // window at 60 ticks, which counts ticks rather than exact milliseconds.
            _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(1) };
            _timer.Tick += TimerOnTick;
            //设置单击/双击按钮命令，响应单击/双击操作。
            DoubleClickCommand = new DelegateCommand(DoubleClick);
            SingleClickCommand = new DelegateCommand(SingleClick);
            _count = 0;
            _interval = 60;
        }
        /// <summary>
        /// 处理双击操作，展开/折叠子属性表格。
        /// </summary>
        private void DoubleClick(object o)
        {
            if (!String.IsNullOrEmpty(RowDetails))
            {
                bool flag = IsRowDetailsVisible;
                IsRowDetailsVisible = !flag;
            }
            // Stopping the timer and clearing _count here keeps a pending single-click window from
            // toggling the details a second time.
            _timer.Stop();
            _count = 0;
        }
        /// <summary>
        /// 判断单击/双击操作，如果为单击，则按双击处理，再根据双击操作处理函数展开/折叠子属性表格。
        /// </summary>
        private void SingleClick(object o)
        {
            // A click while _count is still 0 starts the timer as the first click. A click within
            // 60 ticks toggles the details like a double click. A later click resets _count
            // without stopping the timer, so counting restarts from that click.
            if (_count > 0)
            {
                if (_count <= _interval)
                {
                    if (!String.IsNullOrEmpty(RowDetails))
                    {
                        bool flag = IsRowDetailsVisible;
                        IsRowDetailsVisible = !flag;
                    }
                    _timer.Stop();
                    _count = 0;
                }
                else
                {
                    _count = 0;
                }
            }
            else
            {
                _timer.Start();
            }
        }

        private void TimerOnTick(object sender, EventArgs eventArgs)
        {
            _count++;
        }
    }
}
