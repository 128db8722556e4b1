/*
 * View model for one selectable grid row. Its Uri is fixed at construction, the owner supplies the
 * click command, and the selection and enable flags raise change notices when set.
 */
using System.Windows.Input;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// AllSelectGridView 中带选择框的一行，RowUri 标识该行对应的配置组或文件
    /// </summary>
    public class AllSelectRowViewModel : RowBaseViewModel
    {
        private bool _isSelect;
        private bool _isSelectEnable;

        public AllSelectRowViewModel(Uri rowUri)
        {
            RowUri = rowUri;
        }

        /// <summary>行的唯一标识</summary>
        public Uri RowUri { get; private set; }

        /// <summary>行选择框的点击命令，通常为表格的单选命令</summary>
        public ICommand ClickCmd { get; set; }

        public bool IsSelect
        {
            get { return _isSelect; }
            set
            {
                // Notify fires only on a real change, so assigning the current value raises no
                // event.
                if (_isSelect != value)
                {
                    _isSelect = value;
                    Notify("IsSelect");
                }
            }
        }

        public bool IsSelectEnable
        {
            get { return _isSelectEnable; }
            set
            {
                // Same guard as IsSelect: repeated equal assignments stay silent.
                if (_isSelectEnable != value)
                {
                    _isSelectEnable = value;
                    Notify("IsSelectEnable");
                }
            }
        }
    }
}
