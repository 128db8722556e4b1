/*
 * Places workbench content in an AvalonDock layout. The constructor resets the docking manager to
 * its default layout, then fills anchorables whose ContentId is online, offline, operate or debug
 * with the matching pad control or log view. ShowView wraps each view in a new document window and
 * registers it in the workbench's ViewContents until the window closes. It then puts the window in
 * the first document pane found by a depth-first walk, creating a pane at the root if there is
 * none.
 */
using System.Collections.Generic;
using System.Linq;
using GARDERA.DRALAVIA.EasyConfig.Src.Internal.Pad;
using GARDERA.ZENRIREX.Framework.Presentation;
using Xceed.Wpf.AvalonDock.Layout;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 工作台的AvalonDock布局：把文档视图放进文档窗口，把导航面板和日志视图放进对应ContentId的停靠窗口
    /// </summary>
    public class AvalonDockLayout : IWorkbenchLayout
    {
        private readonly EasyConfigWorkbench _workbench;
        private readonly OnlineConfigNavigationPad _onlinePad = new OnlineConfigNavigationPad();
        private readonly OfflineConfigNavigationPad _offlinePad = new OfflineConfigNavigationPad();
        private OperateView _operateView;
        private DebugView _debugView;

        /// <summary>
        /// Starts from the default layout (navigation panes, documents, log panes) and fills its
        /// panes. A saved layout read when the window is loaded, or a reset, keeps these panes: the
        /// layout serializer carries live contents over by ContentId.
        /// </summary>
        public AvalonDockLayout(EasyConfigWorkbench workbench)
        {
            _workbench = workbench;
            // The reset must come before FillPads, because FillPads walks the layout it produces.
            new DockerLayoutSerializer(_workbench.MainDockingManager).ResetDefault();
            FillPads();
        }

        /// <summary>
        /// 在文档区新开一个文档窗口显示视图
        /// </summary>
        public void ShowView(IViewContent content)
        {
            var window = new AvalonDocumentWindow(this);
            window.ViewContents.Add(content);
            _workbench.ViewContents.Add(content);
            // Removing the view on Closed keeps ViewContents matched to the open windows; the
            // lambda captures this content.
            window.Closed += (sender, args) => _workbench.ViewContents.Remove(content);

            LayoutDocumentPane pane = Descendants(_workbench.MainDockingManager.Layout).OfType<LayoutDocumentPane>().FirstOrDefault();
            if (pane == null)
            {
                pane = new LayoutDocumentPane();
                // With no document pane in the layout, a new one is added to the root panel so the
                // view still has a place.
                _workbench.MainDockingManager.Layout.RootPanel.Children.Add(pane);
            }
            pane.Children.Add(window);
            // Selecting the window brings the new view to the front of its pane.
            window.IsSelected = true;
        }

        /// <summary>
        /// 默认布局中的停靠窗口按ContentId得到其内容
        /// </summary>
        private void FillPads()
        {
            if (_workbench.MainDockingManager.Layout == null)
            {
                return;
            }
            foreach (var anchorable in Descendants(_workbench.MainDockingManager.Layout).OfType<LayoutAnchorable>())
            {
                // Anchorables that already hold content are left alone, so a second pass does not
                // replace them.
                if (anchorable.Content != null)
                {
                    continue;
                }
                switch (anchorable.ContentId)
                {
                    case "online":
                        anchorable.Content = _onlinePad.Control;
                        break;
                    case "offline":
                        anchorable.Content = _offlinePad.Control;
                        break;
                    case "operate":
                        // The log views are created on first need and reused if another anchorable
                        // carries the same ContentId.
                        anchorable.Content = _operateView ?? (_operateView = new OperateView());
                        break;
                    case "debug":
                        anchorable.Content = _debugView ?? (_debugView = new DebugView());
                        break;
                }
            }
        }
    
        private static IEnumerable<ILayoutElement> Descendants(ILayoutContainer container)
        {
            foreach (ILayoutElement child in container.Children)
            {
                // Each element is yielded before its children, so FirstOrDefault returns the first
                // match in depth-first order.
                yield return child;
                var childContainer = child as ILayoutContainer;
                if (childContainer != null)
                {
                    foreach (ILayoutElement descendant in Descendants(childContainer))
                    {
                        yield return descendant;
                    }
                }
            }
        }
    }
}
