/*
 * Holds a time cell's text: each change is announced and saved, and then IsError is set from a
 * TimeVerify. The verifier gets a format only through the constructor. The Format property is
 * stored and announced on its own and does not reconfigure the verifier.
 */
using GARDERA.DRALAVIA.EasyConfig;

namespace GARDERA.DRALAVIA.ControlLibrary
{
    public class TimeTextBoxViewModel : DataGridBaseViewModel
    {
        private string _contentStr;

        private TimeVerify _verify;

        private string _format;

        #region 属性

        public string ContentStr
        {
            get { return _contentStr; }
            set {
                if (!Equals(_contentStr, value))
                {
                    _contentStr = value;
                    Notify("ContentStr");
                    Notify("ContentWidthUnit");
                    // Unlike the IP and character cells, Save and the notifications come before
                    // the check here, so IsError is updated last.
                    Save(value);
                    CheckValidate();
                }
            }
        }

        public string Format
        {
            get { return _format; }
            set
            {
                if (_format != value)
                {
                    _format = value;
                    Notify("Format");
                }
            }
        }

        public string ContentWidthUnit
        {
            get { return _contentStr; }
        }

        #endregion

        public TimeTextBoxViewModel(Uri uri, RowDataViewModel row, int column)
            : base(uri, row, column)
        {
            // Passes a null format to the verifier and leaves Format null.
            _verify = new TimeVerify(null);
        }

        public TimeTextBoxViewModel(Uri uri, RowDataViewModel row, int column, string format)
            : base(uri, row, column)
        {
            _verify = new TimeVerify(format);
        }

        private void CheckValidate()
        {
            IsError = !_verify.CheckValidation(ContentStr);
        }

        public override void RefreshView()
        {
        }
    }
}
