/*
 * Gives the rest of the application one place for user prompts: the shading overlay, message
 * boxes, file and folder pickers, and its own modal views. Overlay and message-box calls run their
 * work through ThreadTransform against the main window and act on its MainViewModel data context;
 * they do nothing when the context is not a MainViewModel. The open-file pickers store the chosen
 * file's folder in AppConfig.DefaultConfigFileDirectory, while a cancelled dialog leaves it as it
 * was. The new, edit and add config helpers copy results out of the dialog's view model only when
 * it was confirmed.
 */
using GARDERA.ZENRIREX.Framework.Presentation;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.IO;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public static class PromptService
    {
        private static Action pc;

        /// <summary>
        /// The cancellation source goes to the overlay; the overload below gives it a callback to
        /// run on cancel instead.
        /// </summary>
        public static void ShowShade(Window parent = null, string msg = "", CancellationTokenSource source = null)
        {
            ThreadTransform.Invoke(WorkbenchSingleton.MainWindow, () =>
                {
                    MainViewModel mvm = WorkbenchSingleton.MainWindow.DataContext as MainViewModel;
                    if (mvm != null)
                    {
                        mvm.ShowShade(parent, msg, source);
                    }
                }, true);
        }

        /// <summary>
        /// 阴影背景
        /// </summary>
        /// <param name="cancelMethod">取消时执行的方法</param>
        /// <param name="parent">父界面空间名称</param>
        public static void ShowShade(Action cancelMethod, Window parent = null, string msg = "")
        {
            ThreadTransform.Invoke(WorkbenchSingleton.MainWindow, () =>
            {
                MainViewModel mvm = WorkbenchSingleton.MainWindow.DataContext as MainViewModel;
                if (mvm != null)
                {
                    mvm.ShowShade(parent, msg, cancelMethod);
                }
            }, true);
        }

        /// <summary>
        /// 利用子线程显示阴影效果
        /// </summary>
        /// <param name="parent">加载阴影的界面</param>
        /// <param name="msg">消息</param>
        /// <param name="source">源</param>
        public static void BeginShowShade(Window parent = null, string msg = "", CancellationTokenSource source = null)
        {
            // Same work as ShowShade, but queued through ThreadTransform.BeginInvoke rather than
            // Invoke.
            ThreadTransform.BeginInvoke(WorkbenchSingleton.MainWindow, () => 
            {
                MainViewModel mvm = WorkbenchSingleton.MainWindow.DataContext as MainViewModel;
                if (mvm != null)
                {
                    mvm.ShowShade(parent, msg, source);
                }
            }, true);
        }

        /// <summary>
        /// 例外的阴影行为控制方法
        /// </summary>
        /// <param name="parent">加载的界面</param>
        /// <param name="msg">消息】</param>
        /// <param name="source">源</param>
        /// <param name="needJudgeThread">是否需要判断线程</param>
        public static void ShowExceptShade(Window parent = null, string msg = "", CancellationTokenSource source = null, bool needJudgeThread = true)
        {
            // Differs from BeginShowShade only in letting the caller choose the last
            // ThreadTransform argument through needJudgeThread.
            ThreadTransform.BeginInvoke(WorkbenchSingleton.MainWindow, () =>
            {
                MainViewModel mvm = WorkbenchSingleton.MainWindow.DataContext as MainViewModel;
                if (mvm != null)
                {
                    mvm.ShowShade(parent, msg, source);
                }
            }, needJudgeThread);
        }

        /// <summary>
        /// 刷新阴影消息
        /// </summary>
        /// <param name="msg">消息</param>
        public static void SetShadeMsg(string msg)
        {
            ThreadTransform.Invoke(WorkbenchSingleton.MainWindow, () => 
            {
                MainViewModel mvm = WorkbenchSingleton.MainWindow.DataContext as MainViewModel;
                if (mvm != null)
                {
                    mvm.RefreshShadeMsg(msg);
                }
            }, true);
        }
        
        /// <summary>
        /// 关闭阴影背景
        /// </summary>
        public static void CloseShade(Action actionAfterClosed = null)
        {
            // actionAfterClosed is handed to MainViewModel.CloseShade with the request;
            // CloseShadeImmediately below uses a separate view-model method and takes no callback.
            ThreadTransform.Invoke(WorkbenchSingleton.MainWindow, () =>
                {
                    MainViewModel mvm = WorkbenchSingleton.MainWindow.DataContext as MainViewModel;
                    if (mvm != null)
                    {
                        mvm.CloseShade(actionAfterClosed);
                    }
                }, true);
        }

        /// <summary>
        /// 立即关闭阴影界面
        /// </summary>
        public static void CloseShadeImmediately()
        {
            ThreadTransform.Invoke(WorkbenchSingleton.MainWindow, () =>
            {
                MainViewModel mvm = WorkbenchSingleton.MainWindow.DataContext as MainViewModel;
                if (mvm != null)
                {
                    mvm.CloseShadeImmediately();
                }
            }, true);
        }

        public static bool OpenFile(out string filePath, string subfix = "ecfg")
        {
            bool result = true;
            filePath = "";
            // The filter is built by formatting a resource string with subfix, so the extension
            // shown follows the caller, ecfg by default. The dialog opens in the last folder
            // stored in AppConfig.
            OpenFileDialog fileDialog = new OpenFileDialog
            {
                InitialDirectory = AppConfig.DefaultConfigFileDirectory,
                Title = Properties.Resources.Prompt_Win_OpenConfig,
                Filter = string.Format(Properties.Resources.Prompt_Win_ConfigFilter, subfix)
            };

            if (fileDialog.ShowDialog() == true)
            {
                filePath = fileDialog.FileName;
                // Storing the chosen file's folder makes the next open, select or multi-select
                // dialog start there.
                AppConfig.DefaultConfigFileDirectory = Path.GetDirectoryName(filePath);
            }
            else
            {
                // On cancel, filePath stays empty and the stored folder is not changed.
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Same flow as OpenFile, using the caller's title and filter; selectedFilePath is empty on
        /// cancel.
        /// </summary>
        public static bool SelectFile(string dialogTitle, string fileFilter, out string selectedFilePath)
        {
            bool result = true;
            selectedFilePath = "";
            OpenFileDialog fileDialog = new OpenFileDialog
            {
                InitialDirectory = AppConfig.DefaultConfigFileDirectory,
                Title = dialogTitle,
                Filter = fileFilter
            };

            if (fileDialog.ShowDialog() == true)
            {
                selectedFilePath = fileDialog.FileName;
                AppConfig.DefaultConfigFileDirectory = Path.GetDirectoryName(selectedFilePath);
            }
            else
            {
                result = false;
            }

            return result;
        }

        public static bool SelectMultipleFiles(string dialogTitle, string fileFilter, out string[] selectedFilePaths)
        {
            bool result = true;
            // selectedFilePaths stays null, not an empty array, when the dialog is cancelled, so
            // callers must check the return value first.
            selectedFilePaths = null;
            OpenFileDialog fileDialog = new OpenFileDialog
            {
                InitialDirectory = AppConfig.DefaultConfigFileDirectory,
                Title = dialogTitle,
                Filter = fileFilter,
                Multiselect = true
            };

            if (fileDialog.ShowDialog() == true)
            {
                selectedFilePaths = fileDialog.FileNames;
                // Only the first selected file's folder is remembered.
                if (selectedFilePaths.Length > 0)
                {
                    AppConfig.DefaultConfigFileDirectory = Path.GetDirectoryName(selectedFilePaths[0]);
                }
            }
            else
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Because folderPath starts as defaultPath, a cancelled dialog returns false while still
        /// handing back the default path.
        /// </summary>
        public static bool SelectFolder(string prompt, string defaultPath, out string folderPath)
        {
            //默认设为输入的路径
            folderPath = defaultPath;

            // The using block disposes the Windows Forms folder dialog on both branches.
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                //赋值自定义的描述
                dialog.Description = prompt;
                //赋值选择的目录
                dialog.SelectedPath = defaultPath;

                //如果自定义选择文件夹，则关闭后返回结果为 DialogResult.OK
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    folderPath = dialog.SelectedPath;
                    return true;
                }
                else
                {
                    return false;
                }
            }               
        }

        public static bool ShowNewConfigView(out DeviceModel modelInfo, out string filePath)
        {
            modelInfo = null;
            filePath = string.Empty;
            NewConfigView view = new NewConfigView();
            // Outputs are filled only when the dialog returns true and its data context is a
            // NewConfigViewModel; otherwise modelInfo stays null, filePath stays empty and the
            // result is false.
            if (view.ShowDialog() == true)
            {
                NewConfigViewModel viewModel = view.DataContext as NewConfigViewModel;
                if (viewModel != null)
                {
                    modelInfo = viewModel.ModelInfo;
                    filePath = viewModel.FilePath;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same pattern as ShowNewConfigView, and it also reports whether the name and the options
        /// were changed in the edit dialog.
        /// </summary>
        public static bool ShowEditConfigView(out DeviceModel modelInfo, out string filename, out bool isnamechanged, out bool isoptionchanged)
        {
            modelInfo = null;
            filename = String.Empty;
            isnamechanged = false;
            isoptionchanged = false;
            EditConfigView view = new EditConfigView();
            if (view.ShowDialog() == true)
            {
                EditConfigViewModel viewModel = view.DataContext as EditConfigViewModel;
                if (viewModel != null)
                {
                    modelInfo = viewModel.ModelInfo;
                    filename = viewModel.FileName;
                    isnamechanged = viewModel.IsNameChanged;
                    isoptionchanged = viewModel.IsOptionChanged;
                    return true;
                }
            }
            return false;
        }

        public static bool ShowAddConfigView(string directory, out DeviceModel modelInfo, out string filePath)
        {
            modelInfo = null;
            filePath = string.Empty;
            // Unlike ShowNewConfigView, the view is constructed with the caller's directory.
            NewConfigView view = new NewConfigView(directory);
            if (view.ShowDialog() == true)
            {
                NewConfigViewModel viewModel = view.DataContext as NewConfigViewModel;
                if (viewModel != null)
                {
                    modelInfo = viewModel.ModelInfo;
                    filePath = viewModel.FilePath;
                    return true;
                }
            }
            return false;
        }

        public static bool? ShowMessageBox(string title, string content, MessageBoxButton button = MessageBoxButton.OK, MessageImage image = MessageImage.Information)
        {
            bool? result = false;
            // result is written inside the delegate and read after Invoke returns, so it keeps its
            // initial false unless the delegate has run by then.
            ThreadTransform.Invoke(WorkbenchSingleton.MainWindow, () => 
            {
                MessageBox mb = new MessageBox(title, content, button, image);
                mb.ShowDialog();
                result = mb.Result;
            }, true);
            return result;
        }

        /// <summary>
        /// The owner window is handed to the message box, while the work is still routed through
        /// the main window.
        /// </summary>
        public static bool? ShowMessageBox(Window owner, string title, string content, MessageBoxButton button = MessageBoxButton.OK, MessageImage image = MessageImage.Information)
        {
            bool? result = false;
            ThreadTransform.Invoke(WorkbenchSingleton.MainWindow, () =>
            {
                MessageBox mb = new MessageBox(owner, title, content, button, image);
                mb.ShowDialog();
                result = mb.Result;
            }, true);
            return result;
        }

        /// <summary>
        /// Shows the box without returning its answer; the default image here is Warn rather than
        /// Information.
        /// </summary>
        public static void ShowExceptionMessageBox(string title, string content, MessageBoxButton button = MessageBoxButton.OK, MessageImage image = MessageImage.Warn)
        {
            ThreadTransform.Invoke(WorkbenchSingleton.MainWindow, () =>
            {
                MessageBox mb = new MessageBox(title, content, button, image);
                mb.ShowDialog();
            }, true);
           
        }

        public static bool ShowSaveBox(List<SaveFileInfo> fileInfos, out List<Uri> fileUris)
        {
            SaveView view = new SaveView(fileInfos);
            fileUris = new List<Uri>();
            view.ShowDialog();
            // The direct cast throws InvalidCastException if the data context is another type, and
            // a null context leaves fileUris as the empty list. The method returns view.Result,
            // not ShowDialog's result, and copies the selected Uris whatever that result is.
            SaveViewModel viewModel = (SaveViewModel)view.DataContext;
            if (viewModel != null)
            {
                fileUris = viewModel.SelectFileUris;
            }
            return view.Result;
        }

        public static void ShowErrorBox(List<string> contentList, string title = null)
        {
            ErrorView view = new ErrorView(contentList, title);
            view.ShowDialog();
        }

        /// <summary>
        /// Opens in defaultpath instead of the stored folder and, unlike the open pickers, does not
        /// update AppConfig.DefaultConfigFileDirectory.
        /// </summary>
        public static bool SaveFile(string defaultpath, out string filePath, string subfix = "ecfg")
        {            
            filePath = "";
            SaveFileDialog fileDialog = new SaveFileDialog
            {
                InitialDirectory = defaultpath,
                Title = Properties.Resources.Prompt_Win_SaveAsConfig,
                Filter = string.Format(Properties.Resources.Prompt_Win_ConfigFilter, subfix)
            };
            if (fileDialog.ShowDialog() == true)
            {
                // With a single-selection save dialog, FileNames[0] is the chosen path.
                filePath = fileDialog.FileNames[0];
                return true;
            }
            return false;
        }

        public static bool ShowConnectView()
        {
            ConnectView view = new ConnectView();
            if (view.ShowDialog() == true)
            {
                // true needs both an OK result and a ConnectViewModel data context; the view model
                // is not otherwise used here.
                ConnectViewModel viewModel = view.DataContext as ConnectViewModel;
                if (viewModel != null)
                {
                    return true;
                }
            }
            return false;
        }

        public static bool ShowConfirmView(List<string> contents)
        {
            // With confirmations turned off in AppConfig, the action counts as confirmed and no
            // view is shown.
            if (!AppConfig.EnableConfirmation)
            {
                return true;
            }

            ConfirmView view = new ConfirmView(contents);
            // ShowDialog returns bool?, so both false and null count as declined.
            if (view.ShowDialog() == true)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
