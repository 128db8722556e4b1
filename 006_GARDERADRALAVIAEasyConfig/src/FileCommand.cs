/*
 * Menu commands for offline configuration work. Each Run logs its name and hands the action to
 * OfflineConfigService, except exit, which closes the main window. Only the two create commands
 * catch exceptions and show them in a warning box; the others let failures propagate to whatever
 * invokes them. IsEnabled overrides gate close and save actions on workbench state: single-item
 * actions need a selected offline node, and all-item and project actions need open configs or a
 * project plus the config view being selected.
 */
using System;
using GARDERA.ZENRIREX.Framework;
using GARDERA.ZENRIREX.Framework.Presentation;
using System.Windows;
using GARDERA.DRALAVIA.EasyConfig.Properties;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public class NewConfigCommand : AbstractMenuCommand
    {
        public override void Run()
        {
            // Failures while creating a config file are shown to the user as a warning carrying
            // the exception message instead of propagating.
            try
            {
                LoggingService.Info("Executing NewConfigCommand...");
                OfflineConfigService.CreateConfigFile();
            }
            catch(Exception ex)
            {
                PromptService.ShowExceptionMessageBox(Resources.Prompt_Warn, ex.Message, MessageBoxButton.OK, MessageImage.Warn);
            }
        }
    }

    public class NewProjectCommand : AbstractMenuCommand
    {
        public override void Run()
        {
            try
            {
                LoggingService.Info("Executing NewProjectCommand...");
                OfflineConfigService.CreateProject();
            }
            catch (Exception ex)
            {
                PromptService.ShowExceptionMessageBox(Resources.Prompt_Warn, ex.Message, MessageBoxButton.OK, MessageImage.Warn);
            }
        }
    }

    public class EditConfigCommand : AbstractMenuCommand
    {
        public override void Run()
        {
            // No try block here, unlike the create commands, so exceptions from the service reach
            // the caller of Run.
            LoggingService.Info("Executing EditConfigCommand...");
            OfflineConfigService.EditConfigFile();
        }
    }

   

    public class OpenConfigCommand : AbstractMenuCommand
    {
        public override void Run()
        {
            LoggingService.Info("Executing OpenConfigCommand...");
            OfflineConfigService.OpenConfigFile();
        }
    }

    public class OpenCommand : AbstractMenuCommand
    {
        public override void Run()
        {
            LoggingService.Info("Executing OpenCommand...");
            OfflineConfigService.OpenFile();
        }
    }

    public class CloseCurrentCommand : AbstractMenuCommand
    {
        public override void Run()
        {
            LoggingService.Info("Executing CloseCurrentCommand...");
            OfflineConfigService.CloseConfigFile();
        }

        public override bool IsEnabled
        {
            get
            {
              // Enabled only while an offline node is selected; SaveCurrent and SaveAs use the
              // same test.
              return  DockerMangerService.GetOfflineCurrentSelectedNode() != null;
            }
        }
    }

    public class CloseAllCommand : AbstractMenuCommand
    {
        public override void Run()
        {
            LoggingService.Info("Executing CloseAllCommand...");
            OfflineConfigService.CloseAllConfigFile();
        }

        public override bool IsEnabled
        {
            get
            {
                // Needs at least one open config and the config view selected; with zero configs
                // the command stays disabled even when the view is selected.
                return    OfflineConfigService.ConfigCount > 0 && DockerMangerService.GetConfigViewSelected();
            }
        }
    }

    public class CloseProjectCommand : AbstractMenuCommand
    {
        public override void Run()
        {
            LoggingService.Info("Executing CloseProjectCommand...");
            OfflineConfigService.CloseProject();
        }

        public override bool IsEnabled
        {
            get
            {
               // Needs a loaded project, not just open configs, plus the config view being
               // selected.
               return OfflineConfigService.GetProject() != null && DockerMangerService.GetConfigViewSelected();
            }
        }
    }

    public class SaveCurrentCommand : AbstractMenuCommand
    {
        public override void Run()
        {
            LoggingService.Info("Executing SaveCurrentCommand...");
            OfflineConfigService.SaveConfigFile();
        }

        public override bool IsEnabled
        {
            get
            {
                return DockerMangerService.GetOfflineCurrentSelectedNode()!=null;
            }
        }
    }

    public class SaveAllCommand : AbstractMenuCommand
    {
        public override void Run()
        {
            LoggingService.Info("Executing SaveAllCommand...");
            GARDERA.DRALAVIA.EasyConfig.OfflineConfigService.SaveAllConfigFile();
        }

        public override bool IsEnabled
        {
            get
            {
                return OfflineConfigService.ConfigCount > 0 && DockerMangerService.GetConfigViewSelected();
            }
        }
    }

    public class SaveAsCommand : AbstractMenuCommand
    {
        public override void Run()
        {
            LoggingService.Info("Executing SaveAsCommand...");
            OfflineConfigService.SaveAsConfigFile();
        }
        public override bool IsEnabled
        {
            get
            {
                return DockerMangerService.GetOfflineCurrentSelectedNode() != null;
            }
        }
    }

    public class ExitCommand : AbstractMenuCommand
    {
        public override void Run()
        {
            LoggingService.Info("Executing ExitCommand...");
            // Exit goes through the main window's Close rather than through OfflineConfigService.
            WorkbenchSingleton.MainWindow.Close();
        }
    }

    //重命名project的节点
    public class RenameProjectCommand : AbstractMenuCommand
    {
        public override void Run()
        {
            LoggingService.Info("Executing RenameProjectCommand...");
            OfflineConfigService.RenameProjectItem();
        }
    }
}
