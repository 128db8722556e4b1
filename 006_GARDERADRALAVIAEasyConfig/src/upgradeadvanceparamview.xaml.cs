/*
 * View model for a dialog that edits advanced upgrade settings. The constructor copies values from
 * an UpgradingSettings object into editable string and bool properties, turning milliseconds into
 * whole seconds, and sets itself as the window's DataContext. Confirm parses the values,
 * multiplies time fields by 1000, writes them back into the same settings object, and closes the
 * window with DialogResult true. Cancel closes it with false and writes nothing. Whether Confirm
 * can run is decided by the window's CheckValid.
 */
using System.Windows;
using System.Windows.Controls;
using GARDERA.DRALAVIA.RemoteUpgrading;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public class UpgradeAdvanceParamViewModel : DialogBaseViewModel
    {
        private UpgradeAdvanceParamView _win = null;
        /// <summary>
        /// This is the caller's settings object; Confirm writes into it directly, so nothing
        /// changes unless Confirm runs.
        /// </summary>
        private UpgradingSettings _upgradingSettings = null;

        public string UserName { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// Timeouts and intervals are held as text in whole seconds for editing in the window.
        /// </summary>
        public string ConnTimeout { get; set; }
        public string PublishTimeout { get; set; }
        public string RecvTimeout { get; set; }
        public string KeepaliveInterval { get; set; }

        public string RebootTimeout { get; set; }
        public string TimeoutRetry { get; set; }
        public string UpgradeFiledRetry { get; set; }
        public string UpgradeFiledInterval { get; set; }

        public bool IsTls { get; set; }

        public UpgradeAdvanceParamViewModel(UpgradeAdvanceParamView window, UpgradingSettings settings)
        {
            _win = window;
            _upgradingSettings = settings;

            this.UserName = settings.CommSettings.UserName;
            this.Password = settings.CommSettings.Password;

            // The settings store milliseconds; integer division truncates, so 2500 ms shows as "2"
            // and is written back as 2000 on Confirm.
            this.ConnTimeout = (settings.CommSettings.ConnectionTimeout / 1000).ToString();
            this.PublishTimeout = (settings.CommSettings.PublishTimeout / 1000).ToString();
            this.RecvTimeout = (settings.CommSettings.ReceiveTimeout / 1000).ToString();
            this.KeepaliveInterval = (settings.CommSettings.KeepAlivePeriod / 1000).ToString();

            this.RebootTimeout = (settings.RebootTimeout / 1000).ToString();
            this.TimeoutRetry = settings.TimeoutRetryTimes.ToString();
            this.UpgradeFiledRetry = settings.UpgradingFailedRetryTimes.ToString();
            this.UpgradeFiledInterval = (settings.UpgradingFailedRetryInterval / 1000).ToString();

            this.IsTls = settings.CommSettings.SslEnabled;

            // Bindings in the window resolve against this instance.
            _win.DataContext = this;
        }

        protected override void Confirm(object o)
        {
            this._upgradingSettings.CommSettings.UserName = this.UserName;
            this._upgradingSettings.CommSettings.Password = this.Password;

            // int.Parse throws on text that is not an integer, so Confirm relies on the CheckValid
            // gate; seconds are multiplied back to milliseconds, for example 30 becomes 30000.
            this._upgradingSettings.CommSettings.ConnectionTimeout = (int.Parse(this.ConnTimeout) * 1000);
            this._upgradingSettings.CommSettings.PublishTimeout = (int.Parse(this.PublishTimeout) * 1000);
            this._upgradingSettings.CommSettings.ReceiveTimeout = (int.Parse(this.RecvTimeout) * 1000);
            this._upgradingSettings.CommSettings.KeepAlivePeriod = (int.Parse(this.KeepaliveInterval) * 1000);

            this._upgradingSettings.RebootTimeout = (int.Parse(this.RebootTimeout) * 1000);
            // Retry counts are copied as plain numbers, with no unit conversion.
            this._upgradingSettings.TimeoutRetryTimes = int.Parse(this.TimeoutRetry);
            this._upgradingSettings.UpgradingFailedRetryTimes = int.Parse(this.UpgradeFiledRetry);
            this._upgradingSettings.UpgradingFailedRetryInterval = (int.Parse(this.UpgradeFiledInterval) * 1000);

            this._upgradingSettings.CommSettings.SslEnabled = this.IsTls;

            // A DialogResult of true reports acceptance to the code that opened the dialog.
            _win.DialogResult = true;
            _win.Close();
        }

        protected override void Cancel(object o)
        {
            _win.DialogResult = false;
            _win.Close();
        }

        /// <summary>
        /// The Confirm command is enabled only while the window's CheckValid returns true.
        /// </summary>
        protected override bool CanConfirmExcute(object o)
        {
            return _win.CheckValid();
        }
    }
}
