/*
 * Condition evaluators for the add-in framework. Each answers IsValid from the current state held
 * by the online, offline and docking services, and all of them ignore the owner and condition
 * arguments. Several pair a content test with a view-selection test, and the close evaluators
 * refuse whenever a project is open. DisableEvaluator always answers false, and the project-item
 * evaluators pass straight through to the matching OfflineConfigService check.
 */
using GARDERA.ZENRIREX.Framework;
using System;
using System.Windows;
using Condition = GARDERA.ZENRIREX.Framework.Condition;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public class UnConnectEvaluator : IConditionEvaluator
    {
        public bool IsValid(object owner, Condition condition)
        {
            // True only when at least one device is online and the device view is selected;
            // ConnectEvaluator below is true exactly when no device is online.
            return OnlineConfigService.HasOnlineDevice && DockerMangerService.GetDeviceViewSelected();
        }
    }

    public class ConnectEvaluator : IConditionEvaluator
    {
        public bool IsValid(object owner, Condition condition)
        {
            return !OnlineConfigService.HasOnlineDevice;
        }
    }

    public class SingleConfigEvaluator : IConditionEvaluator
    {
        public bool IsValid(object owner, Condition condition)
        {
            Uri uri = DockerMangerService.GetOfflineCurrentSelectedNode();
            // The node must be a config-file node and must still resolve to a loaded config file;
            // the file lookup runs only after the null and kind checks pass.
            return uri != null && uri.HostKind == Uri.UriHostKind.ConfigFile && OfflineConfigService.GetConfigFileByUri(uri) != null;
        }
    }

    public class MultiConfigEvaluator : IConditionEvaluator
    {
        public bool IsValid(object owner, Condition condition)
        {
            int count = OfflineConfigService.ConfigCount;
            return count > 0 && DockerMangerService.GetConfigViewSelected();
        }
    }

    public class SingleOnlineEvaluator : IConditionEvaluator
    {
        public bool IsValid(object owner, Condition condition)
        {
            // With no selected online node, the authority lookup is skipped and the answer is
            // false.
            Uri uri = DockerMangerService.GetOnlineCurrentSelectedNode();
            if (uri == null)
                return false;

            return OnlineConfigService.HasAuthorityOnDevice(uri, AuthorityOnDevice.ReadConfig);
        }
    }

    public class SingleOnlineConfigEvaluator : IConditionEvaluator
    {
        public bool IsValid(object owner, Condition condition)
        {
            Uri uri = DockerMangerService.GetCurrentSelectedNode();
            // The selection comes from GetCurrentSelectedNode, which may be an offline or an
            // online node. The node must export at least one ParamConfigGroup before the kind
            // check below applies.
            if (uri != null && GenerateGraphView.GetExportGroups<ParamConfigGroup>(uri).Count > 0)
            {
                // Offline nodes need no device authority; only online device nodes require an
                // online device with read access.
                if (uri.HostKind != Uri.UriHostKind.OnlineDevice)
                {
                    return true;
                }
                // For online device nodes both conditions are needed: a device is online, and the
                // user has ReadConfig authority on this node.
                return OnlineConfigService.HasOnlineDevice && OnlineConfigService.HasAuthorityOnDevice(uri, AuthorityOnDevice.ReadConfig);
            }
            return false;
        }
    }

    public class DisableEvaluator : IConditionEvaluator
    {
        public bool IsValid(object owner, Condition condition)
        {
            return false;
        }
    }

    public class CloseConfigFileEvaluator : IConditionEvaluator
    {
        public bool IsValid(object owner, Condition condition)
        {
            // While a project is open, single config files cannot be closed through this command,
            // whatever is selected.
            if (OfflineConfigService.GetProject() != null)
            {
                return false;
            }
            Uri uri = DockerMangerService.GetOfflineCurrentSelectedNode();
            return uri != null && uri.HostKind == Uri.UriHostKind.ConfigFile;
        }
    }

    public class CloseAllConfigFileEvaluator : IConditionEvaluator
    {
        public bool IsValid(object owner, Condition condition)
        {
            if (OfflineConfigService.GetProject() != null)
            {
                return false;
            }
            // Same test as MultiConfigEvaluator, reached only when no project is open.
            int count = OfflineConfigService.ConfigCount;
            return count > 0 && DockerMangerService.GetConfigViewSelected();
        }
    }

    public class CloseProjectEvaluator : IConditionEvaluator
    {
        public bool IsValid(object owner, Condition condition)
        {
            return OfflineConfigService.GetProject() != null;
        }
    }

    public class CopyProjectItemEvaluator : IConditionEvaluator
    {
        public bool IsValid(object owner, Condition condition)
        {
            return OfflineConfigService.CanCopyProjectItem();
        }
    }

    public class CutProjectItemEvaluator : IConditionEvaluator
    {
        public bool IsValid(object owner, Condition condition)
        {
            return OfflineConfigService.CanCutProjectItem();
        }
    }

    public class PasteProjectItemEvaluator : IConditionEvaluator
    {
        public bool IsValid(object owner, Condition condition)
        {
            return OfflineConfigService.CanPasteProjectItem();
        }
    }

    public class RenameProjectItemEvaluator : IConditionEvaluator
    {
        public bool IsValid(object owner, Condition condition)
        {
            return OfflineConfigService.CanRenameProjectItem();
        }
    }

    public class DeleteProjectItemEvaluator : IConditionEvaluator
    {
        public bool IsValid(object owner, Condition condition)
        {
            return OfflineConfigService.CanDeleteProjectItem();
        }
    }

    public class LanguageItemEvaluator : IConditionEvaluator
    {
        public bool IsValid(object owner, Condition condition)
        {
            var cultureInfo = System.Threading.Thread.CurrentThread.CurrentUICulture;
            // string.Equals is an exact ordinal comparison, so only the neutral name "en" disables
            // the item; "en-US" and "zh-CN" both give true.
            if (cultureInfo.Name.Equals("en"))
            {
                return false;
            }

            return true;
        }
    }
}
