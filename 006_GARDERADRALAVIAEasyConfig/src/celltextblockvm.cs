/*
 * View models for grid cells: the base tracks an edited flag, an error flag and the record Uri the
 * cell belongs to, and the text subclass adds the string it shows. Each property setter raises a
 * change notification only when the value really changes.
 */
using System;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 单元格基类
    /// </summary>
    public abstract class CellBaseViewModel : BaseViewModel
    {
        /// <summary>
        /// Backs IsEdited; false until a caller sets it.
        /// </summary>
        private bool _isEdited;

       private bool _isError;

        /// <summary>
        /// 编辑状态
        /// </summary>
        public bool IsEdited
        {
            get
            {
                return _isEdited;
            }
            set
            {
                // Comparing first means setting true twice raises a single "IsEdited"
                // notification.
                if (_isEdited != value)
                {
                    _isEdited = value;
                    Notify("IsEdited");
                }
            }
        }

        /// <summary>
        /// 当前单元格是否是错误单元格
        /// </summary>
        public bool IsError
        {
            get
            {
                return _isError;
            }
            set
            {
                if (_isError != value)
                {
                    _isError = value;
                    Notify("IsError");
                }
            }
        }
        /// <summary>
        /// 业务对象id
        /// </summary>
        public Uri RecordUri
        {
            get;
            // Private setter: the Uri is fixed by the constructor.
            private set;
        }

        protected CellBaseViewModel(Uri recordUri)
        {
            RecordUri = recordUri;
        }


    }

    public class TextBlockBaseViewModel : CellBaseViewModel
    {
        private string _contentStr;

        public string ContentStr
        {
            get
            {
                return _contentStr;
            }
            set
            {
                // Object.Equals handles null on either side, so going from null to "" counts as a
                // change and notifies.
                if (!Object.Equals(_contentStr, value))
                {
                    _contentStr = value;
                    Notify("ContentStr");
                }
            }
        }

        public string ContentWidthUnit
        {
            get
            {
                return _contentStr;
            }
        }

        /// <summary>
        /// Starts with an empty string rather than null.
        /// </summary>
        public TextBlockBaseViewModel(Uri uri)
            : base(uri)
        {
            _contentStr = string.Empty;
        }

        public TextBlockBaseViewModel(string content, Uri uri)
            : base(uri)
        {
            // A null content is kept as null.
            _contentStr = content;
        }

        public override void RefreshView()
        {

        }
    }
}
