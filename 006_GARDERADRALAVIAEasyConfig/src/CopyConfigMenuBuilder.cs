/*
 * Builds the context-menu entries for copying a tree node's configuration to other groups that
 * share its tag. The node's Uri host kind chooses the source: a configuration file node lists
 * offline configuration groups from OfflineConfigService, and an online device node lists function
 * groups from OnlineConfigService. Clicking an entry copies from the node to that one group only.
 * When there is no match, or the owner is not a TreeItemViewModel, a single disabled placeholder
 * entry is returned instead.
 */
using System;
using System.Collections.Generic;
using GARDERA.ZENRIREX.Framework.Presentation;
using GARDERA.ZENRIREX.Framework;

using System.Collections;
using System.Windows.Controls;
using GARDERA.DRALAVIA.EasyConfig.Properties;
using System.Windows;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public class CopyConfigMenuBuilder:IMenuItemBuilder
    {
        public ICollection BuildItems(Codon codon, object owner)
        {
            // A null owner, or an owner of another type, leaves item null and falls through to the
            // placeholder.
            TreeItemViewModel item = owner as TreeItemViewModel;
            
            if (item != null)
            {
                // A config file node Uri selects offline configuration groups; an online device one
                // selects online device function groups.
                if (item.NodeId.HostKind == Uri.UriHostKind.ConfigFile)
                {
                    List<ParamConfigGroup> configGroups = OfflineConfigService.GetConfigGroupsWithSameTag(item.NodeId);

                    if (configGroups.Count > 0)
                    {
                        // One menu item per group, in the order the service returns them.
                        MenuItem[] menuItems = new MenuItem[configGroups.Count];
                        for (int i = 0; i < configGroups.Count; i++)
                        {
                            menuItems[i] = new MenuItem()
                            {
                                Header = configGroups[i].GroupName,
                                ToolTip = configGroups[i].GroupName,
                                Style = WorkbenchSingleton.MainWindow.Resources["MenuItemStyle"] as System.Windows.Style
                            };

                            // Copied to a local inside the loop so each click handler captures its
                            // own group's Uri; capturing i instead would read the list at the
                            // final value of i, past its end.
                            Uri configUri = configGroups[i].Uri;

                            menuItems[i].Click += ((s, e) =>
                                {
                                    // The target list holds only this entry's group Uri.
                                    OfflineConfigService.CopyConfig(item.NodeId, new List<Uri> { configUri });
                                });
                        }

                        return menuItems;
                    }
                }
                else if(item.NodeId.HostKind == Uri.UriHostKind.OnlineDevice)
                { 
                    List<IDeviceFunctionGroup> functionGroups = OnlineConfigService.GetFunctionGroupsWithSameTag(item.NodeId);

                    if (functionGroups.Count > 0)
                    {
                        MenuItem[] menuItems = new MenuItem[functionGroups.Count];
                        for (int i = 0; i < functionGroups.Count; i++)
                        {
                            menuItems[i] = new MenuItem()
                            {
                                Header = functionGroups[i].GroupName,
                                ToolTip = functionGroups[i].GroupName,
                                Style = WorkbenchSingleton.MainWindow.Resources["MenuItemStyle"] as System.Windows.Style
                            };

                            // Same per-iteration capture as in the offline branch.
                            Uri configUri = functionGroups[i].Uri;

                            menuItems[i].Click += ((s, e) =>
                            {
                                OnlineConfigService.CopyConfig(item.NodeId, new List<Uri> { configUri });
                            });
                        }

                        return menuItems;
                    }
                }
            }

            // Reached for any other host kind, as well as when the lookup yields no groups.
            return new MenuItem[] {
                     new MenuItem{Header = Resources.Menu_NoRecentenu, IsEnabled = false}};
        }


    }
}
