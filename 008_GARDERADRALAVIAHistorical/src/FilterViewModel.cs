/*
 * Holds the filter state for the historical record window and builds its filter combo boxes. The
 * date range and the per-property selections live in one FilterInfo. The StartTime and EndTime
 * setters and user picks in the combo boxes update it and raise FilterConditionChanged, while a
 * new RecordCount raises CountPerPageChanged. The owner first calls SetFilterProperty to create
 * one combo per property key, then SetFilterContent to fill each combo and settle its selection.
 * It reads the results back through GetFilterInfo and GetCountPerPage.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.ControlLibrary;
using BaseViewModel = GARDERA.DRALAVIA.ControlLibrary.BaseViewModel;
using GARDERA.DRALAVIA.Historical.Properties;

namespace GARDERA.DRALAVIA.Historical
{
    /// <summary>
    /// 记录过滤器ViewModel
    /// </summary>
    public class FilterViewModel : BaseViewModel
    {
        /// <summary>
        /// The view whose resource dictionary supplies the combo box styles and whose
        /// FilterContainer receives one combo box per filter property.
        /// </summary>
        private readonly ConditionFilter _filterView;
        /// <summary>
        /// 记录窗口每页的数量(key:编号,value:数量)
        /// </summary>
        private Dictionary<string, int> _recordCountDic;
        /// <summary>
        /// 记录窗口每页的数量（如：100）
        /// </summary>
        private string _recordCount;

        /// <summary>
        /// Shared filter state holding the date range and, per property key, the selected value;
        /// GetFilterInfo returns this field.
        /// </summary>
        private FilterInfo _filterInfo;

        /// <summary>
        /// 条件切换事件
        /// </summary>
        public event EventHandler<EventArgs> FilterConditionChanged;

        /// <summary>
        /// 每页显示大小切换
        /// </summary>
        public event EventHandler<EventArgs> CountPerPageChanged;

        /// <summary>
        /// 记录数量集合
        /// </summary>
        public List<string> RecordCountList { get; private set; }
        /// <summary>
        /// 记录数量
        /// </summary>
        public string RecordCount
        {
            get { return _recordCount; }
            set
            {
                // Only a different label raises CountPerPageChanged, so picking the same page size
                // again does nothing.
                if (_recordCount != value)
                {
                    _recordCount = value;
                    Notify("RecordCount");

                    RecordCountChanged();
                }

            }
        }

        public DateTime StartTime
        {
            get { return _filterInfo.StartTime; }
            set
            {
                // Only the calendar day matters: another time on the same day is ignored, and the
                // stored start is moved to 00:00:00.000 of the picked day.
                if (_filterInfo.StartTime.Date != value.Date)
                {
                    var startTime = new DateTime(value.Year, value.Month, value.Day, 0, 0, 0, 0);
                    // A start later than the current end is refused with a message, and nothing is
                    // stored or notified; e.g. with the end at the last moment of day 10, picking
                    // day 11 gives 00:00 of day 11, which is later, so the range stays as it was.
                    if (startTime > _filterInfo.EndTime)
                    {
                        PromptService.ShowMessageBox(Resources.Prompt_Info, Resources.Prompt_StartTimeOverEndTime, MessageBoxButton.OK, MessageImage.Information);
                        return;
                    }
                    _filterInfo.StartTime = startTime;
                    Notify("StartTime");

                    TimeChanged();
                }
            }
        }

        public DateTime EndTime
        {
            get { return _filterInfo.EndTime; }
            set
            {
                if (_filterInfo.EndTime.Date != value.Date)
                {
                    // The end is pushed to the last millisecond of its day, so records from any
                    // time that day fall inside the range, and start and end on the same day give
                    // a full-day span.
                    var endTime = new DateTime(value.Year, value.Month, value.Day, 23, 59, 59, 999);

                    // Mirrors the StartTime check: an end day earlier than the stored start is
                    // refused with the same message and nothing changes.
                    if (endTime < _filterInfo.StartTime)
                    {
                        PromptService.ShowMessageBox(Resources.Prompt_Info, Resources.Prompt_StartTimeOverEndTime, MessageBoxButton.OK, MessageImage.Information);
                        return;
                    }

                    _filterInfo.EndTime = endTime;


                    Notify("EndTime");

                    TimeChanged();
                }
            }
        }

        public bool HasInitialed { get; set; }

        public FilterViewModel(ConditionFilter view)
        {
            _filterView = view;

            DateTime timeNow = DateTime.Today;
            // The initial range covers all of today, from 00:00:00.000 through 23:59:59.999.
            _filterInfo = new FilterInfo()
            {
                StartTime = new DateTime(timeNow.Year, timeNow.Month, timeNow.Day, 0, 0, 0, 0),
                EndTime = new DateTime(timeNow.Year, timeNow.Month, timeNow.Day, 23, 59, 59, 999)
            };
            _filterControls = new Dictionary<string, Control>();
            HasInitialed = false;

            InitialRecordCountList();
        }

        /// <summary>
        /// 初始化记录数量集合
        /// </summary>
        private void InitialRecordCountList()
        {
            RecordCountList = new List<string>() { Resources.RecordCount_1, Resources.RecordCount_2, Resources.RecordCount_3 };
            _recordCountDic = new Dictionary<string, int>() { { Resources.RecordCount_1, 128 }, { Resources.RecordCount_2, 256 }, { Resources.RecordCount_3, 512 } };
            // Assigns the backing field instead of RecordCount, so construction raises no
            // CountPerPageChanged; the first entry maps to 128 in _recordCountDic.
            _recordCount = RecordCountList[0];
        }
        /// <summary>
        /// 记录数量发生变化
        /// </summary>
        private void RecordCountChanged()
        {
            RaiseEvent(CountPerPageChanged);
        }
        /// <summary>
        /// 时间发生变化
        /// </summary>
        private void TimeChanged()
        {
            RaiseEvent(FilterConditionChanged);
        }

        /// <summary>
        /// 属性编号-控件(key:属性编号,value:控件)
        /// </summary>
        private readonly Dictionary<string, Control> _filterControls;

        /// <summary>
        /// 条件值变化响应(ComboBox)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="arg"></param>
        private void OnFilterConditionChanged(object sender, SelectionChangedEventArgs arg)
        {
            var comboBox = sender as ComboBox;
            // A null SelectedValue, as when the selection is cleared, is ignored.
            if (comboBox != null && comboBox.SelectedValue != null)
            {
                // Tag carries the property key set in SetFilterProperty; a combo whose key has no
                // FilterProperties entry yet is ignored.
                var key = comboBox.Tag as string;
                if (key != null && _filterInfo.FilterProperties.ContainsKey(key) && _filterInfo.FilterProperties.ContainsKey(key))
                {
                    // The event fires only when the pick differs from the stored value;
                    // SetFilterContent relies on this by storing its value before setting
                    // SelectedValue.
                    if ((string)comboBox.SelectedValue != _filterInfo.FilterProperties[key].Key)
                    {
                        _filterInfo.FilterProperties[key] = new KeyValuePair<string, bool>((string)comboBox.SelectedValue, false);
                        RaiseEvent(FilterConditionChanged);
                    }
                }
            }
        }

        /// <summary>
        /// 激发事件
        /// </summary>
        /// <param name="handler"></param>
        private void RaiseEvent(EventHandler<EventArgs> handler)
        {
            if (handler != null)
            {
                // Handlers get this view model as sender and null as the EventArgs.
                handler(this, null);
            }
        }

        #region IFilterChange Member

        /// <summary>
        /// 设置过滤器属性
        /// </summary>
        /// <param name="property"></param>
        public void SetFilterProperty(List<string> property)
        {
            // Each key gets its own combo; _filterControls.Add throws on a key already added, so a
            // key can be passed only once.
            foreach (string key in property)
            {
                var filterList = new ComboBox
                {
                    Margin = new Thickness(0, 0, 10, 0),
                    Style = _filterView.Resources["ComboBoxStyle"] as Style,
                    ItemContainerStyle = _filterView.Resources["ComboBoxItemStyle"] as Style,
                    Width = 120,
                    Height = 24,
                    Tag = key
                };
                filterList.SelectionChanged += OnFilterConditionChanged;
                _filterControls.Add(key, filterList);
                _filterView.FilterContainer.Children.Add(filterList);
            }
        }
        /// <summary>
        /// 设置过滤器的内容
        /// </summary>
        /// <param name="property">属性编号</param>
        /// <param name="propertyDetails">属性的值集合</param>
        public void SetFilterContent(string property, List<string> propertyDetails)
        {
            // Keys without a combo created by SetFilterProperty are ignored, so SetFilterProperty
            // must run first.
            if (_filterControls.ContainsKey(property))
            {
                var filterControl = _filterControls[property] as ComboBox;
                if (filterControl != null)
                {
                    filterControl.ItemsSource = propertyDetails;
                    if (_filterInfo.FilterProperties.ContainsKey(property))
                    {
                        // A stored selection missing from the new list is replaced by the first
                        // item, or by an empty string when the list is empty; e.g. a stored "B"
                        // with the new list ["A","C"] becomes "A".
                        if (!propertyDetails.Contains(_filterInfo.FilterProperties[property].Key))
                        {
                            if (propertyDetails.Count > 0)
                            {
                                // The stored value changes before SelectedValue, so the
                                // SelectionChanged that follows finds the two equal and raises no
                                // FilterConditionChanged.
                                _filterInfo.FilterProperties[property] = new KeyValuePair<string, bool>(propertyDetails[0], false);
                                filterControl.SelectedValue = propertyDetails[0];
                            }
                            else
                            {
                                _filterInfo.FilterProperties[property] = new KeyValuePair<string, bool>("", false);
                            }
                        }
                        else
                        {
                            // The stored selection is still offered, so it is only selected again
                            // in the refilled combo.
                            filterControl.SelectedValue = _filterInfo.FilterProperties[property].Key;
                        }
                    }
                    else
                    {
                        // First content for this property: the first item becomes the default
                        // selection, stored before it is selected for the same reason as above.
                        if (propertyDetails.Count > 0)
                        {
                            _filterInfo.FilterProperties.Add(property, new KeyValuePair<string, bool>(propertyDetails[0], false));
                            filterControl.SelectedValue = propertyDetails[0];
                        }
                        else
                        {
                            _filterInfo.FilterProperties.Add(property, new KeyValuePair<string, bool>("", false));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 获取过滤器信息
        /// </summary>
        /// <returns></returns>
        public FilterInfo GetFilterInfo()
        {
            return _filterInfo;
        }

        public int GetCountPerPage()
        {
            // Maps the selected label to its page size, e.g. RecordCount_2 gives 256; a
            // RecordCount value that is not in RecordCountList throws KeyNotFoundException.
            return _recordCountDic[_recordCount];
        }

        #endregion

        public override void RefreshView()
        {

        }
    }
}
