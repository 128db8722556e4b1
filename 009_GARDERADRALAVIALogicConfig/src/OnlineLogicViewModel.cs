/*
 * Drives the online logic page. It owns a LogicConfigGridViewModel, set as the grid's DataContext,
 * plus read, write and delete commands that all take ConfigUri. When the grid model raises
 * AnalysisComplete, the read command runs; CheckChanged makes the write and delete commands raise
 * CanExecuteChanged. The constructor subscribes to the static DeviceFunction.PropertyChanged event
 * and FireEvent unsubscribes, so FireEvent must be called when the page closes or the handler
 * stays attached.
 */
using System.Collections.Generic;
using System.Windows.Input;
using GARDERA.DRALAVIA.EasyConfig;
using System;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.LogicConfig
{
    /// <summary>
    /// OnlineConfig中的各个子设备的事件绑定。订阅的事件和最终的树的根节点上发出的事件一致
    /// </summary>
    public class OnlineLogicViewModel
    {
        #region Private members
        private OnlineLogicView _configView;
        private readonly LogicConfigGridViewModel _baseViewModel;
        private bool _hasInitialed;
        #endregion

        public ICommand ReadCommand { get; private set; }
        public ICommand WriteCommand { get; private set; }
        public ICommand DeleteCommand { get; private set; }
        public Uri ConfigUri { get; private set; }

        public OnlineLogicViewModel(OnlineLogicView view, Uri uri)
        {
            _configView = view;
            ConfigUri = uri;
            ReadCommand = new ReadFromDeviceCommand();
            WriteCommand = new WriteToDeviceCommand();
            DeleteCommand = new DeleteRecordCommand();
            _hasInitialed = false;
            // The grid model gets the view's DataGrid and becomes its DataContext, so the grid
            // binds to it rather than to this class.
            _baseViewModel = new LogicConfigGridViewModel(view.DataGrid, uri);
            view.DataGrid.DataContext = _baseViewModel;
            _baseViewModel.AnalysisComplete += OnAnalysisComplete;
            _baseViewModel.CheckChanged += (sender, args) =>
            {
                (WriteCommand as WriteToDeviceCommand).RaiseCanExecuteChanged();
                (DeleteCommand as DeleteRecordCommand).RaiseCanExecuteChanged();
            };

            HireEvent();
        }

        /// <summary>
        /// 填充DataGrid的内容
        /// </summary>
        /// <param name="contentList"></param>
        public void FillDataGridContent(List<ParameterConfig> contentList)
        {
            _baseViewModel.FillDataGridContent(contentList);
        }

        /// <summary>
        /// 重新读取参数
        /// </summary>
        public void RefreshDataGridContent()
        {
            // _hasInitialed is set only by this method, not by a fill, so even a refresh before
            // the first fill counts as the first call and skips the read.
            if (_hasInitialed && ReadCommand != null)
            {
                ReadCommand.Execute(ConfigUri);
            }

            //第一次调用时不重复读取（数据加载完成后已读取一次）
            //之后其它界面切换回来时，才会重新读取
            _hasInitialed = true;
        }

        /// <summary>
        /// 保存修正, 清除各行的编辑状态
        /// </summary>
        public void Save()
        {
            _baseViewModel.Save();
        }

        /// <summary>
        /// 业务结束，注销事件绑定
        /// </summary>
        public void FireEvent()
        {
            // Must mirror HireEvent; while subscribed, the static event keeps a reference to this
            // instance and keeps delivering changes to it.
            DeviceFunction.PropertyChanged -= LogicConfigChanged;
        }

        /// <summary>
        /// 保存时，检查配置的错误，如果有错误，就提示不能保存
        /// </summary>
        /// <returns>返回错误项的Uri列表</returns>
        public IList<Uri> CheckErrors()
        {
            return _baseViewModel.CheckErrors();
        }

        /// <summary>
        /// 配置项属性发生改变，事件的响应
        /// </summary>
        private void LogicConfigChanged(object sender, ConfigPropertyChangedEventArgs arg)
        {
            // IsBaseOf limits handling to changes at or under this page's Uri, since the static
            // event carries changes for every Uri.
            if (ConfigUri.IsBaseOf(arg.ConfigUri))
            {
                _baseViewModel.LogicConfigChanged(sender, arg);
            }
            //不是自己关注的事件，不需要处理
        }

        /// <summary>
        /// 参数读取获取完毕
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="arg"></param>
        private void OnAnalysisComplete(object sender, EventArgs arg)
        {
            // AnalysisComplete can arrive on a thread-pool thread, so the read can start from that
            // thread rather than the UI thread.
            if (ReadCommand!=null)
            {
                ReadCommand.Execute(ConfigUri);
            }
        }

        private void HireEvent()
        {
            DeviceFunction.PropertyChanged += LogicConfigChanged;
        }
    }
}
