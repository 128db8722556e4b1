/*
 * Dialog window for advanced download settings that opens centred on its owner and hides its icon,
 * and reports through CheckValid whether its input boxes are all valid.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using GARDERA.DRALAVIA.Toolkits;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// MultyDownloadAdvanceView.xaml 的交互逻辑
    /// </summary>
    public partial class MultyDownloadAdvanceView
    {
        public MultyDownloadAdvanceView()
        {
            InitializeComponent();

            this.SetWindowStartLocationCenterOwner();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            WindowHelper.SetWindowIconVisibility(this, false);

            base.OnSourceInitialized(e);
        }

        /// <summary>
        /// True only if none of the nine text boxes (user name, password, the three timeouts,
        /// keep-alive interval, retry count, retry interval, max parallel) reports an error.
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
                !failedretrytimes_tb.IsError &&
                !failedretryinterval_tb.IsError &&
                !maxparall_tb.IsError;
        }
    }
}
