/*
 * Command that asks the shared ExtensionManager for the extensions under the given path that are
 * not installed. It reports the list, or the error message, through the inherited callbacks.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using ExtensionService.Objects;
using ExtensionService.Entity;
using ExtensionMangerExtensions;
using ExtensionService.Command;
using ExtensionService.Util;
using ExtensionService.ServiceImpl;
using ExtensionService.ExtensionsException;

namespace ExtensionService.UICommand
{
    internal class ListNotInstallExtensionCommand : CommandBase
    {
        private string _path;
        public ListNotInstallExtensionCommand(string path)
        {
            _path = path;
        }
        public override void Execute()
        {
            // Process is called on both the success and failure paths before reporting. Any
            // exception reaches the error callback only as its Message.
            var timeoutManager = new TimeoutManager(CommandTimeout);
            try
            {
                ExtensionManager manager = ExtensionManager.GetInstance();//获取扩展管理类
                List<Extension> extensions = manager.GetNotInstallExtension(_path);
                timeoutManager.Process();
                ListExtensionSuccess(extensions);
            }
            catch (Exception ex)
            {
                timeoutManager.Process();
                ListExtensionError(ex.Message);
            }
        }
    }
}
