/*
 * Edits a batch download settings object in a dialog. The constructor copies each setting into a
 * bindable string or bool, dividing the timeout and interval values by 1000, and then becomes the
 * window's DataContext. Confirm parses the text back, multiplies those values by 1000, writes them
 * into the same settings object and closes with a true result. Cancel closes with false and writes
 * nothing, and the window's CheckValid decides whether Confirm is enabled.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    public class MultyDownloadAdvanceViewModel : DialogBaseViewModel
    {
        private MultyDownloadAdvanceView _win = null;
        /// <summary>
        /// Confirm writes into this object in place, so the caller's object receives the edits;
        /// Cancel leaves it untouched.
        /// </summary>
        private GARDERA.DRALAVIA.BatchMultyDownload.BatchMultyCommSetting _downloadSettings = null;

        public string UserName { get; set; }
        public string Password { get; set; }
        public string ConnTimeout { get; set; }
        public string PublishTimeout { get; set; }
        public string RecvTimeout { get; set; }
        public string KeepaliveInterval { get; set; }
        public string SingleParamMaxRetryNum { get; set; }
        public string IntervalAfterParamFailed { get; set; }
        public bool IsTls { get; set; }
        public string MaxDegreeOfParallelism { get; set; }

        public MultyDownloadAdvanceViewModel(MultyDownloadAdvanceView window, GARDERA.DRALAVIA.BatchMultyDownload.BatchMultyCommSetting settings)
        {
            _win = window;
            _downloadSettings = settings;

            UserName = settings.UserName;
            Password = settings.Password;
            ConnTimeout = (settings.ConnectionTimeout / 1000).ToString();
            PublishTimeout = (settings.PublishTimeout / 1000).ToString();
            RecvTimeout = (settings.ReceiveTimeout / 1000).ToString();
            KeepaliveInterval = (settings.KeepAlivePeriod / 1000).ToString();
            SingleParamMaxRetryNum = settings.SingleParamMaxRetryNum.ToString();
            IntervalAfterParamFailed = (settings.IntervalAfterParamFailed / 1000).ToString();
            IsTls = settings.SslEnabled;
            MaxDegreeOfParallelism = settings.MaxDegreeOfParallelism.ToString();

            // Assigned only after all properties are filled: they raise no change notification, so
            // bindings must first read them once they already hold the copied values.
            _win.DataContext = this;
        }

        /// <summary>
        /// Example: ConnTimeout "30" becomes 30000. int.Parse throws on text that is not a whole
        /// number or is out of range, and fields written before the failing one stay written, so
        /// this relies on CheckValid having accepted every field.
        /// </summary>
        protected override void Confirm(object o)
        {
            _downloadSettings.UserName = UserName;
            _downloadSettings.Password = Password;
            _downloadSettings.ConnectionTimeout = int.Parse(ConnTimeout) * 1000;
            _downloadSettings.PublishTimeout = int.Parse(PublishTimeout) * 1000;
            _downloadSettings.ReceiveTimeout = int.Parse(RecvTimeout) * 1000;
            _downloadSettings.KeepAlivePeriod = int.Parse(KeepaliveInterval) * 1000;
            _downloadSettings.SingleParamMaxRetryNum = int.Parse(SingleParamMaxRetryNum);
            _downloadSettings.IntervalAfterParamFailed = int.Parse(IntervalAfterParamFailed) * 1000;
            _downloadSettings.SslEnabled = IsTls;
            _downloadSettings.MaxDegreeOfParallelism = int.Parse(MaxDegreeOfParallelism);

            _win.DialogResult = true;
            _win.Close();
        }

        protected override void Cancel(object o)
        {
            _win.DialogResult = false;
            _win.Close();
        }

        protected override bool CanConfirmExcute(object o)
        {
            return _win.CheckValid();
        }
    }
}
