using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.ZENRIREX.Framework;
using GARDERA.ZENRIREX.Framework.Presentation;
using Xunit;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace Startup.Tests
{
    /// <summary>
    /// The workbench asks the display bindings at /Workbench/DisplayBindings in add-in load order and the
    /// first that takes a URI opens it. ParamConfig's bindings take any parameter group, so Main loads the
    /// ParamConfig add-in after the others. The plug-ins here are written in a program folder of the test:
    /// the program's own .addin file beside one add-in per plug-in whose binding takes its group kind.
    /// </summary>
    public class DisplayBindingTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "Startup.Tests.AddIns." + Guid.NewGuid().ToString("N"));

        public DisplayBindingTests()
        {
            TestEnvironment.Prepare();
            Directory.CreateDirectory(folder);
            File.Copy(Path.Combine(TestEnvironment.ProgramFolder, "GARDERA.DRALAVIA.EasyConfig.addin"), Path.Combine(folder, "GARDERA.DRALAVIA.EasyConfig.addin"));
            WritePlugIn("GARDERA.DRALAVIA.ParamConfig", "OfflineParamConfig", "Param");
            WritePlugIn("GARDERA.DRALAVIA.FontConfig", "OfflineFontConfig", "Font");
            WritePlugIn("GARDERA.DRALAVIA.Realtime", "GridRealTime", "Realtime");
            WritePlugIn("GARDERA.DRALAVIA.LogicConfig", "OfflineLogicConfig", "Logic");
        }

        public void Dispose()
        {
            while (AddInTree.AddIns.Count > 0)
            {
                AddInTree.RemoveAddIn(AddInTree.AddIns[0]);
            }
            Directory.Delete(folder, true);
        }

        private void WritePlugIn(string name, string bindingId, string groupKind)
        {
            File.WriteAllText(Path.Combine(folder, name + ".addin"),
                "<AddIn name=\"" + name + "\"><Runtime><Import assembly=\"Startup.Tests.dll\"/></Runtime>" +
                "<Path name=\"/Workbench/DisplayBindings\"><DisplayBinding id=\"" + bindingId + "\" class=\"Startup.Tests." + groupKind + "GroupBinding\"/></Path></AddIn>");
        }

        [Fact]
        public void BindingsAreAskedInLoadOrderWithParamConfigLast()
        {
            AddInTree.Load(Program.GetAddInFiles(folder), new List<string>());
            DisplayBindingService.InitializeService();

            List<DisplayBindingDescriptor> bindings = AddInTree.BuildItems<DisplayBindingDescriptor>("/Workbench/DisplayBindings", null, true);
            Assert.Equal(new[] { "OfflineFontConfig", "OfflineLogicConfig", "GridRealTime", "OfflineParamConfig" }, bindings.Select(binding => binding.Id));

            Assert.IsType<FontGroupBinding>(DisplayBindingService.GetBindingByUri(new Uri("ConfigFile://a.ecfg::Font")));
            Assert.IsType<LogicGroupBinding>(DisplayBindingService.GetBindingByUri(new Uri("ConfigFile://a.ecfg::Logic")));
            Assert.IsType<RealtimeGroupBinding>(DisplayBindingService.GetBindingByUri(new Uri("OnlineDevice://1::Realtime")));
            Assert.IsType<ParamGroupBinding>(DisplayBindingService.GetBindingByUri(new Uri("ConfigFile://a.ecfg::Param")));
        }
    }

    /// <summary>A plug-in's binding as the parts write them: it takes the groups of its kind.</summary>
    public abstract class GroupBinding : IDisplayBinding
    {
        public bool CanCreateViewContent(Uri uri)
        {
            return AcceptsAnyGroup || uri.ToString().EndsWith("::" + GetType().Name.Replace("GroupBinding", string.Empty), StringComparison.Ordinal);
        }

        public IViewContent CreateViewContent(Uri uri)
        {
            return null;
        }

        protected virtual bool AcceptsAnyGroup
        {
            get { return false; }
        }
    }

    public class FontGroupBinding : GroupBinding
    {
    }

    public class LogicGroupBinding : GroupBinding
    {
    }

    public class RealtimeGroupBinding : GroupBinding
    {
    }

    /// <summary>ParamConfig's bindings take any parameter group (and so the font and logic groups too).</summary>
    public class ParamGroupBinding : GroupBinding
    {
        protected override bool AcceptsAnyGroup
        {
            get { return true; }
        }
    }
}
