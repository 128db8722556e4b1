/*
 * Supplies the workbench with a voltage-monitor submenu whose commands open modal dialogs for
 * device upgrade, user management and password change. Enablement is not cached: each CanExecute
 * call looks up the connected device again through OnlineConfigService. The first two commands
 * also ask that device's session manager for the matching AuthorityOnDevice right.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using GARDERA.ZENRIREX.Framework.Presentation;
using GARDERA.ZENRIREX.Framework;
using GARDERA.DRALAVIA.Toolkits.Src.Entity;

using GARDERA.DRALAVIA.EasyConfig.Properties;
using GARDERA.ZENRIREX.Modbus;
using GARDERA.DRALAVIA.SupportPackage.Interface;
using GARDERA.DRALAVIA.Toolkits;
using GARDERA.DRALAVIA.SupportPackage;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 电压监测仪二级菜单栏构造器
    /// </summary>
    public class VoltageMonitorMenuItemBuilder : IMenuItemBuilder
    {
        /// <summary>
        /// Returns three items whose commands are gated by the connection and the session authority
        /// of the device connected over the Qualatia link.
        /// </summary>
        public ICollection BuildItems(Codon codon, object owner)
        {
            List<MenuItem> menus = new List<MenuItem>();
            // The style is looked up by key in the main window's resources; the "as" cast leaves
            // Style null if the resource is missing or not a Style.
            MenuItem upgradeItem = new MenuItem
            {
                Header = Resources.Menu_UpgradeDevice,
                ToolTip = Resources.Menu_UpgradeDevice,
                Style = WorkbenchSingleton.MainWindow.Resources["MenuItemStyle"] as Style,
                Command = new DelegateCommand(UpgradeDevice_Execute, UpgradeDevice_CanExecute)
            };
            MenuItem userItem = new MenuItem
            {
                Header = Resources.Menu_UserManagement,
                ToolTip = Resources.Menu_UserManagement,
                Style = WorkbenchSingleton.MainWindow.Resources["MenuItemStyle"] as Style,
                Command = new DelegateCommand(UserManagement_Execute, UserManagement_CanExecute)
            };
            MenuItem modifyItem = new MenuItem
            {
                Header = Resources.Menu_ModifyPassword,
                ToolTip = Resources.Menu_ModifyPassword,
                Style = WorkbenchSingleton.MainWindow.Resources["MenuItemStyle"] as Style,
                Command = new DelegateCommand(ModifyPassword_Execute, ModifyPassword_CanExecute)
            };
            // The order of these calls sets the order of the items in the menu.
            menus.Add(upgradeItem);
            menus.Add(userItem);
            menus.Add(modifyItem);

            return menus;
        }

        private bool UpgradeDevice_CanExecute(object obj)
        {
            // False whenever no suitable device is connected, before any authority is asked for.
            return HasAuthority(AuthorityOnDevice.UpgradeDevice);
        }

        private void UpgradeDevice_Execute(object obj)
        {
            LoggingService.Info("Executing UpgradeDeviceViaQualatiaProtocolCommand...");
            UpgradeDevice view = new UpgradeDevice();
            // ShowDialog blocks until the dialog closes.
            view.ShowDialog();
        }
        private bool UserManagement_CanExecute(object obj)
        {
            return HasAuthority(AuthorityOnDevice.UserManagement);
        }

        private void UserManagement_Execute(object obj)
        {
            LoggingService.Info("Executing UserManagementCommand...");
            UserManagement view = new UserManagement();
            view.ShowDialog();
        }

        private bool ModifyPassword_CanExecute(object obj)
        {
            // Changing a password needs only a Qualatia connection, with no authority check.
            return GetOnlineVoltageMonitor() != null;
        }

        private void ModifyPassword_Execute(object obj)
        {
            LoggingService.Info("Executing ModifyUserPasswordCommand...");
            ModifyPassword view = new ModifyPassword();
            view.ShowDialog();
        }

        /// <summary>
        /// Only a device connected over the Qualatia link counts. Any other link disables every item
        /// in this menu.
        /// </summary>
        private ConnectedDevice GetOnlineVoltageMonitor()
        {
            if (!OnlineConfigService.HasOnlineDevice)
            {
                return null;
            }
            // Passing null asks for the connected device without naming a specific communication
            // parameter.
            ConnectedDevice onlineDevice = OnlineConfigService.GetConnectedDeviceByCommPara(null);
            if (onlineDevice == null)
            {
                return null;
            }
            // A connected device using any other communication type is treated as absent.
            if (onlineDevice.OnlineDevice.Device.DevCommService.CommunicationType != CommType.QualatiaRtu)
            {
                return null;
            }
            return onlineDevice;
        }

        private bool HasAuthority(AuthorityOnDevice authority)
        {
            ConnectedDevice onlineDevice = GetOnlineVoltageMonitor();
            if (onlineDevice == null)
            {
                return false;
            }
            // The device's session manager decides whether the logged-in session holds this right.
            return onlineDevice.OnlineDevice.Device.DevSessionManager.HasAuthority(authority);
        }
    }
}
