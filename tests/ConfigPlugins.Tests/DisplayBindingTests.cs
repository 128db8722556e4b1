/*
 * Checks which display binding the add-in tree picks for each device function group, both for the
 * online device and for a config file opened offline. Each test instance loads the program's
 * add-in files into the static AddInTree in its constructor, and Dispose empties it again so the
 * next load starts from no add-ins. ChosenBinding builds the descriptors under
 * "/Workbench/DisplayBindings" and returns the type of the first binding that accepts the group's
 * Uri. Online groups come from the shared DeviceFixture. The offline test places an OfflineConfig
 * holding one opened file into OfflineConfigService's static field through reflection and resets
 * that field afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GARDERA.DRALAVIA.DeviceControl;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.FontConfig;
using GARDERA.DRALAVIA.LogicConfig;
using GARDERA.DRALAVIA.ParamConfig;
using GARDERA.ZENRIREX.Framework;
using Xunit;

namespace ConfigPlugins.Tests
{
    /// <summary>
    /// Joins the "Device" collection, so this class shares the one DeviceFixture, with its server
    /// and online config, with the other classes in that collection.
    /// </summary>
    [Collection("Device")]
    public class DisplayBindingTests : IDisposable
    {
        private readonly DeviceFixture _device;

        public DisplayBindingTests(DeviceFixture device)
        {
            _device = device;
            // The program's add-in files, from the test's folder, in the order the program loads them.
            AddInTree.Load(Program.GetAddInFiles(AppDomain.CurrentDomain.BaseDirectory), new List<string>());
        }

        public void Dispose()
        {
            // Removes index 0 until the list is empty, because each removal shrinks
            // AddInTree.AddIns.
            while (AddInTree.AddIns.Count > 0)
            {
                AddInTree.RemoveAddIn(AddInTree.AddIns[0]);
            }
        }

        /// <summary>
        /// The binding DisplayBindingService picks: the first in add-in order that takes the Uri.
        /// </summary>
        private static Type ChosenBinding(IDeviceResource group)
        {
            var bindings = AddInTree.BuildItems<DisplayBindingDescriptor>("/Workbench/DisplayBindings", null, true);
            // Descriptors whose Binding is null are skipped instead of being asked, and when no
            // binding accepts the Uri the method returns null, so the assertion shows null against
            // the expected type.
            var chosen = bindings.FirstOrDefault(b => b.Binding != null && b.Binding.CanCreateViewContent(group.Uri));
            return chosen == null ? null : chosen.Binding.GetType();
        }

        [Fact]
        public void EachOnlineGroupOpensInThePaneOfItsPlugIn()
        {
            // Groups are found by page name through Group, which throws if no group or more than
            // one group has that name.
            Assert.Equal(typeof(OnlineFontConfigDisplayBinding), ChosenBinding(_device.Group<ParamConfigGroup>("Characters")));
            Assert.Equal(typeof(OnlineLogicDisplayBinding), ChosenBinding(_device.Group<ParamConfigGroup>("Logic")));
            Assert.Equal(typeof(OnlineParamConfigDisplayBinding), ChosenBinding(_device.Group<ParamConfigGroup>("Basic")));
            Assert.Equal(typeof(DeviceOperateDisplayBinding), ChosenBinding(_device.Group<DeviceControlGroup>("Commands")));
        }
    
        [Fact]
        public void EachGroupOfAnOpenedFileOpensInThePaneOfItsPlugIn()
        {
            // A config file made from the package and opened as OfflineConfigService holds it (its
            // tree node, a WPF view model, left out).
            string path = Path.Combine(Path.GetTempPath(), "config-plugins-" + Guid.NewGuid().ToString("N") + ".ecfg");
            // Built from the online device's model info, so the file uses the same support
            // package; the path is a fresh temp name.
            var file = new OpenedConfigFile(_device.Device.ModelInfo, path);
            var offlineConfig = new OfflineConfig();
            var files = (Dictionary<GARDERA.DRALAVIA.EasyConfig.Uri, OpenedConfigFile>)typeof(OfflineConfig)
                .GetField("_openedConfigFiles", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(offlineConfig);
            // The private dictionary is keyed by FileUri, so a lookup by the file's Uri finds this
            // file.
            files.Add(file.FileUri, file);
            FieldInfo service = typeof(OfflineConfigService).GetField("_offlineConfig", BindingFlags.NonPublic | BindingFlags.Static);
            // The static field is set before ChosenBinding runs, so the offline bindings can reach
            // the opened file through OfflineConfigService.
            service.SetValue(null, offlineConfig);
            try
            {
                Func<string, ParamConfigGroup> group = name => file.OfflineDevice.EditingConfigDict.Values.Single(g => g.GroupName == name);
                Assert.Equal(typeof(OfflineFontConfigDisplayBinding), ChosenBinding(group("Characters")));
                Assert.Equal(typeof(OffineLogicDisplayBinding), ChosenBinding(group("Logic")));
                Assert.Equal(typeof(OfflineParamConfigDisplayBinding), ChosenBinding(group("Basic")));
            }
            finally
            {
                // Cleared to null so that later tests do not see this OfflineConfig.
                service.SetValue(null, null);
                File.Delete(path);
            }
        }
    }
}
