/*
 * Holds a cell shown as a link: its text, an optional unit for display and a click command. By
 * default the command opens a LinkFrmView dialog for the cell's RecordUri, read-only when
 * requested. A caller may supply its own action instead.
 */
using System;

namespace GARDERA.DRALAVIA.ControlLibrary
{
    using EasyConfig;

    public class LinkViewModel : DataGridBaseViewModel
    {
        //值
        private string _contentStr;

        private bool _isReadOnly;

        private string _unitStr;

        #region 属性

        public DelegateCommand ClickCommand { get; private set; }

        public string ContentStr
        {
            get { return _contentStr; }
            set
            {
                // The static Equals accepts null on either side; each new text is announced and
                // handed to Save.
                if (!Equals(_contentStr, value))
                {
                    _contentStr = value;
                    Notify("ContentStr");
                    Save(value);
                }
            }
        }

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
            // Joins text and unit, e.g. "3" and "s" give "3s"; a null unit adds nothing.
            get { return _contentStr + _unitStr; }
        }

        #endregion

        public LinkViewModel(Uri uri, RowDataViewModel row, int column, bool isreadonly = false)
            : base(uri, row, column)
        {
            _contentStr = string.Empty;
            _isReadOnly = isreadonly;
            ClickCommand = new DelegateCommand(Click);
        }

        public LinkViewModel(Uri uri, RowDataViewModel row, int column, Action<object> linkCommand, bool isReadOnly = false)
            : this(uri, row, column, isReadOnly)
        {
            // Replaces the default command made by the chained constructor, so this command no
            // longer calls Click.
            ClickCommand = new DelegateCommand(linkCommand);
        }

        public override void RefreshView()
        {
        }

        /// <summary>
        /// 按钮点击
        /// </summary>
        /// <param name="o"></param>
        protected virtual void Click(object o)
        {
            // ShowDialog blocks until the dialog closes, and the read-only flag from the
            // constructor is passed on. Subclasses can override this method to change what the
            // default command does.
            LinkFrmView linkform = new LinkFrmView(RecordUri, _isReadOnly);
            linkform.ShowDialog();
        }
    }
}
