/*
 * Main workbench window. It exposes its menu, toolbar and docking manager to the
 * EasyConfigWorkbench base, restores the dock layout on load, and saves the layout and opened-file
 * history on close. Files reach the offline configuration service in three ways: a single dropped
 * .eproj or .ecfg file, OpenExternalFile, and WM_COPYDATA messages caught by a window hook that
 * carry edits back from two external tools. Closing is cancelled while the shade is up, when the
 * user declines to disconnect an online device, while any of three external tools runs, or when
 * CloseAllFile returns true. A mouse click away from a focused TextBox first pushes its pending
 * text into the binding.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Xceed.Wpf.AvalonDock;
using Xceed.Wpf.AvalonDock.Layout;
using GARDERA.ZENRIREX.Framework;
using GARDERA.ZENRIREX.Framework.Presentation;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    internal partial class MainWindow : EasyConfigWorkbench, IComponentConnector
    {
        public MainWindow()
        {
            this.InitializeComponent();
            this.DataContext = new MainViewModel();
            SurportMangerService.Initial();
            Loaded += OnLoaded;
            PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
            // Every preview mouse-down on Shadow is marked handled, so clicks are blocked while it
            // covers the window.
            Shadow.PreviewMouseDown += (sender, args) => { args.Handled = true; };
            AllowDrop = true;
            DragEnter += OnDragEnter;
            Drop += OnDrop;
            Title = AdvancedConfigManager.OemConfig.ObtainNewAppName(Properties.Resources.Main_SoftName);
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            var source = PresentationSource.FromVisual(this) as HwndSource;
            if (source != null)
            {
                // The hook needs the window handle, which exists only once the source is
                // initialized, so it is added here rather than in the constructor.
                source.AddHook(WndProc);
            }
        }

        /// <summary>
        /// Only WM_COPYDATA is examined. Token types 1000 and 4000 pass the payload to the
        /// EditFinished method of the character and logic tool services and mark the message
        /// handled; other tokens pass through unhandled. The return value is always zero.
        /// </summary>
        private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // WM_COPYDATA
            if (msg == 0x004A)
            {
                int tokenType;
                byte[] data;
                IPCService.ReceiveCopyData(lParam, out tokenType, out data);
                if (tokenType == 1000)
                {
                    ExternalProcessService.Instance<CharacterExternalProcessService>().EditFinished(data);
                    handled = true;
                }
                else if (tokenType == 4000)
                {
                    ExternalProcessService.Instance<LogicExternalProcessService>().EditFinished(data);
                    handled = true;
                }
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// 拖拽事件
        /// </summary>
        private void OnDragEnter(object sender, DragEventArgs dragEventArgs)
        {
            // Effects start as None, so anything other than exactly one acceptable file shows the
            // no-drop cursor.
            dragEventArgs.Effects = DragDropEffects.None;
            if (dragEventArgs.Data.GetDataPresent(DataFormats.FileDrop, false))
            {
                object data = dragEventArgs.Data.GetData(DataFormats.FileDrop);
                if (data != null)
                {
                    // Check to make sure it's not a directory or multiple files
                    string[] filenames = (string[])data;
                    if ((filenames.Length == 1) && (IsFileAcceptable(filenames[0])))
                    {
                        dragEventArgs.Effects = DragDropEffects.All;
                    }
                }
            }
        }
        /// <summary>
        /// 判断文件是否可打开
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <returns>能否打开</returns>
        public static bool IsFileAcceptable(string filePath)
        {
            try
            {
                string extension = Path.GetExtension(filePath);
                // The comparison is case-sensitive, so ".EPROJ" is rejected; an exception from
                // GetExtension on an invalid path becomes false.
                return extension == ".eproj"
                    || extension == ".ecfg"
                    ;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 拖拽事件
        /// </summary>
        private void OnDrop(object sender, DragEventArgs dragEventArgs)
        {
            // Relies on OnDragEnter having allowed only a single acceptable file, and opens
            // filenames[0].
            object data = dragEventArgs.Data.GetData(DataFormats.FileDrop);
            if (data != null)
            {
                // Get an array with the filenames of all files and folders dragged and dropped onto the WPF Window
                var filenames = (string[])data;

                // Get the first item in the string array; OnDragEnter accepts only one item.
                var firstFilename = filenames[0];
                OfflineConfigService.OpenFile(firstFilename);
            }
        }
        /// <summary>
        /// 加载ui事件处理器
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs arg)
        {
            // 先还原布局
            DockerMangerService.RecoverLayout();
        }
        /// <summary>
        /// 由外部程序打开文件
        /// </summary>
        /// <param name="path">文件路径</param>
        public void OpenExternalFile(string path)
        {
            OfflineConfigService.OpenFile(path);
        }
        public override Menu MainMenu
        {
            get { return mainMenu; }
        }

        public override ToolBar MainToolBar
        {
            get { return mainToolBar; }
        }

        public override DockingManager MainDockingManager
        {
            get { return DockerManager; }
        }
        /// <summary>
        /// 程序布局关闭
        /// </summary>
        private void MainWindow_OnClosing(object sender, CancelEventArgs e)
        {
            // Any edit in a focused TextBox is committed first, so bound values are current before
            // devices and files are checked and closed.
            EndControlEditting<TextBox>(TextBox.TextProperty);
            if (Shadow.Visibility == Visibility.Visible)
            {
                e.Cancel = true;
                return;
            }
            if (OnlineConfigService.HasOnlineDevice)
            {
                bool? result = PromptService.ShowMessageBox(Properties.Resources.Prompt_Info, Properties.Resources.Prompt_BreakConnect, MessageBoxButton.YesNo, MessageImage.Information);
                if (result == true)
                {
                    OnlineConfigService.Disconnect();
                }
                else
                {
                    e.Cancel = true;
                    return;
                }
            }
            if (ExternalProcessService.Instance<LogicExternalProcessService>().IsRunning())
            {
                PromptService.ShowMessageBox(Properties.Resources.Prompt_Warn, Properties.Resources.Prompt_Logic_NotClose,
                    MessageBoxButton.OK, MessageImage.Information);
                e.Cancel = true;
                return;
            }
            if (ExternalProcessService.Instance<CharacterExternalProcessService>().IsRunning())
            {
                PromptService.ShowMessageBox(Properties.Resources.Prompt_Warn, Properties.Resources.Prompt_Character_NotClose,
                    MessageBoxButton.OK, MessageImage.Information);
                e.Cancel = true;
                return;
            }
            if (ExternalProcessService.Instance<DLT645ExternalProcessService>().IsRunning())
            {
                PromptService.ShowMessageBox(Properties.Resources.Prompt_Warn, Properties.Resources.Prompt_DLT645Tool_NotClose,
                   MessageBoxButton.OK, MessageImage.Information);
                e.Cancel = true;
                return;
            }

            if (OfflineConfigService.CloseAllFile())
            {
                e.Cancel = true;
                return;
            }
            // History and layout are saved only when every check above has let the close go ahead.
            AppConfig.SaveAppConfig(new OpenedHistory(OfflineConfigService.RecentFiles, OfflineConfigService.RecentProjects));
            DockerMangerService.SaveLayout();
        }
        /// <summary>
        /// 鼠标事件处理，获取焦点
        /// </summary>
        private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs args)
        {
            // Only acts when a TextBox holds keyboard focus.
            if (!(Keyboard.FocusedElement is TextBox))
            {
                return;
            }
            if (args.OriginalSource is Visual || args.OriginalSource is Visual3D)
            {
                DatePicker newFocusPanel = ((DependencyObject)args.OriginalSource).VisualUpwardSearch<DatePicker>();
                DatePicker originFocusPanel = (Keyboard.FocusedElement as DependencyObject).VisualUpwardSearch<DatePicker>();

                TextBox newFocusTextBox = ((DependencyObject)args.OriginalSource).VisualUpwardSearch<TextBox>();
                // A click inside the focused TextBox itself, or inside the same DatePicker that
                // already holds the focus, keeps editing; any other click commits.
                if (newFocusTextBox == Keyboard.FocusedElement || (newFocusPanel != null && originFocusPanel != null && newFocusPanel == originFocusPanel))
                {
                    return;
                }
            }
            EndControlEditting<TextBox>(TextBox.TextProperty);
        }
        /// <summary>
        /// 执行焦点即将丢失任务,主要是为了实现将失去焦点更新到绑定值而不使用文本框默认的属性
        /// 焦点丢失任务
        /// </summary>
        /// <typeparam name="T">需要执行焦点丢失的控件</typeparam>
        private void EndControlEditting<T>(DependencyProperty property = null) where T : Control
        {
            // Inside a DataGrid the cell edit is committed. Otherwise the binding for property is
            // written to its source and then read back, so the control shows the source's value.
            T control = Keyboard.FocusedElement as T;
            if (control == null)
            {
                return;
            }
            DataGrid gridParent = ((DependencyObject)control).VisualUpwardSearch<DataGrid>();
            if (gridParent != null)
            {
                gridParent.CommitEdit(DataGridEditingUnit.Cell, true);
            }
            else if (property != null)
            {
                //强制失去焦点
                BindingExpression bindingExpression = control.GetBindingExpression(property);
                if (bindingExpression != null)
                {
                    bindingExpression.UpdateSource();
                    bindingExpression.UpdateTarget();
                }
            }
        }
    }
}
