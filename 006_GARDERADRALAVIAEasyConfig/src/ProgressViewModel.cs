/*
 * Progress bar view model whose bound properties raise change notifications only when their value
 * actually changes. Setting CurrentProgress also rewrites Content as the progress number followed
 * by the unit given at construction, so the label follows the bar. Min, Max and visibility are
 * independent of each other, and nothing clamps the current value to the range.
 */
using System;
using System.Runtime.CompilerServices;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 进度条视图模型
    /// </summary>
    class ProgressViewModel : CellBaseViewModel
    {

        public int CurrentProgress
        {
            get { return _currentProgress; }
            set
            {
                if (_currentProgress != value)
                {
                    // CurrentProgress is notified first, then RefreshProgressInfo sets Content,
                    // which raises its own notification if the text differs. Example: with unit
                    // "%", a value of 42 gives Content "42%".
                    _currentProgress = value;
                    Notify("CurrentProgress");
                    RefreshProgressInfo();
                }
            }
        }

        public int MaxProgress
        {
            get { return _maxProgress; }
            set
            {
                if (_maxProgress != value)
                {
                    _maxProgress = value;
                    Notify("MaxProgress");
                }
            }
        }

        public int MinProgress
        {
            get { return _minProgress; }
            set
            {
                if (_minProgress != value)
                {
                    _minProgress = value;
                    Notify("MinProgress");
                }
            }
        }

        public string Content
        {
            get { return _content; }
            set
            {
                if (_content != value)
                {
                    _content = value;
                    Notify("Content");
                }
            }
        }

        public bool IsShowProgress
        {
            get { return _isShowProgress; }
            set
            {
                if (_isShowProgress != value)
                {
                    _isShowProgress = value;
                    Notify("IsShowProgress");
                }
            }
        }

        /// <summary>
        /// Sets the backing fields directly, so no notifications fire during construction. The
        /// defaults are a range of 0 to 100, progress 0, shown, and Content of "0" plus the unit.
        /// </summary>
        public ProgressViewModel(Uri recordUri,string unit="") : base(recordUri)
        {
            _maxProgress = 100;
            _minProgress = 0;
            _currentProgress = 0;
            _isShowProgress = true;
            _unit = unit;
            _content = "0"+unit;
        }

        public override void RefreshView()
        {
            // Raises all five notifications unconditionally, so bindings re-read values even when
            // they did not change.
            Notify("CurrentProgress");
            Notify("MaxProgress");
            Notify("MinProgress");
            Notify("Content");
            Notify("IsShowProgress");
        }

        private void RefreshProgressInfo()
        {
            Content = CurrentProgress+_unit;
        }

        private int _currentProgress;//当前进度
        private int _maxProgress;//最大值
        private int _minProgress;//最小值

        private string _content;//进度条描述文字

        private bool _isShowProgress;
        private string _unit;
    }
}
