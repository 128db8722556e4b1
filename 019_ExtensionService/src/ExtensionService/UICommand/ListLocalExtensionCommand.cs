/*
 * Command that reads the installed extensions from the ExtensionManager singleton and reports them
 * through the base class's success event. If the read throws, it reports the exception message
 * through the error event instead. Unless the command was created for initial loading, it calls
 * TimeoutManager.Process before raising either event.
 */
using System;
using ExtensionService.ServiceImpl;
using ExtensionService.Util;
using ExtensionService.Command;

namespace ExtensionService.UICommand
{
    internal class ListLocalExtensionCommand : CommandBase
    {
        private bool _isInital;

        public ListLocalExtensionCommand(bool initFlag)
        {
            _isInital = initFlag;
        }

        public override void Execute()
        {
            TimeoutManager manager = new TimeoutManager(CommandTimeout);
            ExtensionManager mgr = ExtensionManager.GetInstance();

            try
            {
                var infos = mgr.GetLocalExtension();

                // During initial loading the TimeoutManager step is skipped; the catch path
                // applies the same rule.
                if (!_isInital)
                {
                    manager.Process();
                }

                this.ListExtensionSuccess(infos);
            }
            catch (Exception e)
            {
                if (!_isInital)
                {
                    manager.Process();
                }

                // Any exception, including ExtensionException, is reduced to its Message text for
                // the error event.
                this.ListExtensionError(e.Message);
            }
        }
    }
}
