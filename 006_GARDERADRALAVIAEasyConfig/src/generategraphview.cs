/*
 * Dialog that lets a user pick function groups to export, either realtime data groups or parameter
 * configuration groups, from an offline config file or from a connected device. The Uri's host
 * kind picks the data source, and the boolean picks the group type and, for realtime data, the
 * title and instruction text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using GARDERA.DRALAVIA.EasyConfig.Properties;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// GenerateGraphView.xaml 的交互逻辑
    /// </summary>
    internal partial class GenerateGraphView : Window
    {
        public GenerateGraphView(Uri uri, Boolean isRealtimeData)
        {
            InitializeComponent();
            if (isRealtimeData)
            {
                Title = Properties.Resources.Generate_RealtimeData_Title;
                InstructionTextBlock.Text = Properties.Resources.Generate_RealtimeData_Select;   
                InitDataContext<RealtimeDataGroup>(uri);
            }
            else
            {
                // The title and instruction from the XAML are left as they are in this case.
                InitDataContext<ParamConfigGroup>(uri); 
            }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            WindowHelper.SetWindowIconVisibility(this, false);
            base.OnSourceInitialized(e);
        }

        private void InitDataContext<T>(Uri uri) where T : IExportableFunctionGroup
        {
            // GenerateGraphViewModel is typed to the same group type whose groups were gathered.
            var viewModel = new GenerateGraphViewModel<T>(this, GetExportGroups<T>(uri));
            this.DataContext = viewModel;
            SelectView.DataContext = viewModel.DownloadContent;
        }

        public static IList<T> GetExportGroups<T>(Uri uri) where T : IExportableFunctionGroup
        {
            // The host kind picks the source: the config file's editing groups or the connected
            // device's function groups.
            if (uri.HostKind == Uri.UriHostKind.ConfigFile)
            {
                var configFile = OfflineConfigService.GetConfigFileByUri(uri);
                if (configFile != null)
                {
                    // Keeps entries whose key uri.IsBaseOf accepts, and OfType then drops values
                    // that are not a T, so groups of the other kind are left out.
                    return
                        configFile.OfflineDevice.EditingConfigDict.Where(group => uri.IsBaseOf(group.Key))
                            .Select(group => group.Value)
                            .OfType<T>()
                            .ToList();
                }
            }
            else if (uri.HostKind == Uri.UriHostKind.OnlineDevice)
            {
                var device = OnlineConfigService.GetConnectedDeviceByUri(uri);
                if (device != null)
                {
                    return
                        device.OnlineDevice.FunctionGroupDict.Where(group => uri.IsBaseOf(group.Key))
                            .Select(group => group.Value)
                            .OfType<T>()
                            .ToList();
                }
            }
            // Reached for any other host kind or when no file or device is found for the Uri,
            // giving an empty list rather than null.
            return new List<T>();
        }
    }
}
