/*
 * Runs commands off the calling thread: AsynExecute wraps a command's Execute in a delegate and
 * starts it with BeginInvoke, passing no callback and the command as the async state, so the
 * caller returns at once.
 */
namespace ExtensionService.Command {

    using System;
    using System.Runtime.Remoting.Messaging;

    internal class CommandExecutor {
        private delegate void ExecuteCommandDelegate();

        public static void AsynExecute(CommandBase command) {
            ExecuteCommandDelegate delegateCall = command.Execute;
            delegateCall.BeginInvoke(null, command);
        }

        public static void SynExecute(CommandBase command) {

        }

        private static void ExecuteAsyncCallback(IAsyncResult result) {
            AsyncResult asyncResult = (AsyncResult)result;
            ExecuteCommandDelegate execMethod = (ExecuteCommandDelegate)asyncResult.AsyncDelegate;
            execMethod.EndInvoke(result);
        }
    }
}
