/*
 * Fetches the remote extension list and optionally keeps only those whose Title contains any given
 * keyword. It then calls manager.Process() and reports the list, or the exception message, through
 * the base-class callbacks.
 */
using ExtensionService.Command;
using ExtensionService.Entity;
using ExtensionService.ServiceImpl;
using ExtensionService.Util;
using System;
using System.Collections.Generic;
using System.Linq;
namespace ExtensionService.UICommand {  
    internal class ListRemoteExtensionCommand : CommandBase {
        private List<string> _keyword;

        public ListRemoteExtensionCommand(List<string> keyword = null) {
            this._keyword = keyword;
        }
    
        public override void Execute() {
            TimeoutManager manager = new TimeoutManager(CommandTimeout);
            ExtensionManager extMgr = ExtensionManager.GetInstance();
            List<Extension> extList = new List<Extension>();
            try {
                extList = extMgr.GetRemoteExtension();
                // A null or empty keyword list skips filtering and returns the full remote list.
                if (_keyword!=null&& _keyword.Count>0) {
                    List<Extension> matched = new List<Extension>();
                    for (int i = 0; i < extList.Count;i++ ) {
                        Extension ext=extList.ElementAt(i);
                        // Contains is case-sensitive. The break adds each extension at most once:
                        // with keywords "Cam" and "Pro", "Camera Pro" is added once.
                        for(int j=0;j<_keyword.Count;j++){
                            if (ext.Title.Contains(_keyword[j])) {
                                matched.Add(ext);
                                break;
                            }
                        }
                    }
                    extList = matched;
                }
                manager.Process();
                this.ListExtensionSuccess(extList);


            } catch (Exception e) {
                // Any exception from the fetch or the filtering reports only its message, and no
                // list is reported.
                manager.Process();
                this.ListExtensionError(e.Message);
            }
        }
    }
}
