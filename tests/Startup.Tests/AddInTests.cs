using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.ZENRIREX.Framework;
using Xunit;

namespace Startup.Tests
{
    /// <summary>
    /// The .addin files of the program's folder, and those of the installed extensions, load through the
    /// add-in tree as Main loads them, and
    /// the menus, evaluators and display bindings they name are in the program's assemblies. The WPF menu
    /// doozer cannot run under Mono: a checking doozer stands in its place as "MenuItem".
    /// </summary>
    public class AddInTests : IDisposable
    {
        private const string MainAddInName = "GARDERA.DRALAVIA.EasyConfig.addin";
        private readonly CheckingMenuItemDoozer menuItemDoozer = new CheckingMenuItemDoozer();
        /// <summary>
        /// The UI culture at construction, so Dispose can restore it after the help-menu test
        /// changes it.
        /// </summary>
        private readonly CultureInfo uiCulture = Thread.CurrentThread.CurrentUICulture;

        public AddInTests()
        {
            TestEnvironment.Prepare();
            // Replaces the WPF menu doozer for this test. Dispose removes it again.
            AddInTree.Doozers["MenuItem"] = menuItemDoozer;
        }

        public void Dispose()
        {
            Thread.CurrentThread.CurrentUICulture = uiCulture;
            AddInTree.Doozers.Remove("MenuItem");
            // Every loaded add-in is removed, so the next test starts from an empty tree.
            while (AddInTree.AddIns.Count > 0)
            {
                AddInTree.RemoveAddIn(AddInTree.AddIns[0]);
            }
        }

        [Fact]
        public void EveryAddInOfTheProgramFolderLoadsAndEveryClassItNamesExists()
        {
            List<string> files = Program.GetAddInFiles(TestEnvironment.ProgramFolder);
            // The main add-in must come first in the list.
            Assert.Equal(MainAddInName, Path.GetFileName(files[0]));

            AddInTree.Load(files, new List<string>());

            // Each file must become one add-in. A file that fails to load would make the counts
            // differ.
            Assert.Equal(files.Count, AddInTree.AddIns.Count);
            HashSet<string> evaluators = new HashSet<string>();
            foreach (AddIn addIn in AddInTree.AddIns)
            {
                XElement root = XDocument.Load(addIn.FileName).Root;
                // Classes are looked up only in the assemblies the add-in itself imports, loaded
                // from the program folder.
                List<Assembly> assemblies = root.Elements("Runtime").Elements("Import")
                    .Select(import => Assembly.LoadFrom(Path.Combine(TestEnvironment.ProgramFolder, (string)import.Attribute("assembly"))))
                    .ToList();
                foreach (XElement element in root.Descendants().Where(element => element.Attribute("class") != null))
                {
                    string className = (string)element.Attribute("class");
                    Type type = assemblies.Select(assembly => assembly.GetType(className)).FirstOrDefault(found => found != null);
                    Assert.True(type != null, className + " (" + Path.GetFileName(addIn.FileName) + ") is not in the add-in's assemblies");
                    Assert.True(ExpectedKind(element).IsAssignableFrom(type), className + " is not a " + ExpectedKind(element).Name);
                }
                // Evaluators are gathered over all add-ins before any condition is checked, since
                // a condition may use an evaluator declared in another add-in. That is why a
                // second loop follows.
                evaluators.UnionWith(root.Elements("Runtime").Elements("ConditionEvaluator").Select(element => (string)element.Attribute("name")));
            }

            // Several add-ins may extend one path: its codons are counted over all of them.
            Dictionary<string, int> codonsByPath = new Dictionary<string, int>();
            foreach (AddIn addIn in AddInTree.AddIns)
            {
                XElement root = XDocument.Load(addIn.FileName).Root;
                foreach (string condition in root.Descendants("Condition").Select(element => (string)element.Attribute("name")))
                {
                    Assert.Contains(condition, evaluators);
                }
                foreach (XElement path in root.Elements("Path"))
                {
                    int codons;
                    codonsByPath.TryGetValue((string)path.Attribute("name"), out codons);
                    // A Condition element builds no item of its own: its children are counted in
                    // its place.
                    codonsByPath[(string)path.Attribute("name")] = codons + path.Elements().SelectMany(element => element.Name == "Condition" ? element.Elements() : new[] { element }).Count();
                }
            }
            // Every codon of a path is built by a doozer the tree knows (the tree drops a codon of an unknown doozer).
            foreach (KeyValuePair<string, int> path in codonsByPath)
            {
                int items = AddInTree.BuildItems<object>(path.Key, null, true).Count;
                Assert.True(items == path.Value, path.Key + ": " + items + " items for " + path.Value + " codons");
            }
            // The exit command must have reached the checking doozer, so the main menu was built
            // through it.
            Assert.Contains(menuItemDoozer.Built, codon => codon.Properties["class"] == typeof(ExitCommand).FullName);
        }

        private static Type ExpectedKind(XElement element)
        {
            switch (element.Name.LocalName)
            {
                case "Doozer":
                    return typeof(IDoozer);
                case "ConditionEvaluator":
                    return typeof(IConditionEvaluator);
                case "DisplayBinding":
                    return typeof(IDisplayBinding);
                case "MenuItem":
                    // A MenuItem of type "Builder" must be an IMenuItemBuilder, any other MenuItem
                    // an AbstractCommand. Elements of other names only need their class to exist.
                    return (string)element.Attribute("type") == "Builder" ? typeof(IMenuItemBuilder) : typeof(AbstractCommand);
                default:
                    return typeof(object);
            }
        }

        [Fact]
        public void HelpAndUpdateAreLeftOutOfTheHelpMenuUnderEnglishOnly()
        {
            // The doozer leaves the conditions to the tree here, so the culture condition decides
            // which help items are built.
            menuItemDoozer.HandleConditions = false;
            AddInTree.Load(new List<string> { Path.Combine(TestEnvironment.ProgramFolder, MainAddInName) }, new List<string>());

            // Plain "en" and "en-US" must differ: Helper, Upgrade and Feedback are left out only
            // under "en".
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");
            List<Codon> english = AddInTree.BuildItems<Codon>("/Workbench/MainMenu/Help", null, true);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
            List<Codon> american = AddInTree.BuildItems<Codon>("/Workbench/MainMenu/Help", null, true);

            Assert.Equal(new[] { "About" }, english.Select(codon => codon.Id));
            Assert.Equal(new[] { "Helper", "Upgrade", "Feedback", "About" }, american.Select(codon => codon.Id));
        }

        [Fact]
        public void ABrokenExtensionAddInLeavesTheOtherInstalledExtensionsInTheTree()
        {
            string good = Path.Combine(AppConfig.SupportPackageDirectory, "GoodFunction");
            string broken = Path.Combine(AppConfig.SupportPackageDirectory, "BrokenFunction");
            Directory.CreateDirectory(good);
            Directory.CreateDirectory(broken);
            try
            {
                File.WriteAllText(Path.Combine(good, "GoodFunction.addin"),
                    "<AddIn name=\"GoodFunction\"><Path name=\"/Workbench/MainMenu/Extension\"><MenuItem id=\"GoodItem\" class=\"" + typeof(ExitCommand).FullName + "\"/></Path></AddIn>");
                // Its assembly is not installed.
                File.WriteAllText(Path.Combine(broken, "BrokenFunction.addin"),
                    "<AddIn name=\"BrokenFunction\"><Runtime><Import assembly=\"BrokenFunction.dll\"/></Runtime>" +
                    "<Path name=\"/Workbench/MainMenu/Extension\"><MenuItem id=\"BrokenItem\" class=\"BrokenFunction.Command\"/></Path></AddIn>");

                // The broken add-in's assembly is missing. Loading it must not keep the good
                // extension out of the tree.
                Program.LoadInstalledAddIns();

                Assert.Equal(new[] { "GoodItem" }, AddInTree.BuildItems<Codon>("/Workbench/MainMenu/Extension", null, true).Select(codon => codon.Id));
            }
            finally
            {
                Directory.Delete(good, true);
                Directory.Delete(broken, true);
            }
        }

        /// <summary>Builds the codon itself, and the items nested in a menu, so their classes can be checked.</summary>
        private sealed class CheckingMenuItemDoozer : IDoozer
        {
            public readonly List<Codon> Built = new List<Codon>();

            public CheckingMenuItemDoozer()
            {
                // By default the doozer handles the conditions itself and builds every codon. The
                // codon count check of the first test relies on this.
                HandleConditions = true;
            }

            public bool HandleConditions { get; set; }

            public object BuildItem(BuildItemArgs args)
            {
                Built.Add(args.Codon);
                // A "Menu" item must have sub-items. Building them passes each nested item through
                // this doozer too, so their classes are recorded.
                if (args.Codon.Properties["type"] == "Menu")
                {
                    Assert.NotEmpty(args.BuildSubItems<object>());
                }
                return args.Codon;
            }
        }
    }
}
