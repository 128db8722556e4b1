/*
 * Holds the state of a progress dialog for data binding. Start resets the run and stores the
 * cancellation source. SetProgress then updates the current value, the maximum and the percentage
 * text. CancelCmd signals whatever source Start stored last. Each property setter raises a
 * notification only when the new value differs from the old one.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Threading;
namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// ProgressFrm.xaml 的交互逻辑
    /// </summary>
    public class ProgressFrmViewModel : BaseViewModel
    {
        /// <summary>
        /// This stays null until Start supplies a source, and until then Cancel does nothing.
        /// </summary>
        private CancellationTokenSource _cancelSource = null;
        private string _progressMessage = "";
        private string _errorMessage = "";
        private double _progress = 0;
        private double _maxProgress = 100;
        private string _progressValue;
        private string _unit = "%";
        private bool _isShowValue;
        private DelegateCommand _cancelCmd = null;
        public ProgressFrmViewModel()
        {
            // This is the text shown before the first SetProgress call: "0.00" followed by the
            // unit, which gives "0.00%".
            _progressValue = "0.00" + _unit;
            _cancelCmd = new DelegateCommand(Cancel);
        }

        /// <summary>
        /// Like every property below, the setter calls Notify with its own name only on a real
        /// change, so assigning the same value again causes no binding update.
        /// </summary>
        public string ProgressMessage
        {
            get { return _progressMessage; }
            set
            {
                if (_progressMessage != value)
                {
                    _progressMessage = value;
                    Notify("ProgressMessage");
                }
            }
        }
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                if (_errorMessage != value)
                {
                    _errorMessage = value;
                    Notify("ErrorMessage");
                }
            }
        }
        public double Progress
        {
            get { return _progress; }
            set 
            {
                if (_progress != value)
                {
                    _progress = value;
                    Notify("Progress");
                }
            }
        }
        public double MaxProgress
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
        public string ProgressValue
        {
            get { return _progressValue; }
            set
            {
                if (_progressValue != value)
                {
                    _progressValue = value;
                    Notify("ProgressValue");
                }
            }
        }
        public bool IsShowValue
        {
            get { return _isShowValue; }
            set
            {
                if (_isShowValue != value)
                {
                    _isShowValue = value;
                    Notify("IsShowValue");
                }
            }
        }
        /// <summary>
        /// Start stores the source that CancelCmd will signal, sets the message and maximum, and
        /// puts Progress back to 0. It does not touch ProgressValue, so the previous percentage
        /// text stays until SetProgress runs.
        /// </summary>
        public void Start(string message,CancellationTokenSource source,double max,bool isShow = true )
        {
            _cancelSource = source;
            ProgressMessage = message;
            MaxProgress = max;
            Progress = 0;
            IsShowValue = isShow;
        }
        /// <summary>
        /// MaxProgress is assigned before the division, so the new max is used. Example: progress
        /// 30, max 60 gives "50%"; a max of 0 yields Infinity or NaN.
        /// </summary>
        public void SetProgress(double progress,double max)
        {
            Progress = progress;
            MaxProgress = max;
            // The quotient is not rounded, and Convert.ToString uses the current culture. So
            // progress 1 of max 3 gives a long decimal fraction followed by "%", with the
            // culture's decimal separator.
            ProgressValue = Convert.ToString(progress / _maxProgress * 100) + _unit;
        }
        public ICommand CancelCmd
        {
            get
            {
                return _cancelCmd;
            }
        }
        /// <summary>
        /// The command parameter is ignored. Only the source stored by the latest Start call is
        /// cancelled.
        /// </summary>
        private void Cancel(object o)
        {
            if (_cancelSource != null)
            {
                _cancelSource.Cancel();
            }
        }

        #region IPresentationModel 成员
        /// <summary>
        /// There is nothing to rebuild here, because every view update travels through the property
        /// notifications above.
        /// </summary>
        public override void RefreshView(){}
        #endregion
    }
}
