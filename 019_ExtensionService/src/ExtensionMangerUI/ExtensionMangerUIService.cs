/*
 * Opens the extension manager UI at the given width and height, with an optional parent window and
 * the enableOem flag, by handing them to a new MangerStart.
 */
using System.Windows;
using ExtensionService.Command;
using ExtensionService.Entity;
using ExtensionService.ExtensionsException;
using ExtensionService.ServiceImpl;
using ExtensionService.UICommand;
using ExtensionService.Util;

namespace ExtensionMangerUI
{
    public class ExtensionMangerUIService 
    {
        public static void Start(int width, int height, Window parent = null ,bool enableOem = false)
        {
            var managerStart = new MangerStart();
            managerStart.StartExpanderManger(width, height, parent, enableOem);
        }
    }
}
