/*
 * Code-behind for a dialog of upgrade connection parameters. The constructor centers it on its
 * owner, OnSourceInitialized hides the window icon, and CheckValid reports whether every input box
 * is free of errors.
 */
using System;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// UpgradeAdvanceParamView.xaml 的交互逻辑
    /// </summary>
    public partial class UpgradeAdvanceParamView
    {
        public UpgradeAdvanceParamView()
        {
            InitializeComponent();

            this.SetWindowStartLocationCenterOwner();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            // OnSourceInitialized runs once the window's native handle exists, before the window
            // is shown; the icon is hidden here, and base runs afterwards.
            WindowHelper.SetWindowIconVisibility(this, false);

            base.OnSourceInitialized(e);
        }

        /// <summary>
        /// True only when none of the fields reports an error.
        /// </summary>
        public bool CheckValid()
        {
            return
                !userName_tb.IsError &&
                !pwd_tb.IsError &&
                !conntimeout_tb.IsError &&
                !sendtimeout_tb.IsError &&
                !recvtimeout_tb.IsError &&
                !aliveinterval_tb.IsError &&
                !reboottimeout_tb.IsError &&
                !timeoutretry_tb.IsError &&
                !failedretrytimes_tb.IsError &&
                !failedretryinterval_tb.IsError;
        }
    }
}
