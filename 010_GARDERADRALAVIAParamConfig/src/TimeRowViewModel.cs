using System;
using System.Linq;
using GARDERA.DRALAVIA.ControlLibrary;
using GARDERA.DRALAVIA.EasyConfig;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;
using DataGridBaseViewModel = GARDERA.DRALAVIA.ControlLibrary.DataGridBaseViewModel;

namespace GARDERA.DRALAVIA.ParamConfig
{
    /// <summary>
    /// Row of a date and time struct config: cell 1 shows the whole value in Format, and two
    /// sub-rows edit the date and the time. An edit in either sub-row is joined with the other
    /// part and saved to the config.
    /// </summary>
    public class TimeRowViewModel : ExpanderRowViewModel
    {
        /// <summary>
        /// Set while SetValue fills the editors, so their change events do not save back.
        /// </summary>
        private bool _isSettingValue;

        public TimeRowViewModel(Uri uri, RowDataViewModel parent)
            : base(uri, parent)
        {
        }

        /// <summary>
        /// Format of the whole value, date part first, e.g. "yyyy/MM/dd HH:mm:ss".
        /// </summary>
        public string Format { get; set; }

        public void AddSubRow(RowDataViewModel row)
        {
            if (row != null)
            {
                if (row.CellCollection.Count >= 2)
                {
                    var dateCell = row.CellCollection[1] as DateEditViewModel;
                    if (dateCell != null)
                    {
                        dateCell.DateChanged += OnEditorChanged;
                    }
                    var timeCell = row.CellCollection[1] as TimeEditViewModel;
                    if (timeCell != null)
                    {
                        timeCell.DateTimeChanged += OnEditorChanged;
                    }
                }
                SubRowDataViewModels.Add(row);
            }
        }

        /// <summary>
        /// True when a cell of this row or of its date and time sub-rows is in error.
        /// </summary>
        public bool GetIsError()
        {
            return CellCollection.Any(cell => cell.IsError)
                   || SubRowDataViewModels.Any(row => row.CellCollection.Any(cell => cell.IsError));
        }

        /// <summary>
        /// Shows a value of the config in cell 1 and in both editors. A value that is not a date
        /// and time leaves the row unchanged.
        /// </summary>
        public void SetValue(string value)
        {
            DateTime dateTime;
            if (!DateTime.TryParse(value, out dateTime))
            {
                return;
            }

            _isSettingValue = true;
            try
            {
                DateEditViewModel dateCell = FindEditor<DateEditViewModel>();
                if (dateCell != null)
                {
                    dateCell.Date = dateTime.Date;
                }
                TimeEditViewModel timeCell = FindEditor<TimeEditViewModel>();
                if (timeCell != null)
                {
                    timeCell.ContentStr = dateTime.ToString(timeCell.Format);
                }
            }
            finally
            {
                _isSettingValue = false;
            }
            ShowValue(dateTime);
        }

        private T FindEditor<T>() where T : DataGridBaseViewModel
        {
            return SubRowDataViewModels.Where(row => row.CellCollection.Count >= 2)
                                       .Select(row => row.CellCollection[1] as T)
                                       .FirstOrDefault(cell => cell != null);
        }

        private void ShowValue(DateTime dateTime)
        {
            var valueCell = CellCollection.Count >= 2 ? CellCollection[1] as TextBlockViewModel : null;
            if (valueCell != null)
            {
                valueCell.ContentStr = dateTime.ToString(Format);
            }
        }

        /// <summary>
        /// Joins the edited date with the edited time and saves the result to the config.
        /// </summary>
        private void OnEditorChanged(object sender, EventArgs e)
        {
            if (_isSettingValue)
            {
                return;
            }

            DateEditViewModel dateCell = FindEditor<DateEditViewModel>();
            TimeEditViewModel timeCell = FindEditor<TimeEditViewModel>();
            DateTime dateTime = dateCell != null ? dateCell.Date : DateTime.Today;
            DateTime time;
            if (timeCell != null && DateTime.TryParse(timeCell.ContentStr, out time))
            {
                dateTime = dateTime.Date + time.TimeOfDay;
            }

            ShowValue(dateTime);
            string value = dateTime.ToString(Format);
            ParameterConfig config = null;
            if (RecordUri.HostKind == Uri.UriHostKind.ConfigFile)
            {
                config = OfflineConfigService.GetConfigData(RecordUri);
            }
            else if (RecordUri.HostKind == Uri.UriHostKind.OnlineDevice)
            {
                config = OnlineConfigService.GetConfigData(RecordUri);
            }
            if (config != null)
            {
                config.Value = value;
            }
        }
    }
}
