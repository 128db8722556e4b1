/*
 * Batch reads DLT645 ids: the user imports a list of numeric ids from an Excel sheet, starts a
 * background read against a host and port, then exports the collected result strings to Excel or
 * saves a blank id template. _ids and _res are shared between the UI handlers and the worker
 * thread, and _running counts reads in progress so that export waits until they finish.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using GARDERA.ZENRIREX.Framework;
using GARDERA.DRALAVIA.Toolkits.Interface;
using GARDERA.ZENRIREX.Framework.Presentation;
using System.Windows.Threading;

namespace GARDERA.DRALAVIA.EasyConfig.Src.UI.View.Dialog.DLT645
{
    /// <summary>
    /// BatchRead645.xaml 的交互逻辑
    /// </summary>
    public partial class BatchRead645 : Window
    {
        private DLT645BatchReader _reader;
        private List<ulong> _ids = new List<ulong>();
        private List<string> _res;
        /// <summary>
        /// Changed only through Interlocked; it is above zero while at least one background read is
        /// still running.
        /// </summary>
        private int _running;
        public BatchRead645()
        {
            InitializeComponent();
            // Owned by the main window so the dialog stays above it.
            Owner = WorkbenchSingleton.MainWindow;
            _res = new List<string>();
            addr.Text = "192.168.0.127";
            port.Text = "20003";
        }
        protected override void OnSourceInitialized(EventArgs e)
        {
            WindowHelper.SetWindowIconVisibility(this, false);
            base.OnSourceInitialized(e);
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Cleared before the dialog opens, so a cancelled or failed import leaves no ids from
            // an earlier import.
            _ids = new List<ulong>();
            var dialog = new Microsoft.Win32.OpenFileDialog { Filter = "Excel 工作簿(*.xls,*.xlsx)|*.xls;*.xlsx" };
            string error = string.Empty;
            if (dialog.ShowDialog() == true)
            {
                var res = BusinessInstanceCreator.Instance<IAddrListService>().GetAddressList(dialog.FileName, "Template", out error);
                if (res == null)
                {
                    return;
                }
                // Any non-numeric or empty cell rejects the whole import.
                ulong id;
                if (res.Any(o => !ulong.TryParse(o, out id)))
                {
                    PromptService.ShowMessageBox(Properties.Resources.Prompt_Warn, "导入失败", MessageBoxButton.OK, MessageImage.Warn);
                    return;
                }
                // Every value already passed TryParse above, so Parse cannot throw here.
                _ids = res.Select(o => ulong.Parse(o)).ToList();
                PromptService.ShowMessageBox(Properties.Resources.Prompt_Info, "导入成功", MessageBoxButton.OK, MessageImage.Information);
            }
        }
        private void Confirm_Click(object sender, RoutedEventArgs e)
        {
            // Each run gets a new result list; a later run replaces _res, so export sees only the
            // latest run's results.
            _res = new List<string>();
            string addr = this.addr.Text.ToString();
            // An empty or non-numeric port is reported before any reading starts.
            int port;
            if (!int.TryParse(this.port.Text.ToString(), out port))
            {
                PromptService.ShowMessageBox(Properties.Resources.Prompt_Warn, "端口无效", MessageBoxButton.OK, MessageImage.Warn);
                return;
            }
            _reader = new DLT645BatchReader(addr, port);
            _reader.Ids = _ids;
            // Both logs receive the same timestamp for a given packet.
            _reader.PacketsTransferred += (s, a) =>
            {
                var now = DateTime.Now;
                LogMangerService.WriteDebugLog(now, a.PacketMessage);
                CommLogFileManager.Write(string.Format("[{0}] {1}", now.ToString(Properties.Resources.Format_DateTime), a.PacketMessage));
            };
            // Copied to locals so the worker keeps this run's reader and list even if another
            // click replaces the fields meanwhile.
            var reader = _reader;
            var list = _res;
            // Incremented before queueing, so an export right after the click already sees the
            // read as running; the finally block undoes it whether Start returns or throws.
            Interlocked.Increment(ref _running);
            ThreadPool.QueueUserWorkItem((o) =>
            {
                try
                {
                    reader.Start(list);
                }
                catch (Exception ex)
                {
                    // The worker is not the UI thread, so the error box is marshalled through the
                    // window's dispatcher.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        PromptService.ShowExceptionMessageBox(Properties.Resources.Prompt_Warn, ex.Message, MessageBoxButton.OK, MessageImage.Warn);
                    }));
                }
                finally
                {
                    Interlocked.Decrement(ref _running);
                }
            });
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // The save dialog opens before the running check, so during a read the user is turned
            // away only after choosing a file.
            var dialog = new Microsoft.Win32.SaveFileDialog { InitialDirectory = AppConfig.DefaultConfigFileDirectory, Filter = string.Format("Excel(*.{0})|*.{0}", "xls"), FileName = "下载结果" };
            if (dialog.ShowDialog() == true)
            {
                string fileName = dialog.FileNames[0];
                var service = BusinessInstanceCreator.Instance<IBlankIdTemplateService>();
                // Exports whatever _res holds; export is refused while a read is still running.
                if (Interlocked.CompareExchange(ref _running, 0, 0) > 0)
                {
                    PromptService.ShowMessageBox(Properties.Resources.Prompt_Warn, "正在读取，请稍后导出", MessageBoxButton.OK, MessageImage.Warn);
                    return;
                }
                if (!service.Generate645BatchReadResult(fileName, _res))
                {
                    PromptService.ShowMessageBox(Properties.Resources.Prompt_Warn, "结果导出失败", MessageBoxButton.OK, MessageImage.Information);
                    return;
                }
                PromptService.ShowMessageBox(Properties.Resources.Prompt_Info, "结果导出成功", MessageBoxButton.OK, MessageImage.Information);
            }
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            // Writes a blank id template through the template service; success and failure are
            // reported the same way as the result export.
            var dialog = new Microsoft.Win32.SaveFileDialog { InitialDirectory = AppConfig.DefaultConfigFileDirectory, Filter = string.Format("Excel(*.{0})|*.{0}", "xls"), FileName = "模板文件" };
            if (dialog.ShowDialog() == true)
            {
                string fileName = dialog.FileNames[0];
                var service = BusinessInstanceCreator.Instance<IBlankIdTemplateService>();
                if (!service.Generate645IdTemplate(fileName))
                {
                    PromptService.ShowMessageBox(Properties.Resources.Prompt_Warn, "结果导出失败", MessageBoxButton.OK, MessageImage.Information);
                    return;
                }
                PromptService.ShowMessageBox(Properties.Resources.Prompt_Info, "结果导出成功", MessageBoxButton.OK, MessageImage.Information);
            }
        }
    }
}
