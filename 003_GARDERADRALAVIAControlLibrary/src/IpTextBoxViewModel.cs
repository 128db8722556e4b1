/*
 * Holds the text of an IP address cell. Each new value is checked with an IpVerify, the outcome
 * goes into IsError, and then the change is announced and passed to Save. Format is only stored
 * and announced for the view; the verifier never receives it.
 */
using GARDERA.DRALAVIA.EasyConfig;

namespace GARDERA.DRALAVIA.ControlLibrary
{
    public class IpTextBoxViewModel : DataGridBaseViewModel
    {
        private string _contentStr;

        private string _format;

        private IpVerify _verify;

        #region 属性

        public string ContentStr
        {
            get { return _contentStr; }
            set
            {
                // Validation runs before the notifications so bindings see the updated IsError,
                // and Save is called even when the address fails the check.
                if (!Equals(_contentStr, value))
                {
                    _contentStr = value;
                    CheckValidate();
                    Notify("ContentStr");
                    Notify("ContentWidthUnit");
                    Save(value);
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

        public IpTextBoxViewModel(Uri uri, RowDataViewModel row, int column)
            : base(uri, row, column)
        {
            // This constructor leaves Format null.
            _verify = new IpVerify();
        }

        public IpTextBoxViewModel(Uri uri, RowDataViewModel row, int column, string format)
            : base(uri, row, column)
        {
            _format = format;
            _verify = new IpVerify();
        }

        private void CheckValidate()
        {
            // The verifier gets the untrimmed text.
            IsError = !_verify.CheckValidation(ContentStr);
        }

        public override void RefreshView()
        {
        }

    }
}
