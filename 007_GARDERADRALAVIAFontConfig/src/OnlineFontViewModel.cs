/*
 * Backs the online font configuration view. A FontConfigGridViewModel drives the data grid, while
 * this object exposes read, write and clear commands that act on the device for ConfigUri. Device
 * data is read when the grid model finishes analysis and again on each later refresh. Changes to a
 * row's check state make the write and clear commands re-query CanExecute. It subscribes to
 * DeviceFunction.PropertyChanged on construction and needs FireEvent to unsubscribe.
 */
using System.Collections.Generic;
using System.Windows.Input;
using GARDERA.DRALAVIA.EasyConfig;

namespace GARDERA.DRALAVIA.FontConfig
{
    /// <summary>
    /// 在线字模配置的ViewModel
    /// </summary>
    public class OnlineFontViewModel
    {
        private OnlineFontView _configView;
        private readonly FontConfigGridViewModel _baseViewModel;
        /// <summary>
        /// Stays false until the first RefreshDataGridContent call, so that the first refresh does
        /// not issue a read.
        /// </summary>
        private bool _hasInitialed;

        /// <summary>
        ///读取设备配置数据
        /// </summary>
        public ICommand ReadCommand { get; private set; }

        /// <summary>
        /// 写入设备配置数据
        /// </summary>
        public ICommand WriteCommand { get; private set; }

        /// <summary>
        /// 清除字模数据
        /// </summary>
        public ICommand ClearCommand { get; private set; }

        /// <summary>
        /// 当前配置节点的Uri
        /// </summary>
        public Uri ConfigUri { get; private set; }

        public OnlineFontViewModel(OnlineFontView view, Uri uri)
        {
            _configView = view;
            ConfigUri = uri;
            ReadCommand = new ReadFromDeviceCommand();
            WriteCommand = new WriteToDeviceCommand();
            ClearCommand = new DeleteRecordCommand();
            view.LayoutRoot.DataContext = this;
            _hasInitialed = false;
            _baseViewModel = new FontConfigGridViewModel(view.DataGrid, uri);
            view.DataGrid.DataContext = _baseViewModel;
            _baseViewModel.AnalysisComplete += OnAnalysisComplete;
            // Write and clear are enabled only while some entry is checked. A check change must
            // therefore make bound controls ask CanExecute again.
            _baseViewModel.CheckChanged += (sender, args) =>
                                               {
                                                   (WriteCommand as WriteToDeviceCommand).RaiseCanExecuteChanged();
                                                   (ClearCommand as DeleteRecordCommand).RaiseCanExecuteChanged();
                                               };
            HireEvent();

        }

        /// <summary>
        /// 显示配置数据
        /// </summary>
        /// <param name="contentList"></param>
        public void FillDataGridContent(List<ParameterConfig> contentList)
        {
            _baseViewModel.FillDataGridContent(contentList);
        }

        /// <summary>
        /// 刷新配置数据
        /// </summary>
        public void RefreshDataGridContent()
        {
            // The first call only marks initialization, because the initial read comes from
            // OnAnalysisComplete. Later calls, for example on each reactivation of the tab, read
            // the group from the device again.
            if (_hasInitialed && ReadCommand != null)
            {
                ReadCommand.Execute(ConfigUri);
            }
            _hasInitialed = true;
        }

        public void Save()
        {
            _baseViewModel.Save();
        }

        public void FireEvent()
        {
            DeviceFunction.PropertyChanged -= ParameterConfigChanged;
        }

        public IList<Uri> CheckErrors()
        {
            return _baseViewModel.CheckErrors();
        }

        /// <summary>
        /// 字符配置发生变化
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="arg">The <see cref="ConfigPropertyChangedEventArgs"/> instance containing the event data.</param>
        private void ParameterConfigChanged(object sender, ConfigPropertyChangedEventArgs arg)
        {
            // Forwards only changes to configs under this page's Uri.
            if (ConfigUri.IsBaseOf(arg.ConfigUri))
            {
                _baseViewModel.FontConfigChanged(sender, arg);
            }
        }

        private void OnAnalysisComplete(object sender,System.EventArgs arg)
        {
            // Once the grid model has analysed the data, the device group for this page is read,
            // and ReadFromDeviceCommand shows the waiting shade.
            if(ReadCommand!=null)
            {
                ReadCommand.Execute(ConfigUri);
            }
        }


        /// <summary>
        ///  订阅事件
        /// </summary>
        private void HireEvent()
        {
            DeviceFunction.PropertyChanged += ParameterConfigChanged;
        }

    }
}
