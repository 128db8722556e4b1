using System;
using GARDERA.DRALAVIA.ControlLibrary;
using GARDERA.DRALAVIA.EasyConfig;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;
using DataGridBaseViewModel = GARDERA.DRALAVIA.ControlLibrary.DataGridBaseViewModel;

namespace GARDERA.DRALAVIA.ParamConfig
{
    /// <summary>
    /// Cell view model for the date part of a date and time value; the text shown is the date in
    /// the given format.
    /// </summary>
    public class DateEditViewModel : DataGridBaseViewModel
    {
        private DateTime _date;
        private readonly string _format;

        public DateEditViewModel(Uri recordUri, RowDataViewModel row, int column, string format)
            : base(recordUri, row, column)
        {
            _format = format;
            _date = new DateTime(1970, 1, 1);
        }

        /// <summary>
        /// The time of day is dropped; DateChanged is raised only for another day.
        /// </summary>
        public DateTime Date
        {
            get
            {
                return _date;
            }
            set
            {
                if (_date != value.Date)
                {
                    _date = value.Date;
                    Notify("Date");
                    Notify("ContentStr");
                    Notify("ContentWidthUnit");
                    if (DateChanged != null)
                    {
                        DateChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        public string ContentStr
        {
            get { return _date.ToString(_format); }
        }

        /// <summary>
        /// The text searched by the grid, the same as ContentStr.
        /// </summary>
        public string ContentWidthUnit
        {
            get { return ContentStr; }
        }

        public event EventHandler<EventArgs> DateChanged;

        public override void RefreshView()
        {
        }
    }
}
