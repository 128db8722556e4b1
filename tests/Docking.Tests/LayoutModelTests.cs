/*
 * Checks the docking layout model without a docking manager. A fixed default tree is built in
 * code, written to a temporary XML file through LayoutXml, read back and compared with a recursive
 * text description. Other tests change the tree directly and check the model's own rules: hiding
 * moves an anchorable to the root's hidden list, and closing removes content. Selecting deselects
 * siblings, and adding an element detaches it from its old parent. Each test instance gets its own
 * file, deleted on disposal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xceed.Wpf.AvalonDock.Layout;
using Xceed.Wpf.AvalonDock.Layout.Serialization;
using Xunit;

namespace Docking.Tests
{
    /// <summary>
    /// The layout model and its XML form, as the program's layout save, restore and reset use them. WPF types
    /// (GridLength, Orientation, DockingManager) are not loaded under Mono, so sizes and orientation are set
    /// through the model's text form and the serializer is driven below the manager.
    /// </summary>
    public class LayoutModelTests : IDisposable
    {
        /// <summary>
        /// xUnit creates one instance per test, so the GUID gives every test its own file.
        /// </summary>
        private readonly string path = Path.Combine(Path.GetTempPath(), "Docking.Tests." + Guid.NewGuid().ToString("N") + ".xml");

        public void Dispose()
        {
            File.Delete(path);
        }

        /// <summary>The program's default arrangement: navigation panes left; documents above the operate/debug panes.</summary>
        private static LayoutRoot BuildDefaultLayout(out LayoutAnchorablePane operateContainer, out LayoutDocumentPane documentPane)
        {
            LayoutRoot root = new LayoutRoot();
            // The reader test expects the text sizes "200" and "240" and the min width 160 back,
            // so changing them here means changing those asserts.
            LayoutAnchorablePaneGroup firstGroup = new LayoutAnchorablePaneGroup { DockMinWidth = 160 };
            ((ILayoutPositionableElement)firstGroup).DockWidthText = "200";
            root.RootPanel.Children.Add(firstGroup);
            LayoutAnchorablePane navigateContainer = new LayoutAnchorablePane { Name = "NavigateContainer" };
            firstGroup.Children.Add(navigateContainer);
            navigateContainer.Children.Add(new LayoutAnchorable { ContentId = "online", Title = "Online", CanClose = false, CanHide = false });
            // Offline is the selected tab; Describe records IsSelected, so the round trip also
            // checks that selection survives.
            navigateContainer.Children.Add(new LayoutAnchorable { ContentId = "offline", Title = "Offline", CanClose = false, CanHide = false, IsSelected = true });

            // This vertical panel is the root panel's second child; the read test reaches it by
            // index 1, so inserting a child before it shifts that lookup.
            LayoutPanel panel = new LayoutPanel();
            ((ILayoutOrientableElement)panel).OrientationText = "Vertical";
            root.RootPanel.Children.Add(panel);
            LayoutDocumentPaneGroup documentGroup = new LayoutDocumentPaneGroup();
            documentPane = new LayoutDocumentPane();
            documentGroup.Children.Add(documentPane);
            panel.Children.Add(documentGroup);
            documentPane.Children.Add(new LayoutDocument { ContentId = "file1", Title = "Project 1" });

            LayoutAnchorablePaneGroup dockContainer = new LayoutAnchorablePaneGroup();
            ((ILayoutPositionableElement)dockContainer).DockHeightText = "240";
            panel.Children.Add(dockContainer);
            operateContainer = new LayoutAnchorablePane { Name = "OperateContainer" };
            dockContainer.Children.Add(operateContainer);
            // Operate at index 0 starts selected and Debug at index 1 does not; the hide, show and
            // restore tests depend on these positions and the AutoHideHeight of 200.
            operateContainer.Children.Add(new LayoutAnchorable { ContentId = "operate", Title = "Operate", AutoHideHeight = 200, IsSelected = true });
            operateContainer.Children.Add(new LayoutAnchorable { ContentId = "debug", Title = "Debug", AutoHideHeight = 200 });
            return root;
        }

        /// <summary>
        /// Builds a text fingerprint by recursion: the type name, then id, title and selection for
        /// content, the name for anchorable panes, and the bracketed descriptions of any children.
        /// For example, the navigation pane gives
        /// LayoutAnchorablePane(NavigateContainer)[LayoutAnchorable(online,Online,False),LayoutAnchorable(offline,Offline,True)].
        /// Sizes and flags are not part of it, hence the separate asserts.
        /// </summary>
        private static string Describe(ILayoutElement element)
        {
            string text = element.GetType().Name;
            LayoutContent content = element as LayoutContent;
            if (content != null)
            {
                text += "(" + content.ContentId + "," + content.Title + "," + content.IsSelected + ")";
            }
            LayoutAnchorablePane pane = element as LayoutAnchorablePane;
            if (pane != null)
            {
                text += "(" + pane.Name + ")";
            }
            ILayoutContainer container = element as ILayoutContainer;
            if (container != null && container.Children.Any())
            {
                text += "[" + string.Join(",", container.Children.Select(Describe)) + "]";
            }
            return text;
        }

        [Fact]
        public void SavedLayoutReadsBackWithItsStructureTitlesAndSizes()
        {
            LayoutAnchorablePane operateContainer;
            LayoutDocumentPane documentPane;
            LayoutRoot layout = BuildDefaultLayout(out operateContainer, out documentPane);
            // Adds an entry to the root's hidden list, so the file carries one too.
            layout.Hidden.Add(new LayoutAnchorable { ContentId = "extra", Title = "Extra" });

            LayoutXml.Write(layout, path);
            LayoutRoot read = LayoutXml.Read(path);

            // Equal descriptions show the same nesting, ids, titles and selection; the asserts
            // below cover what Describe leaves out: orientation, sizes, min width, the close and
            // hide flags, and the new root.
            Assert.Equal(Describe(layout), Describe(read));
            LayoutPanel panel = (LayoutPanel)read.RootPanel.Children[1];
            Assert.Equal("Vertical", ((ILayoutOrientableElement)panel).OrientationText);
            LayoutAnchorablePaneGroup firstGroup = (LayoutAnchorablePaneGroup)read.RootPanel.Children[0];
            Assert.Equal("200", ((ILayoutPositionableElement)firstGroup).DockWidthText);
            Assert.Equal(160, firstGroup.DockMinWidth);
            Assert.Equal("240", ((ILayoutPositionableElement)panel.Children[1]).DockHeightText);
            LayoutAnchorable online = (LayoutAnchorable)((LayoutAnchorablePane)firstGroup.Children[0]).Children[0];
            Assert.False(online.CanClose);
            Assert.False(online.CanHide);
            Assert.Same(read, online.Root);
        }

        [Fact]
        public void ReadingAnUnknownElementFails()
        {
            // The XML is well formed; only the element name is unknown, and the reader must reject
            // it with XmlException.
            File.WriteAllText(path, "<LayoutRoot><RootPanel><LayoutPanel><Unknown /></LayoutPanel></RootPanel></LayoutRoot>");

            Assert.Throws<System.Xml.XmlException>(() => LayoutXml.Read(path));
        }

        [Fact]
        public void HideMovesAnAnchorableToHiddenAndShowPutsItBack()
        {
            LayoutAnchorablePane operateContainer;
            LayoutDocumentPane documentPane;
            LayoutRoot root = BuildDefaultLayout(out operateContainer, out documentPane);
            LayoutAnchorable operate = operateContainer.Children[0];
            int visibleChanges = 0;
            operate.IsVisibleChanged += (sender, args) => visibleChanges++;

            operate.Hide();

            Assert.Equal(1, visibleChanges);
            Assert.False(operate.IsVisible);
            Assert.DoesNotContain(operate, operateContainer.Children);
            Assert.Contains(operate, root.Hidden);

            // Making it visible again puts operate back at its old index 0, empties Hidden and
            // keeps it selected, while Debug stays unselected.
            operate.IsVisible = true;

            Assert.Equal(2, visibleChanges);
            Assert.True(operate.IsVisible);
            Assert.Same(operate, operateContainer.Children[0]);
            Assert.Empty(root.Hidden);
            Assert.True(operate.IsSelected);
            Assert.False(operateContainer.Children[1].IsSelected);
        }

        [Fact]
        public void CloseRemovesContentAndRaisesClosed()
        {
            LayoutAnchorablePane operateContainer;
            LayoutDocumentPane documentPane;
            LayoutRoot root = BuildDefaultLayout(out operateContainer, out documentPane);
            // The subclass lets the test count OnClosed calls apart from Closed subscribers.
            TrackedDocument document = new TrackedDocument();
            documentPane.Children.Add(document);
            int closed = 0;
            document.Closed += (sender, args) => closed++;

            document.Close();

            Assert.Equal(1, closed);
            Assert.Equal(1, document.OnClosedCalls);
            Assert.DoesNotContain(document, documentPane.Children);
            Assert.Null(document.Parent);

            // A closed anchorable is gone, not hidden, and no longer visible.
            LayoutAnchorable debug = operateContainer.Children[1];
            int visibleChanges = 0;
            int debugClosed = 0;
            debug.IsVisibleChanged += (sender, args) => visibleChanges++;
            debug.Closed += (sender, args) => debugClosed++;

            debug.Close();

            Assert.Equal(1, visibleChanges);
            Assert.Equal(1, debugClosed);
            Assert.False(debug.IsVisible);
            Assert.DoesNotContain(debug, operateContainer.Children);
            Assert.DoesNotContain(debug, root.Hidden);
        }

        [Fact]
        public void SelectingContentDeselectsItsSiblingsAndRaisesIsSelectedChanged()
        {
            LayoutAnchorablePane pane = new LayoutAnchorablePane();
            // first is selected before it joins the pane and the counter is hooked after, so it
            // counts only the change caused by selecting second.
            TrackedAnchorable first = new TrackedAnchorable { IsSelected = true };
            TrackedAnchorable second = new TrackedAnchorable();
            pane.Children.Add(first);
            pane.Children.Add(second);
            int firstChanges = 0;
            first.IsSelectedChanged += (sender, args) => firstChanges++;

            second.IsSelected = true;

            Assert.False(first.IsSelected);
            Assert.Equal(1, firstChanges);
            // TrackedAnchorable skips the base OnIsSelectedChanged, yet first's event still fired
            // once, so the event does not rely on that base call.
            Assert.Equal("True>False", first.SelectionChanges.Last());
            Assert.Equal("False>True", second.SelectionChanges.Last());
        }

        [Fact]
        public void AddingAnElementTakesItOutOfItsOldContainer()
        {
            LayoutAnchorablePane operateContainer;
            LayoutDocumentPane documentPane;
            LayoutRoot oldRoot = BuildDefaultLayout(out operateContainer, out documentPane);
            LayoutDocumentPaneGroup documentGroup = (LayoutDocumentPaneGroup)documentPane.Parent;
            LayoutPanel oldPanel = (LayoutPanel)documentGroup.Parent;
            LayoutPanel newPanel = new LayoutPanel();
            LayoutRoot newRoot = new LayoutRoot { RootPanel = newPanel };

            // Adding to a new parent is enough; no explicit removal from oldPanel is made.
            newPanel.Children.Add(documentGroup);

            Assert.DoesNotContain(documentGroup, oldPanel.Children);
            Assert.Same(newPanel, documentGroup.Parent);
            Assert.Same(newRoot, documentPane.Root);
        }

        [Fact]
        public void RestoredLayoutHoldsTheLiveContentsWhereTheyWereSaved()
        {
            LayoutAnchorablePane operateContainer;
            LayoutDocumentPane documentPane;
            LayoutRoot saved = BuildDefaultLayout(out operateContainer, out documentPane);
            // Hidden before saving, so the file holds Debug in the hidden list together with the
            // pane it left.
            operateContainer.Children[1].Hide();
            LayoutXml.Write(saved, path);

            // At the next start the program's own debug window sits in the start-up layout, and no document is open.
            TrackedAnchorable debugWindow = new TrackedAnchorable { ContentId = "debug", Title = "Debug log", Content = "view" };
            LayoutRoot live = new LayoutRoot();
            LayoutAnchorablePane startPane = new LayoutAnchorablePane();
            live.RootPanel.Children.Add(startPane);
            startPane.Children.Add(debugWindow);
            // The live contents are collected before reading, so RestoreContents can match saved
            // entries to live objects by ContentId.
            List<LayoutContent> previous = LayoutXml.Contents(live);
            LayoutRoot read = LayoutXml.Read(path);
            // debugWindow takes the saved debug entry's place; it keeps its own title, Debug log,
            // and takes the saved AutoHideHeight of 200.
            LayoutXml.RestoreContents(read, previous);

            // The saved document has no live window and no content, so it is dropped.
            LayoutDocumentPane readDocuments = LayoutElement.Descendants(read).OfType<LayoutDocumentPane>().Single();
            Assert.Empty(readDocuments.Children);
            Assert.Same(debugWindow, read.Hidden.Single());
            Assert.Equal("Debug log", debugWindow.Title);
            Assert.Equal(200, debugWindow.AutoHideHeight);

            // Show returns the window from Hidden to the slot it was hidden from, index 1 of
            // OperateContainer in the read tree.
            debugWindow.Show();

            LayoutAnchorablePane readOperate = LayoutElement.Descendants(read).OfType<LayoutAnchorablePane>().Single(pane => pane.Name == "OperateContainer");
            Assert.Same(debugWindow, readOperate.Children[1]);
            Assert.Same(read, debugWindow.Root);
        }

        /// <summary>
        /// Calls the base first so the Closed event still fires; the close test expects both the
        /// event and this counter to read 1.
        /// </summary>
        private class TrackedDocument : LayoutDocument
        {
            public int OnClosedCalls { get; private set; }

            protected override void OnClosed()
            {
                base.OnClosed();
                OnClosedCalls++;
            }
        }

        /// <summary>Overrides OnIsSelectedChanged without calling the base, as the program's tool window does.</summary>
        private class TrackedAnchorable : LayoutAnchorable
        {
            public readonly List<string> SelectionChanges = new List<string>();

            protected override void OnIsSelectedChanged(bool oldValue, bool newValue)
            {
                // Records each change as old>new, e.g. True>False; the test reads only the latest
                // entry.
                SelectionChanges.Add(oldValue + ">" + newValue);
            }
        }
    }
}
