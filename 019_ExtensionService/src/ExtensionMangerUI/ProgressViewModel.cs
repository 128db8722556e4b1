/*
 * Drives the progress dialog for one install, uninstall or update of an extension and turns
 * service events into dialog state. The constructor subscribes to two static events of
 * ExtensionManagerService, SetProsessView stores the view and starts the operation,
 * ProcessComplete shows the result when the service reports it, and FireEvent removes both
 * subscriptions. When the service reports an unsigned extension, the thread raising that event is
 * blocked on a ManualResetEvent until the user answers through ContinueCommand or CancelCommand.
 * SetProsessView must run before any event arrives, since every handler uses the view.
 */
namespace ExtensionMangerUI {

    using System;
    using ExtensionService.Interface;
    using ExtensionService.ServiceImpl;
    using ExtensionService.Properties;
    using System.Threading;
    using ExtensionService.ExtensionsException;
    using ExtensionService.Command;
    using ExtensionService.Util;

    public class ProgressViewModel:ViewModelBase {
        private readonly ExtensionItemViewModel _extensionInfo;
        private ProgressView _progressView;
        private string _resourcePath;
        private string _progressMsg;
        private bool _isRetryVisible;
        private bool _isCompleteVisible;
        private bool _isCloseVisible;
        private bool _isCancelVisible;
        private bool _isContinueVisible;
        private bool _isProgressSuccess;
        /// <summary>
        /// Created for each unsigned-extension query and set back to null once answered, so a
        /// non-null value means a thread is waiting for the user's decision.
        /// </summary>
        private ManualResetEvent _installNonSignatureExtensionEvent;
        /// <summary>
        /// Written by the command handlers and read by the thread blocked in
        /// OnInstallingNonSignatureExtension, hence volatile.
        /// </summary>
        private volatile bool _continueInstall;

        public bool IsProgressSuccess {
            get { return _isProgressSuccess; }
            set { _isProgressSuccess = value; }
        }

        /// <summary>
        /// Each visibility setter raises Notify so bound controls update; the constructor writes
        /// the fields directly instead.
        /// </summary>
        public bool IsRetryVisible {
            get { return _isRetryVisible; }
            set {
                _isRetryVisible = value;
                Notify("IsRetryVisible");
            }
        }

        public bool IsContinueVisible {
            get { return _isContinueVisible; }
            set {
                _isContinueVisible = value;
                Notify("IsContinueVisible");
            }
        }

        public bool IsCompleteVisible {
            get { return _isCompleteVisible; }
            set {
                _isCompleteVisible = value;
                Notify("IsCompleteVisible");
            }
        }

        public bool IsCloseVisible {
            get { return _isCloseVisible; }
            set {
                _isCloseVisible = value;
                Notify("IsCloseVisible");
            }
        }

        public bool IsCancelVisible {
            get { return _isCancelVisible; }
            set {
                _isCancelVisible = value;
                Notify("IsCancelVisible");
            }
        }

        public DelegateCommand RetryCommand {
            private set;
            get;
        }

        public DelegateCommand ContinueCommand {
            private set;
            get;
        }

        public DelegateCommand CancelCommand {
            private set;
            get;
        }


        /// <summary>
        /// These subscriptions stay attached to static events until FireEvent runs, so an instance
        /// not released through FireEvent keeps receiving the results of later operations.
        /// </summary>
        public ProgressViewModel(ExtensionItemViewModel info, string msg) {
            this._extensionInfo = info;
            this._progressMsg = msg;
            _isRetryVisible = false;
            _isCompleteVisible = false;
            _isCloseVisible = false;
            _isCancelVisible = false;
            RetryCommand = new DelegateCommand(Retry);
            ContinueCommand = new DelegateCommand(Continue);
            CancelCommand = new DelegateCommand(Cancel);

            ExtensionManagerService.InstallingNonSignatureExtension += OnInstallingNonSignatureExtension;
            ExtensionManagerService.NotifyOperateExtension += ProcessComplete;
        }


        public void SetProsessView(ProgressView view) {
            this._progressView = view;
            StartProgress();
        }

        public void StartProgress() {
            Processing();
        }

        /// <summary>
        /// The three flags are tested independently, so each true flag starts its own service call;
        /// update reuses InstallExtension with its own message. Results arrive through the
        /// NotifyOperateExtension subscription handled by ProcessComplete.
        /// </summary>
        private void Processing() {
            if (_extensionInfo.CanInstall) {
                _progressView.SetProgressMessage(String.Format(Resources.Progress_Install_Progressing, _extensionInfo.ExtensionInfo.Title));
                ExtensionManagerService.InstallExtension(_extensionInfo.ExtensionInfo);
            }

            if (_extensionInfo.CanUnInstall) {
                _progressView.SetProgressMessage(String.Format(Resources.Progress_UnInstall_Progressing, _extensionInfo.ExtensionInfo.Title));
                ExtensionManagerService.UninstallExtension(_extensionInfo.ExtensionInfo);
            }

            if (_extensionInfo.CanUpdate) {
                _progressView.SetProgressMessage(String.Format(Resources.Progress_Update_Progressing, _extensionInfo.ExtensionInfo.Title));
                ExtensionManagerService.InstallExtension(_extensionInfo.ExtensionInfo);
            }
        }

        /// <summary>
        /// kCancel closes the dialog only for install and update; an uninstall reported as kCancel
        /// leaves the view unchanged. Whatever the result, the reported extension then replaces the
        /// item's ExtensionInfo, so a retry or later message uses the updated data.
        /// </summary>
        private void ProcessComplete(object sender, ExtensionOperateArgs extensionArgs) {
            if (_extensionInfo.CanInstall) {
                if (extensionArgs.OpResult == OperateResult.kFailed) {
                    _progressView.SetFailed(String.Format(Resources.Progress_Install_Failed, _extensionInfo.ExtensionInfo.Title), extensionArgs.ErrorMsg);
                    IsProgressSuccess = false;
                } else if (extensionArgs.OpResult == OperateResult.kSuccess) {
                    _progressView.SetSuccess(String.Format(Resources.Progress_Install_Success, _extensionInfo.ExtensionInfo.Title));
                    IsProgressSuccess = true;
                } else if (extensionArgs.OpResult == OperateResult.kCancel) {
                    IsProgressSuccess = false;
                    // Close has to run on the view's thread and this handler may be raised on
                    // another one, so the call is marshalled with Dispatcher.Invoke.
                    _progressView.Dispatcher.Invoke(new Action(() => { _progressView.Close(); }));
                }
            }

            if (_extensionInfo.CanUnInstall) {
                if (extensionArgs.OpResult == OperateResult.kFailed) {
                    _progressView.SetFailed(String.Format(Resources.Progress_UnInstall_Failed, _extensionInfo.ExtensionInfo.Title), extensionArgs.ErrorMsg);
                    IsProgressSuccess = false;
                } else if (extensionArgs.OpResult == OperateResult.kSuccess) {
                    _progressView.SetSuccess(String.Format(Resources.Progress_UnInstall_Success, _extensionInfo.ExtensionInfo.Title));
                    IsProgressSuccess = true;
                }
            }

            if (_extensionInfo.CanUpdate) {
                if (extensionArgs.OpResult == OperateResult.kFailed) {
                    _progressView.SetFailed(String.Format(Resources.Progress_Update_Failed, _extensionInfo.ExtensionInfo.Title), extensionArgs.ErrorMsg);
                    IsProgressSuccess = false;
                } else if (extensionArgs.OpResult == OperateResult.kSuccess) {
                    _progressView.SetSuccess(String.Format(Resources.Progress_Update_Success, _extensionInfo.ExtensionInfo.Title));
                    IsProgressSuccess = true;
                } else if (extensionArgs.OpResult == OperateResult.kCancel) {
                    IsProgressSuccess = false;
                    _progressView.Dispatcher.Invoke(new Action(() => { _progressView.Close(); }));
                }
            }

            _extensionInfo.ExtensionInfo = extensionArgs.Extension;
        }

        /// <summary>
        /// Only install and update ask the user; for uninstall the handler returns at once.
        /// Example: the user presses Continue, _continueInstall becomes true, the event is set,
        /// WaitOne returns and args.Cancel is false so installation goes on; pressing Cancel
        /// instead leaves args.Cancel true.
        /// </summary>
        private void OnInstallingNonSignatureExtension(object sender, NonSignatrueEventArgs args) {
            if (_extensionInfo.CanInstall || _extensionInfo.CanUpdate) {
                _continueInstall = false;
                _installNonSignatureExtensionEvent = new ManualResetEvent(false);
                _progressView.QueryContinue(string.Format(Resources.Progress_Continue_Install, args.Extension.Title));
                // The wait ends only when Continue or Cancel runs, which has to happen on a thread
                // other than the one blocked here.
                _installNonSignatureExtensionEvent.WaitOne();
                args.Cancel = !_continueInstall;
                _installNonSignatureExtensionEvent.Dispose();
                _installNonSignatureExtensionEvent = null;
            }
        }

        /// <summary>
        /// Resets the view and reruns the same operation from the current flags and ExtensionInfo.
        /// </summary>
        private void Retry(object o) {
            _progressView.SetContinue();
            StartProgress();
        }

        private void Continue(object o) {
            _progressView.SetContinue(string.Format(Resources.Progress_Install_Progressing, _extensionInfo.ExtensionInfo.Title));
            // The answer is stored before the event is set so the released thread reads it; the
            // null check lets the button work when no query is pending.
            _continueInstall = true;
            if (_installNonSignatureExtensionEvent != null) {
                _installNonSignatureExtensionEvent.Set();
            }
        }

        private void Cancel(object o) {
            _continueInstall = false;
            if (_installNonSignatureExtensionEvent != null) {
                _installNonSignatureExtensionEvent.Set();
            }
        }

        /// <summary>
        /// After this call the instance no longer reacts to service events; it has to be called
        /// once the dialog is finished with.
        /// </summary>
        public void FireEvent() {
            ExtensionManagerService.InstallingNonSignatureExtension -= OnInstallingNonSignatureExtension;
            ExtensionManagerService.NotifyOperateExtension -= ProcessComplete;
        }
    }

}
