/*
 * Drives the static AddInTree through .addin files stored under TestData beside the test binaries.
 * Load reads a list of files and skips a list of disabled add-in names. BuildItems turns the
 * codons at a path into objects, and RemoveAddIn drops an add-in together with everything it
 * registered. The tree is shared static state, so Dispose empties it after each test. Tests that
 * read the evaluator's static record clear it first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GARDERA.ZENRIREX.Framework;
using Xunit;

namespace Framework.Tests
{
    public class AddInTreeTests : IDisposable
    {
        private static readonly string SampleFile = DataFile("Sample.addin");
        private static readonly string SecondFile = DataFile("Second.addin");

        /// <summary>
        /// Resolves against the application base directory rather than the working directory, so
        /// the files are found wherever the runner starts.
        /// </summary>
        private static string DataFile(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TestData", name);
        }

        public void Dispose()
        {
            // AddIns shrinks with every call, so this keeps removing the front entry until the
            // list is empty; otherwise the next test would start with add-ins left over.
            while (AddInTree.AddIns.Count > 0)
            {
                AddInTree.RemoveAddIn(AddInTree.AddIns[0]);
            }
        }

        [Fact]
        public void LoadedAddInBuildsItsCodonsAtAPathInFileOrder()
        {
            AddInTree.Load(new List<string> { SampleFile }, new List<string>());

            List<Codon> bindings = AddInTree.BuildItems<Codon>("/Test/Bindings", null, true);

            Assert.Equal(new[] { "First", "Second" }, bindings.Select(c => c.Id));
            Assert.Equal("First binding", bindings[0].Properties["title"]);
            Assert.Equal("", bindings[1].Properties["title"]);
            Assert.Equal(SampleFile, bindings[0].AddIn.FileName);
            // CreateObject resolves the class name through the add-in that declared the codon and
            // yields a SampleItem.
            Assert.IsType<SampleItem>(bindings[0].AddIn.CreateObject(bindings[0].Properties["class"]));
        }

        [Fact]
        public void CodonsWhoseConditionFailsAreLeftOutOrKeptByTheirAction()
        {
            AddInTree.Load(new List<string> { SampleFile }, new List<string>());
            object owner = new object();
            // Owners is static and survives between tests, so it is cleared before this test's
            // owner can be recorded.
            NeverEvaluator.Owners.Clear();

            List<object> items = AddInTree.BuildItems<object>("/Test/Items", owner, true);

            // "Excluded" and "ExcludedBinding" fail an Exclude condition and "UnknownCondition" names no
            // evaluator; "Disabled" is kept for its doozer to disable.
            Assert.Equal(2, items.Count);
            Assert.All(items, item => Assert.IsType<SampleItem>(item));
            // The owner given to BuildItems reaches the condition evaluator, which records it and
            // rejects the condition.
            Assert.Contains(owner, NeverEvaluator.Owners);
        }

        [Fact]
        public void DoozerThatHandlesConditionsBuildsNestedCodonsFromTheirSubPath()
        {
            AddInTree.Load(new List<string> { SampleFile }, new List<string>());

            List<object> groups = AddInTree.BuildItems<object>("/Test/Menu", null, true);

            // The group doozer handles conditions itself and returns the list built from its
            // sub-path, so the one item at /Test/Menu is a list holding one SampleItem.
            List<object> inner = Assert.IsType<List<object>>(Assert.Single(groups));
            Assert.IsType<SampleItem>(Assert.Single(inner));
            Assert.Single(AddInTree.BuildItems<object>("/Test/Menu/Tools", null, true));
        }

        [Fact]
        public void UnknownClassNameGivesNullAndNoItem()
        {
            AddInTree.Load(new List<string> { SampleFile }, new List<string>());

            Assert.Null(AddInTree.AddIns[0].CreateObject("Framework.Tests.NoSuchClass"));
            // A codon whose class cannot be created adds nothing to the result, not even a null
            // entry.
            Assert.Empty(AddInTree.BuildItems<object>("/Test/Unknown", null, true));
        }

        [Fact]
        public void UnknownPathThrowsOnlyWhenAsked()
        {
            AddInTree.Load(new List<string> { SampleFile }, new List<string>());

            Assert.Throws<InvalidOperationException>(() => AddInTree.BuildItems<object>("/Test/None", null, true));
            Assert.Empty(AddInTree.BuildItems<object>("/Test/None", null, false));
            // With the flag false, a missing path and an empty path both give an empty list.
            Assert.Empty(AddInTree.BuildItems<object>("", null, false));
        }

        [Fact]
        public void RemovedAddInTakesItsCodonsAndRegistrationsAlong()
        {
            AddInTree.Load(new List<string> { SampleFile, SecondFile }, new List<string>());
            // Two items come from Sample.addin and one from Second.addin.
            Assert.Equal(3, AddInTree.BuildItems<object>("/Test/Items", null, true).Count);

            AddInTree.RemoveAddIn(AddInTree.AddIns[0]);

            Assert.Equal(SecondFile, Assert.Single(AddInTree.AddIns).FileName);
            Assert.IsType<SampleItem>(Assert.Single(AddInTree.BuildItems<object>("/Test/Items", null, true)));
            // Only Sample.addin defined /Test/Bindings, so after it is removed the path is gone
            // and the throwing form fails.
            Assert.Throws<InvalidOperationException>(() => AddInTree.BuildItems<object>("/Test/Bindings", null, true));
        }

        [Fact]
        public void DisabledAddInIsNotLoaded()
        {
            // The second list names add-ins to skip, so "Sample" keeps Sample.addin out while
            // Second.addin still loads.
            AddInTree.Load(new List<string> { SampleFile, SecondFile }, new List<string> { "Sample" });

            Assert.Equal(SecondFile, Assert.Single(AddInTree.AddIns).FileName);
        }

        [Fact]
        public void FileThatCannotBeReadLoadsNoAddInOfTheCall()
        {
            // Sample.addin comes first and reads fine, yet after the absent file fails nothing
            // from this call remains in AddIns.
            Assert.ThrowsAny<IOException>(() =>
                AddInTree.Load(new List<string> { SampleFile, DataFile("Absent.addin") }, new List<string>()));

            Assert.Empty(AddInTree.AddIns);
        }
    }
}
