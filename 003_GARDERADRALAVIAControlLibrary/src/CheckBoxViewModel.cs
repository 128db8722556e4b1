/*
 * Holds the three-state check value and label of a check box cell, plus the command the view runs
 * on click; changes are only announced to bindings and are never passed to Save.
 */
using System;

namespace GARDERA.DRALAVIA.ControlLibrary
{
    using System.Windows.Input;
    using EasyConfig;

    public class CheckBoxViewModel : DataGridBaseViewModel
    {
        private bool? _isChecked;

        private string _contentStr;

        #region 属性

        /// <summary>
        /// 是否被选中
        /// </summary>
        public bool? IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (!Equals(_isChecked, value))
                {
                    _isChecked = value;
                    Notify("IsChecked");
                }
            }
        }

        public string ContentStr
        {
            get { return _contentStr; }
            set
            {
                if (_contentStr != value)
                {
                    _contentStr = value;
                    Notify("ContentStr");
                }
            }
        }

        public ICommand ClickCmd { get; set; }

        #endregion

        public CheckBoxViewModel(Uri uri, RowDataViewModel row, int column):base(uri, row, column)
        {
            // The short constructor starts checked and leaves ClickCmd null;
            // StateRowViewModel.AddSubRow can assign the command later.
            _isChecked = true;
        }

        public CheckBoxViewModel(bool? ischecked, ICommand cmd, Uri uri, RowDataViewModel row, int column)
            :base(uri,row,column)
        {
            _isChecked = ischecked;
            // The caller's command is stored as given and may be replaced later through the public
            // setter.
            ClickCmd = cmd;
        }

        public override void RefreshView()
        {
        }
    }
}
