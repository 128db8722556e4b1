using System.Collections.Generic;
using System.Windows.Controls;
using GARDERA.DRALAVIA.EasyConfig;

namespace GARDERA.DRALAVIA.Historical
{
    internal abstract class BaseService
    {
        /// <summary>
        /// Protected so that subclasses can record the uri they serve; it is null until a subclass
        /// assigns it.
        /// </summary>
        protected Uri _uri = null;

        /// <summary>
        /// 根据URI创建页面
        /// </summary>
        /// <param name="tabUri"></param>
        /// <returns></returns>
        public abstract Control CreatPageControl(Uri tabUri);

        /// <summary>
        /// 加载表格
        /// </summary>
        /// <param name="dataGroup"></param>
        public abstract string LoadGrid(Uri dataGroup);

        /// <summary>
        /// 加载记录内容
        /// </summary>
        /// <param name="dataGroup"></param>
        public abstract void LoadContent(HistoricDataGroup dataGroup);

        /// <summary>
        /// 操作页面
        /// </summary>
        public abstract void FireEvent();

        /// <summary>
        /// 刷新数据
        /// </summary>
        public abstract void RefreshData();

        public abstract void ActiveTab(bool isActive);

        /// <summary>
        /// 保存当前的数据
        /// </summary>
        public abstract void Save();

        /// <summary>
        /// Returns the uris of entries in error.
        /// </summary>
        public abstract IList<Uri> HasError();

    }
}
