/*
 * Base class for document views of content named by a Uri. It keeps the Uri given at construction
 * and the hosting window, and leaves the control, title, tooltip, loading, saving, disposal and
 * activation handling to subclasses. Only error reporting has a default.
 */
using System.Collections.Generic;
using GARDERA.ZENRIREX.Framework.Presentation;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 显示某个Uri（配置组、设备功能组等）的文档视图的基类
    /// </summary>
    public abstract class AbstractViewContent : IViewContent
    {
        protected AbstractViewContent(Uri uri)
        {
            // The Uri is set only here, and the private setter keeps it fixed for the view's life.
            UriForView = uri;
        }

        /// <summary>视图所显示内容的Uri</summary>
        public Uri UriForView { get; private set; }

        /// <summary>视图所在的窗口；未显示时为null</summary>
        public IWorkbenchWindow WorkbenchWindow { get; set; }

        public abstract object Control { get; }

        public abstract string Title { get; }

        public abstract string InfoTip { get; }

        /// <summary>装载uri的内容</summary>
        public abstract void Load(Uri uri);

        /// <summary>保存视图中的编辑；uri为null时保存到原处</summary>
        public abstract void Save(Uri uri);

        public abstract void Dispose();

        /// <summary>视图中有错误的参数的Uri；没有时为空列表</summary>
        public virtual IList<Uri> HasError()
        {
            // A new list is built on each call, so a caller that adds to it changes no other
            // result.
            return new List<Uri>();
        }

        /// <summary>视图所在的窗口的选中状态改变</summary>
        public abstract void ActiveChanged(bool oldValue, bool newValue);

        /// <summary>视图被激活或失去激活</summary>
        public abstract void Actived(bool isActive);
    }
}
