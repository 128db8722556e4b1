/*
 * Opens the pane for a tree node's Uri on the EasyConfig workbench. An open view content whose
 * UriForView matches is brought forward; otherwise the display binding for the Uri creates one and
 * the AvalonDock layout shows it. Nothing happens when the workbench is not an EasyConfigWorkbench
 * or no binding matches.
 */
using System.Linq;
using GARDERA.ZENRIREX.Framework.Presentation;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 由树节点打开视图：该Uri的视图已打开时激活它，否则由显示绑定创建视图（视图在构造时装载其内容）并显示在工作台上
    /// </summary>
    public static class TreeNavigationService
    {
        public static void NavigateTo(Uri uri)
        {
            var workbench = WorkbenchSingleton.Workbench as EasyConfigWorkbench;
            if (workbench == null)
            {
                return;
            }

            // Only AbstractViewContent views carry a Uri, so other views never match.
            IViewContent opened = workbench.ViewContents
                                           .FirstOrDefault(view => view is AbstractViewContent && ((AbstractViewContent)view).UriForView == uri);
            if (opened != null)
            {
                if (opened.WorkbenchWindow != null)
                {
                    opened.WorkbenchWindow.SelectWindow();
                }
                return;
            }

            IDisplayBinding binding = DisplayBindingService.GetBindingByUri(uri);
            if (binding == null)
            {
                return;
            }

            // Each pane loads its content in its constructor.
            IViewContent content = binding.CreateViewContent(uri);

            // With any other layout, the new content is created but not shown.
            var layout = workbench.WorkbenchLayout as AvalonDockLayout;
            if (layout != null)
            {
                layout.ShowView(content);
            }
        }
    }
}
