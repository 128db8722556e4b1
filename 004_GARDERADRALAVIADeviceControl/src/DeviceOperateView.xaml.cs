using System.Windows.Controls;

namespace GARDERA.DRALAVIA.DeviceControl
{
    /// <summary>
    /// Page of a device-control tab: the view model adds one group box of buttons to LayoutRoot
    /// for the control commands and one for the digital outputs.
    /// </summary>
    public partial class DeviceOperateView : UserControl
    {
        public DeviceOperateView()
        {
            InitializeComponent();
        }
    }
}
