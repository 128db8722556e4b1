/*
 * Abstract main window: a subclass supplies the menu, toolbar and docking manager, and this base
 * fills the menu and toolbar from two add-in tree paths. It also keeps the open document views and
 * the layout that shows them.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using GARDERA.ZENRIREX.Framework.Presentation;
using Xceed.Wpf.AvalonDock;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// EasyConfig的工作台：主窗口，其主菜单和工具栏由插件树生成，文档视图和导航面板停靠在DockingManager中
    /// </summary>
    public abstract class EasyConfigWorkbench : Window, IWorkbench
    {
        /// <summary>插件树中主菜单的路径</summary>
        public const string MainMenuPath = "/Workbench/MainMenu";

        /// <summary>插件树中工具栏的路径</summary>
        public const string ToolBarPath = "/Workbench/ToolBar";

        protected EasyConfigWorkbench()
        {
            ViewContents = new List<IViewContent>();
            // The menus are built on Loaded rather than here. This base constructor runs before
            // the subclass constructor body, so the subclass's controls behind MainMenu and
            // MainToolBar do not exist yet.
            Loaded += (sender, args) => RefreshMenu();
        }

        public abstract Menu MainMenu { get; }

        public abstract ToolBar MainToolBar { get; }

        public abstract DockingManager MainDockingManager { get; }

        /// <summary>显示视图和面板的布局</summary>
        public IWorkbenchLayout WorkbenchLayout { get; set; }

        /// <summary>当前打开的文档视图</summary>
        public List<IViewContent> ViewContents { get; private set; }

        /// <summary>
        /// 按插件树重新生成主菜单和工具栏（插件被加载或移除之后）
        /// </summary>
        public void RefreshMenu()
        {
            MainMenu.ItemsSource = MenuService.CreateMenuItems(this, this, MainMenuPath, null, true);
            MainToolBar.ItemsSource = MenuService.CreateMenuItems(this, this, ToolBarPath, null, true);
        }
    }
}
