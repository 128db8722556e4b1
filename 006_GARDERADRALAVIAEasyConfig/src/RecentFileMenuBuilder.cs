/*
 * Menu builders that list up to ten recent entries, numbered from 1; clicking an entry opens its
 * path through OfflineConfigService.OpenFile. RecentFilesMenuBuilder reads RecentFiles, and
 * RecentProjectsMenuBuilder only overrides ObtainRecentRecords to read RecentProjects, so it
 * shares the rest of the building.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using GARDERA.ZENRIREX.Framework;
using GARDERA.DRALAVIA.EasyConfig.Properties;
using System.Collections;
using GARDERA.ZENRIREX.Framework.Presentation;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public class RecentFilesMenuBuilder : IMenuItemBuilder
    {
        public ICollection BuildItems(Codon codon, object owner)
        {
            List<string> recentRecords = ObtainRecentRecords();

            // Caps the menu at ten entries; for example, 14 records give items 1 to 10, taken from
            // the start of the list.
            int count = recentRecords.Count > 10 ? 10 : recentRecords.Count;
            if (count == 0)
            {
                return new MenuItem[] {
                     new MenuItem{Header = Resources.Menu_NoRecentenu, IsEnabled = false}};
            }

            List<MenuItem> items = new List<MenuItem>();

            for (int i = 0; i < count; i++)
            {
                string indexString = (i + 1).ToString();
                string header = "";
                try
                {
                    // The header is the number, then the separator resource, then the path
                    // shortened to a width of 300 as measured by StringProcessor.StringWidth.
                    header = string.Format("{0}{1}{2}", indexString,
                        Resources.Menu_IndexSperator, StringProcessor.ShortenPathWidth(recentRecords[i], 300, StringProcessor.StringWidth));
                }
                catch (Exception ex)
                {
                    LoggingService.Error(ex.Message);
                    // A failing record is logged and left out, but numbering still follows list
                    // position, so later items keep their numbers; if every record fails, the
                    // result is empty rather than the placeholder.
                    continue;
                }

                MenuItem item = new MenuItem()
                {
                    Header = header,
                    ToolTip = recentRecords[i],
                    Style = WorkbenchSingleton.MainWindow.Resources["MenuItemStyle"] as System.Windows.Style
                };

                // Local copy so each click handler opens its own path.
                string path = recentRecords[i];

                item.Click += ((object sender, System.Windows.RoutedEventArgs e) =>
                {
                    OfflineConfigService.OpenFile(path);
                });

                items.Add(item);
            }

            return items;
        }

        protected virtual List<string> ObtainRecentRecords()
        {
            return OfflineConfigService.RecentFiles;
        }
    }

    public class RecentProjectsMenuBuilder : RecentFilesMenuBuilder, IMenuItemBuilder
    {
        protected override List<string> ObtainRecentRecords()
        {
            return OfflineConfigService.RecentProjects;
        }
    }
   
}
