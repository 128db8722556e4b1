/*
 * Base for command objects that do their work in Execute and report outcomes only through events.
 * Subclasses override Execute and call the protected helpers, which wrap the result in the
 * matching args type and raise the event. Handlers always receive a null sender, so everything
 * they need travels in the args.
 */
using System;
using System.Collections.Generic;
using ExtensionService.Entity;
using ExtensionService.ServiceImpl;
using ExtensionService.ExtensionsException;
using ExtensionService.Interface;
namespace ExtensionService.Command
{
    /// <summary>
    /// 命令对象基类
    /// </summary>
    public class CommandBase
    {
        /// <summary>
        /// Timeout value that derived commands pass to TimeoutManager, as the local listing command
        /// does.
        /// </summary>
        protected const int CommandTimeout = 500;

        public event EventHandler<ExtensionListArgs> NotifyListExtensionSuccess;
        public event EventHandler<ErrorArgs> NotifyListExtensionError;
        public event EventHandler<ExtensionOperateArgs> NotifyOperateExtension;
        public event EventHandler<NonSignatrueEventArgs> InstallingNonSignatureExtension;

        /// <summary>
        /// The base version throws, so any concrete command must override Execute.
        /// </summary>
        public virtual void Execute()
        {
            throw new NotImplementedException();
        }
        protected void ListExtensionSuccess(List<Extension> extensions)
        {
            RaiseEvent(NotifyListExtensionSuccess, new ExtensionListArgs(extensions));
        }

        protected void ListExtensionError(string info)
        {
            RaiseEvent(NotifyListExtensionError, new ErrorArgs(info));
        }
        protected void OperateExtension(Extension extension, OperateResult opResult, string errorMsg = null)
        {
            RaiseEvent(NotifyOperateExtension, new ExtensionOperateArgs(extension, opResult, errorMsg));
        }

        protected bool NotifyNonSignatre(Extension extension)
        {
            NonSignatrueEventArgs args = new NonSignatrueEventArgs(extension);
            RaiseEvent(InstallingNonSignatureExtension, args);
            // All handlers share this args object, and any of them may set Cancel. The value read
            // back after they run tells the caller whether to stop installing the unsigned
            // extension.
            return args.Cancel;
        }

        protected void RaiseEvent<T>(EventHandler<T> handler, T e)where T : EventArgs 
        { 
             // With no subscribers the call does nothing, so commands can run without a listener.
             if( handler != null)  
                handler(null, e);
        }     
    }
}
