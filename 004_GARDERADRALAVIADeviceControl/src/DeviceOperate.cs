using System.Windows.Controls;
using GARDERA.DRALAVIA.EasyConfig;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.DeviceControl
{
    /// <summary>
    /// Tab service for device control; it holds one view and view model made in the constructor.
    /// </summary>
    internal class DeviceOperate : BaseControl
    {
        private readonly DeviceOperateView _operateView;
        private readonly DeviceOperateViewModel _operateViewModel;

        public DeviceOperate(Uri tabUri)
        {
            _operateView = new DeviceOperateView();
            _operateViewModel = new DeviceOperateViewModel(_operateView, tabUri);
        }

        public override Control CreatPageControl(Uri tabUri)
        {
            return _operateView;
        }

        public override void LoadContent(DeviceControlGroup dataGroup)
        {
            _operateViewModel.FillContent(dataGroup);
        }

        public override void FireEvent()
        {
            _operateViewModel.FireEvent();
        }

        /// <summary>
        /// The output states are read by the view model's auto refresher while the tab is active.
        /// </summary>
        public override void RefreshData()
        {
        }

        public override void ActiveTab(bool isActive)
        {
            _operateViewModel.Active(isActive);
        }
    }
}
