/*
 * Adapts a grid-style monitoring page to the BaseRealTime contract: the constructor pairs one
 * GridRealtimeView with its GridRealtimeViewModel, and each override either returns that view or
 * forwards loading, event firing and activation to the view model. RefreshData does nothing here.
 */
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.ZENRIREX.Framework;
using System.Windows.Controls;

namespace GARDERA.DRALAVIA.Realtime
{
    /// <summary>
    /// 监控画面
    /// </summary>
    class GridRealTime : BaseRealTime
    {
        /// <summary>
        /// Both fields are set once in the constructor, so CreatPageControl returns the same view
        /// instance on every call, whatever tabUri is passed.
        /// </summary>
        private readonly GridRealtimeView _gridView;
        private readonly GridRealtimeViewModel _gridViewModel;

		/// <summary>
		/// 创建显示承载控件
		/// </summary>
		/// <param name="tabUri"></param>
		/// <returns></returns>
        public override Control CreatPageControl(Uri tabUri)
        {
            return this._gridView;
        }
		/// <summary>
		/// 界面初始加载
		/// </summary>
		/// <param name="dataGroup"></param>
        public override void LoadGrid(RealtimeDataGroup dataGroup)
        {
            this._gridViewModel.FillDataGridHeader(dataGroup.DataPropertyName);
            this._gridViewModel.FillDataGridContent(dataGroup.DataItemCollection);
        }
        public override void FireEvent()
        {
            this._gridViewModel.FireEvent();
        }
        /// <summary>
        /// 刷新界面数据
        /// </summary>
        public override void RefreshData()
        {
        }
        /// <summary>
        /// 激活界面
        /// </summary>
        public override void ActiveTab(bool isActive)
        {
            this._gridViewModel.Active(isActive);
        }
        public GridRealTime(Uri tabUri)
        {
            this._gridView = new GridRealtimeView();
            // The view model gets the view and the tab address, then becomes the view's
            // DataContext so that the view's bindings resolve against it.
            this._gridViewModel = new GridRealtimeViewModel(this._gridView, tabUri);
            this._gridView.DataContext = this._gridViewModel;
        }
    }
}
