/*
 * Holds read-only text for a grid cell; changes are only announced to bindings, with no validation
 * and no Save. ContentWidthUnit repeats ContentStr, so this cell offers the same display property
 * as the cells that carry a unit.
 */
using System;

namespace GARDERA.DRALAVIA.ControlLibrary
{
    using EasyConfig;
    /// <summary>
    /// 静态文本框
    /// </summary>
    public class TextBlockViewModel : DataGridBaseViewModel
    {
        private string _contentStr;

        #region 属性

        public string ContentStr
        {
            get { return _contentStr; }
            set
            {
                if (!Equals(_contentStr, value))
                {
                    _contentStr = value;
                    Notify("ContentStr");
                    Notify("ContentWidthUnit");
                }
            }
        }

        public string ContentWidthUnit
        {
            get { return _contentStr; }
        }

        #endregion

        public TextBlockViewModel(Uri uri, RowDataViewModel row, int column)
            : base(uri, row, column)
        {
            _contentStr = string.Empty;
        }

        public TextBlockViewModel(string content, Uri uri, RowDataViewModel row, int column)
            : base(uri, row, column)
        {
            // Sets the initial text directly, without a notification.
            _contentStr = content;
        }

        public override void RefreshView()
        {
        }
    }
}
