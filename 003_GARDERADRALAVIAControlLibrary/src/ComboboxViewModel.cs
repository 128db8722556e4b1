/*
 * Holds a drop-down cell: the list of choices, the selected text and index, and a unit appended to
 * the selected text for display. SelectedValue and SelectedIndex keep separate fields, and each
 * setter calls Save with a string. SetItems replaces the choices in key order and then sets both
 * selectors so they agree.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace GARDERA.DRALAVIA.ControlLibrary
{
    using EasyConfig;
    public class ComboboxViewModel : DataGridBaseViewModel
    {
        //选中值
        private string _selectedValue;
        
        //选中的索引
        private int _selectedIndex;

        //单位
        private string _unitStr;

        #region 属性

        /// <summary>
        /// 选中值
        /// </summary>
        public string SelectedValue
        {
            get { return _selectedValue; }
            set
            {
                // Save receives the text itself; ContentWidthUnit is announced too because it is
                // built from this value.
                if (!Equals(_selectedValue, value))
                {
                    _selectedValue = value;
                    Notify("SelectedValue");
                    Notify("ContentWidthUnit");
                    Save(value);
                }
            }
        }

        /// <summary>
        /// 选中的索引
        /// </summary>
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                // Saves the choice text at the new index, not the index, so the value must be a
                // position inside SelectedItems; e.g. with items "A" and "B", setting 1 saves "B".
                if (!Equals(_selectedIndex, value))
                {
                    _selectedIndex = value;
                    Notify("SelectedIndex");
                    Notify("ContentWidthUnit");
                    Save(SelectedItems[value]);
                }
            }
        }

        /// <summary>
        /// Write-only. ContentWidthUnit joins the selected text and the unit, e.g. "5" and "ms"
        /// give "5ms", and a null unit adds nothing.
        /// </summary>
        public string Unit
        {
            set
            {
                if (_unitStr != value)
                {
                    _unitStr = value;
                    Notify("ContentWidthUnit");
                }
            }
        }

        public string ContentWidthUnit
        {
            get { return _selectedValue + _unitStr; }
        }

        /// <summary>
        /// 下拉可选项
        /// </summary>
        public ObservableCollection<string> SelectedItems
        {
            get;
            set;
        }

        #endregion

        public ComboboxViewModel(Uri uri, RowDataViewModel row, int column)
            : base(uri, row, column)
        {
            // The short constructor starts with nothing selected: empty text, index -1 and no
            // choices.
            _selectedValue = string.Empty;
            _selectedIndex = -1;
            SelectedItems = new ObservableCollection<string>();
        }

        public ComboboxViewModel(Uri uri, RowDataViewModel row, int column,
            string content, string unit, Dictionary<long, string> items)
            : base(uri, row, column)
        {
            _unitStr = unit;
            _selectedValue = content;
            // Choices are taken in the dictionary's enumeration order here, while SetItems sorts
            // them by key.
            SelectedItems = new ObservableCollection<string>(items.Values);
            // If content is not among the items, the index is -1 and the content is kept as given.
            _selectedIndex = SelectedItems.IndexOf(SelectedValue);
            if (_selectedIndex >= 0)
                _selectedValue = SelectedItems[_selectedIndex];
        }

        /// <summary>
        /// 视图刷新
        /// </summary>
        public override void RefreshView()
        {   
        }

        /// <summary>
        /// 设置项
        /// </summary>
        /// <param name="items"></param>
        public void SetItems(Dictionary<long, string> items)
        {
            //排序
            var sortedItem = new SortedDictionary<long, string>(items);
            // Sorting by key means {3:"C", 1:"A"} lists "A" before "C".
            SelectedItems.Clear();
            foreach (var item in sortedItem)
            {
                SelectedItems.Add(item.Value);
            }
            // When the current text is not among the choices, the first choice is selected through
            // both setters, and each setter that sees a change calls Save.
            if (!SelectedItems.Contains(SelectedValue))
            {
                SelectedValue = SelectedItems[0];
                SelectedIndex = 0;
            }
            else
            {
                // Otherwise only the index is aligned with the current text; its setter saves only
                // if the index moved.
                SelectedIndex = SelectedItems.IndexOf(SelectedValue);
            }
        }
    }
}
