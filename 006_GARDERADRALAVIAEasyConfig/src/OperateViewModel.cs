/*
 * Backs the operation-log window. Each AddLog call builds a paragraph from a timestamp and a
 * message and inserts it at the top of the view's FlowDocument, so the newest entry is shown
 * first. Once the document reaches _logMaxCount paragraphs, the bottom (oldest) block is dropped
 * before each insert. The Clear and Export commands share CanExcute, which enables them only while
 * _logCount is above zero. Export writes the _content text, which only the DateTime overload of
 * AddLog builds, in oldest-first order.
 */
using System;
using System.Windows.Input;
using System.Windows.Documents;
using System.Windows;
using Microsoft.Win32;
using System.IO;
using GARDERA.ZENRIREX.Framework;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 操作日志窗口VM
    /// </summary>
    class OperateViewModel : BaseViewModel
    {
        private string _dateFormat;
        /// <summary>
        /// Mirrors the number of paragraphs this class has put into the view's document; AddLog and
        /// Clear keep the two in step.
        /// </summary>
        private int _logCount;      // 当前日志条数
        private readonly int _logMaxCount;  // 最大日志数
        private readonly OperateView _view;
        /// <summary>
        /// Plain-text copy of the log for export, with entries joined by CRLF; the paragraph cap
        /// does not trim it.
        /// </summary>
        private string _content; //日志导出用的
        public ICommand ClearCommand
        {
            get { return _clearCommand; }
        }
        public ICommand ExportCommand
        {
            get { return _exportCommand; }
        }
        readonly DelegateCommand _clearCommand;
        readonly DelegateCommand _exportCommand;

        private void Clear(object o)
        {
            // Emptying the document and zeroing the count turns both commands off through
            // CanExcute; _content is left as it is until the next AddLog(DateTime) replaces it.
            _view.Content.Blocks.Clear();
            _logCount = 0;
        }

        private void Export(object o)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                Title = Properties.Resources.LogWin_ExportTitle,
                Filter = string.Format(Properties.Resources.LogWin_ExportFilter),
            };
            // ShowDialog returns a nullable bool, so only an explicit true (Save pressed) goes on
            // to write.
            if (saveFileDialog.ShowDialog() == true)
            {
                string fileName = saveFileDialog.FileNames[0];
                try
                {
                    // FileMode.Create overwrites an existing file. Any failure while opening or
                    // writing is shown to the user and its stack trace logged, so it does not
                    // propagate out of the command.
                    FileStream fs = new FileStream(fileName, FileMode.Create);
                    StreamWriter sw = new StreamWriter(fs);

                    sw.Write(_content);

                    sw.Flush();
                    sw.Close();
                    fs.Close();

                }
                catch (Exception e)
                {
                    PromptService.ShowExceptionMessageBox(Properties.Resources.Prompt_Warn, e.Message, MessageBoxButton.OK, MessageImage.Warn);
                    LoggingService.Warn(e.StackTrace);
                }
            }
        }
        
        private bool CanExcute(object o)
        {
            return _logCount > 0;
        }

        public OperateViewModel(OperateView view)
        {
            _view = view;
            _logMaxCount = 1024;
            _logCount = 0;
            _content = "";
            _dateFormat = string.Format("[{0}]", Properties.Resources.Format_DateTime);
            _clearCommand = new DelegateCommand(Clear, CanExcute);
            _exportCommand = new DelegateCommand(Export, CanExcute);
        }

        public void ChangeTimeFormat(string format)
        {
            _dateFormat = format;
        }

        /// <summary>
        /// Takes an already formatted date string. It updates the document and the count the same
        /// way as the DateTime overload, but it does not add to _content.
        /// </summary>
        public void AddLog(string dateString, string operate)
        {
            // At the cap of 1024 entries, the last (oldest) block is removed and the count drops
            // to 1023, so after the insert it is back at 1024.
            if (_logCount >= _logMaxCount)
            {
                --_logCount;
                _view.Content.Blocks.Remove(_view.Content.Blocks.LastBlock);
            }
            var paragraph = new Paragraph() { Margin = new Thickness(0, 2, 0, 2) };
            paragraph.Inlines.Add(new Run(string.Format("{0} {1}", dateString, operate)));
            // An empty document has no FirstBlock to insert before, so the first paragraph is
            // appended instead.
            if (_logCount == 0)
            {
                _view.Content.Blocks.Add(paragraph);
            }
            else
            {
                _view.Content.Blocks.InsertBefore(_view.Content.Blocks.FirstBlock, paragraph);
            }
            ++_logCount;
            // Only the change from 0 to 1 alters CanExcute's answer, so WPF is asked to re-query
            // the commands only then.
            if (_logCount == 1)
            {
                CommandManager.InvalidateRequerySuggested();
            }
        }
        public void AddLog(DateTime dateTime, string operate)
        {
            // _dateFormat starts as the resource date pattern wrapped in brackets and can be
            // replaced through ChangeTimeFormat.
            string dateString = dateTime.ToString(_dateFormat);
            if (_logCount >= _logMaxCount)
            {
                --_logCount;
                _view.Content.Blocks.Remove(_view.Content.Blocks.LastBlock);
            }
            var paragraph = new Paragraph() { Margin = new Thickness(0, 2, 0, 2) };
            paragraph.Inlines.Add(new Run(string.Format("{0} {1}", dateString, operate)));
            if (_logCount == 0)
            {
                _view.Content.Blocks.Add(paragraph);
                // The first entry after an empty log replaces _content, discarding earlier text.
                // Later entries append after a CRLF, so the export reads oldest first while the
                // view shows newest first.
                _content = string.Format("{0} {1}", dateString, operate);
            }
            else
            {
                _view.Content.Blocks.InsertBefore(_view.Content.Blocks.FirstBlock, paragraph);
                _content += "\r\n" + string.Format("{0} {1}", dateString, operate);
            }
            ++_logCount;
            if (_logCount == 1)
            {
                CommandManager.InvalidateRequerySuggested();
            }
        }

        public override void RefreshView()
        {
        }
    }
}
