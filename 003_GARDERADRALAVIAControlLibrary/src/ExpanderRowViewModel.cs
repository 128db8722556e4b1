/*
 * A row that expands or collapses its sub rows on a double click, or on two single clicks close
 * together. The gap between clicks is timed with a dispatcher timer whose ticks add one to a
 * counter. Both commands toggle IsExpand only while IsSubRowValid is true and only if sub rows
 * exist. Both also stop the timer and clear the counter after toggling.
 */
using System;
using System.Windows.Threading;

namespace GARDERA.DRALAVIA.ControlLibrary
{
    using EasyConfig;

    public class ExpanderRowViewModel : RowDataViewModel
    {
        private readonly DispatcherTimer _timer;

        private int _count;

        private readonly int _interval;

        private bool _isSubRowValid;

        public ExpanderRowViewModel(Uri uri, RowDataViewModel parent)
            : base(uri, parent)
        {
            // Ticks are requested every millisecond; SingleClick compares the number of ticks, not
            // elapsed time, with an _interval of 60.
            _timer = new DispatcherTimer {Interval = TimeSpan.FromMilliseconds(1)};
            _timer.Tick += TimerOnTick;
            _count = 0;
            _interval = 60; 
            _isSubRowValid = true;
            DoubleClickCommand = new DelegateCommand(DoubleClick);
            SingleClickCommand = new DelegateCommand(SingleClick);
        }

        public bool IsSubRowValid
        {
            get { return _isSubRowValid; }
            set
            {
                if (_isSubRowValid != value)
                {
                    _isSubRowValid = value;
                    Notify("IsSubRowValid");
                    // Marking sub rows invalid collapses the row and marking them valid expands
                    // it; the base IsExpand setter still keeps the row collapsed while CanVisible
                    // is false.
                    if (!_isSubRowValid)
                    {
                        IsExpand = false;
                    }
                    else
                    {
                        IsExpand = true;
                    }
                }
            }
        }

        private void DoubleClick(object o)
        {
            if (_isSubRowValid)
            {
                if (SubRowDataViewModels.Count > 0)
                {
                    IsExpand = !IsExpand;
                }
                _timer.Stop();
                _count = 0;
            }
        }

        private void SingleClick(object o)
        {   
            if (_isSubRowValid)
            {
                // Example: the first click finds a count of 0 and starts the timer. A second click
                // after 30 ticks toggles the row. A second click after 80 ticks only resets the
                // count while the timer keeps running, so it acts as a new first click.
                if (_count > 0)
                {
                    if (_count <= _interval)
                    {
                        if (SubRowDataViewModels.Count > 0)
                        {
                            IsExpand = !IsExpand;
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
        }

        private void TimerOnTick(object sender, EventArgs eventArgs)
        {
            _count ++;
        }
    }
}
