/*
 * Wraps one Extension as a bindable list item. Assigning ExtensionInfo raises a change notice and
 * then derives CanInstall, HasInstalled and CanUpdate from the extension's ExtState. Each of those
 * setters notifies through the base Notify. CanUnInstall comes only from the constructor argument;
 * the state mapping never writes it.
 */
using ExtensionService.Entity;
using System.Windows.Input;
namespace ExtensionMangerUI {
    public class ExtensionItemViewModel : ViewModelBase {
        private Extension _extInfo;
        #region Property
        /// <summary>
        /// Backing fields for the notifying flags. They are written only through their properties,
        /// so every change raises Notify.
        /// </summary>
        private bool _canInstall,_hasInstalled,_canUnInstall,_canUpdate;

        public bool CanInstall {
            get { return _canInstall; }
            set { 
                    this._canInstall = value;
                    Notify("CanInstall");
                }
        }
        
        public bool HasInstalled {
            get { return _hasInstalled; }
            set { 
                    this._hasInstalled = value;
                    Notify("HasInstalled");}
        }
        
        public bool CanUnInstall {
            get { return _canUnInstall; }
            set { 
                    this._canUnInstall = value;
                    Notify("CanUnInstall");}
        }
        
        public bool CanUpdate {
            get { return _canUpdate; }
            set { 
                    this._canUpdate = value;
                    Notify("CanUpdate");}
        }
        public Extension ExtensionInfo {
            get { return _extInfo; }
            // The value must not be null, because SetBtnState reads its ExtState right after the
            // notification.
            set { _extInfo = value;
                Notify("ExtensionInfo");
            SetBtnState();}
        }
        #endregion

        /// <summary>
        /// Returns the item itself, so a binding path of Current yields the whole view model as one
        /// value.
        /// </summary>
        public ExtensionItemViewModel Current { 
            get{
                return this;
                }
        }

        #region Command
        /// <summary>
        /// Plain auto-properties raise no Notify. A change made after binding will not refresh the
        /// view.
        /// </summary>
        public bool DescVisible { 
            get;
            set;
        }
        public ICommand InstallCommand { 
            get;
            set; 
        }
        public ICommand UnInstallCommand { 
            get;
            set; 
        }
        public ICommand UpdateCommand { 
            get;
            set; 
        }
        #endregion

        /// <summary>
        /// CanUnInstall is set before ExtensionInfo. The order is harmless, since SetBtnState only
        /// writes the other three flags.
        /// </summary>
        public ExtensionItemViewModel(bool canunistall, Extension info) {
            this.CanUnInstall = canunistall;
            this.ExtensionInfo = info;          
        }

        // 设置button状态
        private void SetBtnState() {
            // For example, kUpdateInstall leaves only CanUpdate true, and kInstalled leaves only
            // HasInstalled true.
            switch (ExtensionInfo.ExtState) {                
                case ExtState.kNoInstall:
                    CanInstall = true;
                    HasInstalled = false;
                    CanUpdate = false;
                    break;
                case ExtState.kInstalled:
                    CanInstall = false;
                    HasInstalled = true;
                    CanUpdate = false;
                    break;
                case ExtState.kUpdateInstall:
                    CanInstall = false;
                    HasInstalled = false;
                    CanUpdate = true;
                    break;
                // A disabled extension gets the same all-false flags as any unlisted state in the
                // default branch.
                case ExtState.kDisable:
                    CanInstall = false;
                    HasInstalled = false;
                    CanUpdate = false;
                    break;
                default:
                    CanInstall = false;
                    HasInstalled = false;
                    CanUpdate = false;
                    break;
            }
        }
    }
}
