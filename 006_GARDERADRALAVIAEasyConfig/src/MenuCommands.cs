/*
 * Opens dialogs or hands work to shared services when menu items run, with some commands gating
 * their IsEnabled on the selected node or on whether a device is online. Both batch download
 * commands first offer to disconnect any online device and stop if the user declines. The
 * config-file batch download also saves the config file before it opens its view. The report and
 * realtime-data commands open the same GenerateGraphView with different flags. After the user
 * confirms, they read the export path and group list from its view model and pass them with a new
 * cancellation token to a service. The two batch commands built with settings create one settings
 * object per command instance and pass that same object to every dialog they open.
 */
using System.Collections.Generic;

using GARDERA.ZENRIREX.Framework;
using Config = GARDERA.ZENRIREX.Framework.Presentation;
using System.Windows;
using GARDERA.DRALAVIA.BatchMultyDownload;

namespace GARDERA.DRALAVIA.EasyConfig
{
#region 配置设置
public class BroadcastTimingCommand : AbstractMenuCommand
{
    public override void Run()
    {
        LoggingService.Info("Executing BroadcastTimingCommand...");

        TimeBroadcasting timeBroadcastingView = new TimeBroadcasting();
        timeBroadcastingView.ShowDialog();
    }

    public override bool IsEnabled
    {
        get
        {
            return true;
        }
    }
}

public class BatchDownloadCommand : AbstractMenuCommand
{
    public override void Run()
    {
        LoggingService.Info("Executing BatchDownloadCommand...");

        //判断当前是否有在线设备，如果有，提示是否先断开
        if (OnlineConfigService.HasOnlineDevice)
        {
            var result = PromptService.ShowMessageBox(Properties.Resources.Prompt_Info, Properties.Resources.Prompt_BatchDownloadToBreakConnect
                , System.Windows.MessageBoxButton.YesNo, MessageImage.Information);
            // ShowMessageBox returns a nullable bool, and a null result is treated as No, so the
            // command returns without disconnecting.
            if (result ?? false)
            {
                OnlineConfigService.Disconnect();
            }
            else
            {
                return;
            }
        }

        // The batch view opens only after a successful save; a failed save ends the command.
        if (!OfflineConfigService.SaveConfigFile())
        {
            return;
        }

        //批量下载的对象同步当前选中的节点
        Uri selectedNode = OfflineConfigService.GetCurrentNodeUri();
        // A null node from the offline service ends the command silently, even though IsEnabled
        // checked a different service's offline selection.
        if (selectedNode != null)
        {
            BatchDownloadView view = new BatchDownloadView(selectedNode);
            view.ShowDialog();
        }
    }

    public override bool IsEnabled
    {
        get
        {
            Uri selectedNode = DockerMangerService.GetOfflineCurrentSelectedNode();
            // Enabled only while an offline node is selected in the docker manager.
            return selectedNode != null ? true : false;
        }
    }
}

public class ExportCommand : AbstractMenuCommand
{
    public override void Run()
    {
        LoggingService.Info("Executing ExportCommand...");
        // The token source lives only inside Run and is not stored anywhere.
        System.Threading.CancellationTokenSource cts = new System.Threading.CancellationTokenSource();
        OnlineConfigService.ExportDeviceConfig(cts.Token);
    }
    public override bool IsEnabled
    {
        get
        {
            Uri selectedNode = DockerMangerService.GetOnlineCurrentSelectedNode();
            return (selectedNode != null ? true : false);
        }
    }
}

public class GenerateCommand : AbstractMenuCommand
{
    public override void Run()
    {
        LoggingService.Info("Executing GenerateCommand...");

        // The node's host kind picks the service: OnlineDevice goes to the online service, ConfigFile to
        // the offline one, and any other kind produces no report even after the dialog is
        // confirmed.
        Uri nodeUri = DockerMangerService.GetCurrentSelectedNode();
        if (nodeUri == null)
            return;

        // The false flag pairs with the cast to GenerateGraphViewModel<ParamConfigGroup> below;
        // the realtime export passes true and casts to RealtimeDataGroup instead.
        GenerateGraphView view = new GenerateGraphView(nodeUri, false);
        //绑定与组态窗口实例。以获取文件上下文 20150107
        view.Owner = Config.WorkbenchSingleton.MainWindow;
        // ShowDialog returns a nullable bool, and only an explicit true continues, so false or
        // null ends the command.
        if (view.ShowDialog() == true)
        {
            GenerateGraphViewModel<ParamConfigGroup> viewModel = view.DataContext as GenerateGraphViewModel<ParamConfigGroup>;
            // If DataContext is not this exact generic view model type, the as-cast gives null and
            // nothing is generated.
            if (viewModel == null)
                return;
            string exportPath = viewModel.ExportPath;
            List<Uri> generateDataGroups = viewModel.GenerateDataGroups;

            if (nodeUri.HostKind == Uri.UriHostKind.OnlineDevice)
            {
                System.Threading.CancellationTokenSource cts = new System.Threading.CancellationTokenSource();
                OnlineConfigService.GenerateConfigReport(exportPath, generateDataGroups, cts.Token);
            }
            else if (nodeUri.HostKind == Uri.UriHostKind.ConfigFile)
            {
                System.Threading.CancellationTokenSource cts = new System.Threading.CancellationTokenSource();
                OfflineConfigService.GenerateConfigReport(exportPath, generateDataGroups, cts.Token);
            }
        }
    }
    public override bool IsEnabled
    {
        get
        {
            Uri nodeUri = DockerMangerService.GetCurrentSelectedNode();
            // Disabled when nothing is selected or the node has no ParamConfigGroup export groups;
            // GetExportGroups is called again every time the enabled state is read.
            return nodeUri != null && GenerateGraphView.GetExportGroups<ParamConfigGroup>(nodeUri).Count > 0;
        }
    }
}

public class ExtensionMangerCommand : AbstractMenuCommand
{
    public override void Run()
    {
        LoggingService.Info("Executing ExtensionMangerCommand...");

        SurportMangerService.ShowExtensionWin();
    }
}

public class ExportRealtimeDataCommand : AbstractMenuCommand
{
    public override void Run()
    {
        LoggingService.Info("Executing ExportRealtimeDataCommand...");

        Uri nodeUri = DockerMangerService.GetCurrentSelectedNode();
        if (nodeUri == null)
            return;

        GenerateGraphView view = new GenerateGraphView(nodeUri, true);
        //绑定与组态窗口实例。以获取文件上下文 20150107
        view.Owner = Config.WorkbenchSingleton.MainWindow;
        if (view.ShowDialog() == true)
        {
            GenerateGraphViewModel<RealtimeDataGroup> viewModel = view.DataContext as GenerateGraphViewModel<RealtimeDataGroup>;
            if (viewModel == null)
                return;
            string exportPath = viewModel.ExportPath;
            List<Uri> generateDataGroups = viewModel.GenerateDataGroups;

            System.Threading.CancellationTokenSource cts = new System.Threading.CancellationTokenSource();
            // Unlike GenerateCommand, this path always uses the online service, whatever the
            // node's host kind.
            OnlineConfigService.ExportRealtimeData(exportPath, generateDataGroups, cts.Token);
        }
    }
    public override bool IsEnabled
    {
        get
        {
            Uri nodeUri = DockerMangerService.GetCurrentSelectedNode();
            // Enabled for any selected node, without the export-group count check that
            // GenerateCommand makes.
            return nodeUri != null;
        }
    }
}

public class DLT645ToolCommand : AbstractMenuCommand
{
    public override void Run()
    {
        System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> handle = null;
        // Clearing the service's handlers before subscribing keeps handlers left from earlier runs
        // from firing again.
        DLT645ExternalProcessService service = ExternalProcessService.Instance<DLT645ExternalProcessService>();
        service.ClearEventsHandler();
        handle = (sender, e) =>
       {
           // On the first failure the handler clears all handlers, including itself, so one run
           // shows at most one warning.
           service.ClearEventsHandler();
           // UserState is shown only when it is a string; otherwise the as-cast passes null.
           PromptService.ShowExceptionMessageBox(Properties.Resources.Prompt_Warn, e.UserState as string
               , System.Windows.MessageBoxButton.OK, MessageImage.Warn);
       };
        service.OperateFailed += handle;
        service.StartExternalTool(DataXmlFile.CombinFullName);
    }
}

public class ConfigurationSettingCommand : AbstractMenuCommand
{
    public override void Run()
    {
        LoggingService.Info("Executing ConfigurationSettingCommand...");

        ConfigurationSetting setting = new ConfigurationSetting();
        setting.ShowDialog();
    }

    public override bool IsEnabled
    {
        get
        {
            return true;
        }
    }
}

public class BatchUpgradeCommand : AbstractMenuCommand
{
    /// <summary>
    /// Created once in the constructor and reused by every Run of this command instance.
    /// </summary>
    private GARDERA.DRALAVIA.RemoteUpgrading.UpgradingSettings _settings;

    public BatchUpgradeCommand()
    {
        _settings = new GARDERA.DRALAVIA.RemoteUpgrading.UpgradingSettings();
        // Default server endpoint for upgrading; BatchMultyDownloadCommand sets the same host with
        // port 18084.
        _settings.CommSettings.ServerAddress = "devices.example";
        _settings.CommSettings.ServerPort = 18085;
    }

    public override void Run()
    {
        LoggingService.Info("Executing BatchUpgradeCommand...");

        // Only DeviceSns is reset for each run; the server address, port and anything else on the
        // shared settings object carry over.
        _settings.DeviceSns.Clear();
        BatchUpgradeView view = new BatchUpgradeView(_settings);
        view.ShowDialog();
    }
}

public class BatchMultyDownloadCommand : AbstractMenuCommand
{

    private GARDERA.DRALAVIA.BatchMultyDownload.BatchMultyCommSetting _settings;

    public BatchMultyDownloadCommand()
    {
        _settings = new GARDERA.DRALAVIA.BatchMultyDownload.BatchMultyCommSetting();
        _settings.Ip = "devices.example";
        _settings.Port = 18084;
    }

    public override void Run()
    {
        LoggingService.Info("Executing BatchMultyDownloadCommand...");

        //判断当前是否有在线设备，如果有，提示是否先断开
        if (OnlineConfigService.HasOnlineDevice)
        {
            var result = PromptService.ShowMessageBox(Properties.Resources.Prompt_Info, Properties.Resources.Prompt_BatchMultyDownload
                , System.Windows.MessageBoxButton.YesNo, MessageImage.Information);
            if (result ?? false)
            {
                OnlineConfigService.Disconnect();
            }
            else
            {
                return;
            }
        }

        // Unlike BatchDownloadCommand, this path neither saves the config file nor needs a
        // selected node.
        BatchMultyDownloadView view = new BatchMultyDownloadView(_settings);
        view.ShowDialog();
    }
}
#endregion

#region 高级应用
public class EnergyPasswordCommand : AbstractMenuCommand
{
    public override void Run()
    {
        LoggingService.Info("Executing EnergyPasswordCommand...");

        EnergyPasswordView view = new EnergyPasswordView();
        //绑定与组态窗口实例。以获取文件上下文 20150107
        view.Owner = Config.WorkbenchSingleton.MainWindow;
        view.ShowDialog();
    }

    public override bool IsEnabled
    {
        get
        {
            // Tracks the online state directly, so the item is available only while a device is
            // online.
            return OnlineConfigService.HasOnlineDevice;
        }
    }
}
#endregion

/// <summary>
/// Pairs a cut-or-copy operation with the project item it applies to; both properties can be
/// reassigned after construction.
/// </summary>
public class ProjectItemClipboard
{
    public enum EditOperation
    {
        Cut,
        Copy
    }

    public EditOperation Operation { get; set; }
    public ProjectItem Item { get; set; }

    public ProjectItemClipboard(EditOperation operation, ProjectItem item)
    {
        Operation = operation;
        Item = item;
    }
}
}
