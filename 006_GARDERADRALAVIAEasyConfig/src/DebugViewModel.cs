/*
 * Buffers log lines and shows them in the debug view's document in batches. AddLog only appends
 * formatted text to a list, and a 100 ms DispatcherTimer moves up to 48 lines per tick into
 * paragraphs. The timer drops the oldest paragraph once 1024 are shown, scrolls to the end and
 * updates the count text. Clear and Export act on the communication log file as well as on the
 * display, and both are enabled only while something is shown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using Microsoft.Win32;

namespace GARDERA.DRALAVIA.EasyConfig
{
    using System.Windows.Documents;
    using System.Windows.Threading;

    /// <summary>
    /// 程序调试视图模型类
    /// </summary>
    internal class DebugViewModel : BaseViewModel
    {
        #region 字段
        /// <summary>
        /// Format passed to DateTime.ToString by the DateTime overload of AddLog. The constructor
        /// wraps the resource format in square brackets, while ChangeTimeFormat replaces the whole
        /// string without adding brackets.
        /// </summary>
        private string _dateFormat;            //创建时的时间格式

        /// <summary>
        /// 日志显示内容
        /// </summary>
        private string _logContent;

        /// <summary>
        /// 显示的日志记录条数
        /// </summary>
        private int _logCount;

        /// <summary>
        /// 实际的日志记录条数
        /// </summary>
        private int _logRealCount;

        /// <summary>
        /// 限定显示的日志最大条数
        /// </summary>
        private readonly int _logMaxCount;

        /// <summary>
        /// 调试视图
        /// </summary>
        private readonly DebugView _view;

        /// <summary>
        /// UI刷新定时器
        /// </summary>
        private readonly DispatcherTimer _timer;

        /// <summary>
        /// 日志缓冲
        /// </summary>
        private List<string> _logBuffer;
        /// <summary>
        /// Text bound through CountStr; after the constructor's "0" it is set only by
        /// ResetCurrentCount.
        /// </summary>
        private string _countStr;
        #endregion

        #region 属性
        /// <summary>
        /// 获取项集合
        /// </summary>
        public ObservableCollection<string> ItemCollection { get; private set; }

        /// <summary>
        /// 获取或设置日志所有显示内容
        /// </summary>
        public string LogContent
        {
            get
            {
                return _logContent;
            }
            set
            {
                // Notifies only on a real change, so assigning the same text does not refresh
                // bindings.
                if (_logContent != value)
                {
                    _logContent = value;
                    Notify("LogContent");
                }
            }
        }

        /// <summary>
        /// 显示统计字符串
        /// </summary>
        public string CountStr
        {
            get
            {
                return _countStr;
            }
            set
            {
                if (_countStr != value)
                {
                    _countStr = value;
                    Notify("CountStr");
                }
            }
        }
        #region 命令
        /// <summary>
        /// 清空日志命令
        /// </summary>
        public System.Windows.Input.ICommand ClearCommand { get { return _clearCommand; } }

        /// <summary>
        /// 清空日志命令
        /// </summary>
        private readonly DelegateCommand _clearCommand;

        /// <summary>
        /// 导出日志命令
        /// </summary>
        public System.Windows.Input.ICommand ExportCommand { get { return _exportCommand; } }

        /// <summary>
        /// 导出日志命令
        /// </summary>
        private readonly DelegateCommand _exportCommand;
        #endregion
        #endregion

        #region 方法
        #region 命令处理函数
        /// <summary>
        /// 清空日志处理函数
        /// </summary>
        /// <param name="o">命令附加参数</param>
        private void Clear(object o)
        {
            // Empties the displayed paragraphs and both counters. Lines still waiting in
            // _logBuffer are kept, so they appear on the next tick and counting restarts from
            // them.
            _view.Content.Blocks.Clear();
            _logCount = 0;
	        _logRealCount = 0;
            ResetCurrentCount();

            //清空通讯日志
            CommLogFileManager.Clear();
        }

        /// <summary>
        /// 导出日志处理函数
        /// </summary>
        /// <param name="o">命令附加参数</param>
        private void Export(object o)
        {
            SaveFileDialog dialog = new SaveFileDialog
                                    {
                                        Title = Properties.Resources.LogWin_ExportTitle,
                                        Filter = string.Format(Properties.Resources.LogWin_ExportFilter)
                                    };

            // ShowDialog returns bool?; only an explicit true, meaning a file name was confirmed,
            // goes on to export.
            if (dialog.ShowDialog() == true)
            {
                // Only the first chosen path is used.
                string filePath = dialog.FileNames[0];

                //导出通讯日志
                try
                {
                    // The new token is never cancelled here, so nothing in this dialog can stop
                    // the export.
                    CommLogFileManager.Export(filePath, new CancellationTokenSource().Token);
                }
                catch (Exception ex)
                {
                    // Failures are shown to the user and the stack trace is written to the log;
                    // nothing is rethrown.
                    PromptService.ShowExceptionMessageBox(GARDERA.DRALAVIA.EasyConfig.Properties.Resources.Prompt_Warn, ex.Message, System.Windows.MessageBoxButton.OK, MessageImage.Warn);
                    ZENRIREX.Framework.LoggingService.Warn(ex.StackTrace);
                }
        
            }
        }

        /// <summary>
        /// 判断命令是否可执行
        /// </summary>
        /// <param name="o">命令附加参数</param>
        /// <returns></returns>
        private bool CanExcute(object o)
        {
            // Shared by Clear and Export, so both are enabled only while at least one paragraph is
            // shown. _logCount changes outside the command system, which is why the tick calls
            // InvalidateRequerySuggested.
            return _logCount > 0;
        }

        #endregion
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="view">调试视图</param>
        public DebugViewModel(DebugView view)
        {
            // Cap on paragraphs kept in the view; _logRealCount keeps counting past it.
            _logMaxCount = 1024;

            // At 100 ms per tick and at most 48 lines per tick, the view takes in up to 480 lines
            // per second; any surplus waits in _logBuffer.
            _timer = new DispatcherTimer
                     {
                         Interval = TimeSpan.FromMilliseconds(100)
                     };
            _timer.Tick += TimerOnTick;
            _timer.Start();

            _logBuffer = new List<string>();
            _logContent = string.Empty;
            _logCount = 0;
	        _logRealCount = 0;
            _countStr = "0";
            // Square brackets are not date format specifiers, so ToString copies them literally
            // around the formatted time.
            _dateFormat = string.Format("[{0}]", Properties.Resources.Format_DateTime);

            _view = view;
            _clearCommand = new DelegateCommand(Clear, CanExcute);
            _exportCommand = new DelegateCommand(Export, CanExcute);
        }

        /// <summary>
        /// 改变显示日志的默认时间格式
        /// </summary>
        /// <param name="format">时间格式</param>
        public void ChangeTimeFormat(string format)
        {
            // Affects only later calls to the DateTime overload of AddLog; lines already buffered
            // or shown keep their text.
            _dateFormat = format;
        }
                
        /// <summary>
        /// 添加一条自定义的显示日志
        /// </summary>
        /// <param name="dateString">时间</param>
        /// <param name="operate">操作信息</param>
        public void AddLog(string dateString, string operate)
        {
            // The time text is used as given, so the caller decides its format; a single space
            // separates it from the operation text.
            string logString = dateString + " " + operate;
            // Only buffers the line; it reaches the view on a later timer tick.
            _logBuffer.Add(logString);
        }
        /// <summary>
        /// 添加一条显示日志
        /// </summary>
        /// <param name="dateTime">时间</param>
        /// <param name="operate">操作信息</param>
        public void AddLog(DateTime dateTime, string operate)
        {
            // The time is formatted when the line is added, using the format current at that
            // moment.
            string dateString = dateTime.ToString(_dateFormat);
            string logString = dateString + " " + operate;
            _logBuffer.Add(logString);
        }

        /// <summary>
        /// 刷新视图
        /// </summary>
        public override void RefreshView()
        {

        }
        #endregion

        #region 事件处理函数
        /// <summary>
        /// UI刷新定时处理函数
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件参数</param>
        private void TimerOnTick(object sender, EventArgs e)
        {
            if (_logBuffer.Count > 0)
            {
                // Takes at most 48 lines per tick. Example: with 130 lines buffered, three ticks
                // take 48, 48 and 34, so all of them are shown after about 300 ms.
                var n = _logBuffer.Count > 48 ? 48 : _logBuffer.Count;

                for (int i = 0; i < n; i++)
                {
                    // Holds the view at _logMaxCount paragraphs: at 1024, the first and oldest
                    // block is removed before each new one is added. So 10 new lines drop 10 old
                    // ones while _logRealCount still rises by 10.
                    if (_logCount >= _logMaxCount)
                    {
                        _view.Content.Blocks.Remove(_view.Content.Blocks.FirstBlock);
                        _logCount--;
                    }

                    // Each line becomes its own paragraph with a margin of 2 at top and bottom.
                    Paragraph paragraph = new Paragraph {Margin = new System.Windows.Thickness(0, 2, 0, 2) };
                    paragraph.Inlines.Add(new Run(_logBuffer[i]));
                    _view.Content.Blocks.Add(paragraph);

                    _logCount++;
		            _logRealCount++;
                }
	            // The count text is updated once per batch, not once per line.
	            ResetCurrentCount();
                // Keeps the newest line in sight after each batch.
                _view.ContentContainer.ScrollToEnd();

                // The first n entries are the ones just shown, so removing that range leaves the
                // lines not yet shown at the front for the next tick.
                _logBuffer.RemoveRange(0, n);
                // Makes Clear and Export re-evaluate, because _logCount may just have gone from 0
                // to a positive value.
                System.Windows.Input.CommandManager.InvalidateRequerySuggested();
            }

        }
        #endregion

		/// <summary>
		/// Builds the count text from _logRealCount. Up to 1000 it is the bare number. From 1001 to
		/// 10000 the resource suffix is added, so 5000 gives "5000 " plus the suffix. Above 10000
		/// it stays fixed at "10000+ " plus the suffix.
		/// </summary>
		private void ResetCurrentCount()
		{
			if (_logRealCount <= 1000)
			{
				CountStr = _logRealCount.ToString();
			}
			else if (_logRealCount > 1000 && _logRealCount <= 10000)
			{
				CountStr = _logRealCount + " " + Properties.Resources.Log_DispLogCount;
			}
			else
			{
				CountStr = "10000+ " + Properties.Resources.Log_DispLogCount;
			}
		}
    }
}
