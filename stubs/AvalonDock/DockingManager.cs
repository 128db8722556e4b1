// Stand-in for AvalonDock's DockingManager control (Xceed.Wpf.AvalonDock). It shows the docked part of its
// layout: panels and pane groups as grids with splitters, anchorable panes as tab controls with the tabs at
// the bottom, document panes as tab controls with the tabs on top. A tab's button hides an anchorable or
// closes a document. Hidden, auto-hidden and floating contents are not shown.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using Xceed.Wpf.AvalonDock.Controls;
using Xceed.Wpf.AvalonDock.Layout;

namespace Xceed.Wpf.AvalonDock
{
    [ContentProperty("Layout")]
    public class DockingManager : Control
    {
        private static readonly GridLengthConverter LengthConverter = new GridLengthConverter();
        private readonly List<LayoutFloatingWindowControl> floatingWindows = new List<LayoutFloatingWindowControl>();
        private readonly List<TabItem> tabs = new List<TabItem>();
        private LayoutRoot layout;
        private UIElement view;
        private bool rebuildPending;

        public DockingManager()
        {
            Layout = new LayoutRoot();
        }

        public LayoutRoot Layout
        {
            get { return layout; }
            set
            {
                if (layout != null)
                {
                    layout.Updated -= OnLayoutUpdated;
                }
                layout = value ?? new LayoutRoot();
                layout.Updated += OnLayoutUpdated;
                Rebuild();
            }
        }

        /// <summary>The floating windows shown; always empty, as this manager does not float windows.</summary>
        public IEnumerable<LayoutFloatingWindowControl> FloatingWindows
        {
            get { return floatingWindows; }
        }

        protected override int VisualChildrenCount
        {
            get { return view == null ? 0 : 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return view;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            if (view == null)
            {
                return new Size();
            }
            view.Measure(constraint);
            return view.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            if (view != null)
            {
                view.Arrange(new Rect(arrangeBounds));
            }
            return arrangeBounds;
        }

        private void OnLayoutUpdated(object sender, EventArgs e)
        {
            // A change often comes in many steps (a layout being read or reset), so the view is rebuilt once after them.
            if (!rebuildPending)
            {
                rebuildPending = true;
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(Rebuild));
            }
        }

        private void Rebuild()
        {
            rebuildPending = false;
            // The old tabs let go of their contents, so the new tabs can show them.
            foreach (TabItem tab in tabs)
            {
                BindingOperations.ClearAllBindings(tab);
                tab.Content = null;
            }
            tabs.Clear();
            if (view != null)
            {
                RemoveVisualChild(view);
            }
            view = Build(layout.RootPanel);
            if (view != null)
            {
                AddVisualChild(view);
            }
            InvalidateMeasure();
        }

        private UIElement Build(ILayoutElement element)
        {
            LayoutAnchorablePane anchorablePane = element as LayoutAnchorablePane;
            if (anchorablePane != null)
            {
                return anchorablePane.Children.Count == 0 ? null : BuildTabs(anchorablePane.Children, Dock.Bottom);
            }
            LayoutDocumentPane documentPane = element as LayoutDocumentPane;
            if (documentPane != null)
            {
                return BuildTabs(documentPane.Children, Dock.Top);
            }
            LayoutPanel panel = element as LayoutPanel;
            if (panel != null)
            {
                return BuildGrid(panel.Children, panel.Orientation);
            }
            LayoutDocumentPaneGroup documentGroup = element as LayoutDocumentPaneGroup;
            if (documentGroup != null)
            {
                return BuildGrid(documentGroup.Children, documentGroup.Orientation);
            }
            LayoutAnchorablePaneGroup anchorableGroup = element as LayoutAnchorablePaneGroup;
            if (anchorableGroup != null)
            {
                // This stub always lays an anchorable pane group out side by side and ignores its
                // Orientation, unlike AvalonDock, which can also stack the group's panes
                // vertically.
                return BuildGrid(anchorableGroup.Children, Orientation.Horizontal);
            }
            return null;
        }

        private UIElement BuildGrid(IEnumerable<ILayoutElement> children, Orientation orientation)
        {
            Grid grid = new Grid();
            bool horizontal = orientation == Orientation.Horizontal;
            List<KeyValuePair<ILayoutElement, DefinitionBase>> sized = new List<KeyValuePair<ILayoutElement, DefinitionBase>>();
            foreach (ILayoutElement child in children)
            {
                UIElement childView = Build(child);
                if (childView == null)
                {
                    continue;
                }
                if (sized.Count > 0)
                {
                    GridSplitter splitter = new GridSplitter
                    {
                        ResizeBehavior = GridResizeBehavior.PreviousAndNext,
                        HorizontalAlignment = HorizontalAlignment.Stretch,
                        VerticalAlignment = VerticalAlignment.Stretch,
                    };
                    splitter.DragCompleted += (sender, args) => StoreSizes(sized, horizontal);
                    AddCell(grid, splitter, horizontal, new GridLength(4), 0);
                }
                ILayoutPositionableElement positionable = child as ILayoutPositionableElement;
                GridLength size = positionable == null ? new GridLength(1, GridUnitType.Star)
                    : (GridLength)LengthConverter.ConvertFromInvariantString(horizontal ? positionable.DockWidthText : positionable.DockHeightText);
                // Only a column gets a minimum size here, from DockMinWidth. DockMinHeight is
                // never read, and rows get no minimum, unlike AvalonDock, which also keeps
                // vertical cells at their minimum height.
                double minimum = positionable != null && horizontal ? positionable.DockMinWidth : 0;
                sized.Add(new KeyValuePair<ILayoutElement, DefinitionBase>(child, AddCell(grid, childView, horizontal, size, minimum)));
            }
            return sized.Count == 0 ? null : grid;
        }

        private static DefinitionBase AddCell(Grid grid, UIElement element, bool horizontal, GridLength size, double minimum)
        {
            DefinitionBase definition;
            if (horizontal)
            {
                definition = new ColumnDefinition { Width = size, MinWidth = minimum };
                grid.ColumnDefinitions.Add((ColumnDefinition)definition);
                Grid.SetColumn(element, grid.ColumnDefinitions.Count - 1);
            }
            else
            {
                definition = new RowDefinition { Height = size };
                grid.RowDefinitions.Add((RowDefinition)definition);
                Grid.SetRow(element, grid.RowDefinitions.Count - 1);
            }
            grid.Children.Add(element);
            return definition;
        }

        /// <summary>Keeps the sizes a splitter gave the cells, so a saved layout has them.</summary>
        private static void StoreSizes(List<KeyValuePair<ILayoutElement, DefinitionBase>> sized, bool horizontal)
        {
            foreach (KeyValuePair<ILayoutElement, DefinitionBase> entry in sized)
            {
                ILayoutPositionableElement positionable = entry.Key as ILayoutPositionableElement;
                if (positionable == null)
                {
                    continue;
                }
                if (horizontal)
                {
                    // Sizes are written back only when a splitter drag ends, and then for every
                    // cell in that grid. Changes the layout makes to these sizes later show only
                    // after the next rebuild.
                    positionable.DockWidthText = LengthConverter.ConvertToInvariantString(((ColumnDefinition)entry.Value).Width);
                }
                else
                {
                    positionable.DockHeightText = LengthConverter.ConvertToInvariantString(((RowDefinition)entry.Value).Height);
                }
            }
        }

        private UIElement BuildTabs(IEnumerable<LayoutContent> contents, Dock placement)
        {
            TabControl tabControl = new TabControl { TabStripPlacement = placement };
            foreach (LayoutContent content in contents)
            {
                TabItem tab = new TabItem { Header = BuildHeader(content) };
                tab.SetBinding(ContentControl.ContentProperty, new Binding("Content") { Source = content });
                tab.SetBinding(FrameworkElement.ToolTipProperty, new Binding("ToolTip") { Source = content });
                tab.SetBinding(TabItem.IsSelectedProperty, new Binding("IsSelected") { Source = content, Mode = BindingMode.TwoWay });
                tabs.Add(tab);
                tabControl.Items.Add(tab);
            }
            return tabControl;
        }

        private static object BuildHeader(LayoutContent content)
        {
            TextBlock title = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
            title.SetBinding(TextBlock.TextProperty, new Binding("Title") { Source = content });
            LayoutAnchorable anchorable = content as LayoutAnchorable;
            bool hasButton = anchorable != null ? anchorable.CanHide : content.CanClose;
            if (!hasButton)
            {
                return title;
            }
            Button button = new Button
            {
                Content = "\u00D7",
                Margin = new Thickness(4, 0, 0, 0),
                Padding = new Thickness(2, 0, 2, 0),
                BorderThickness = new Thickness(0),
                Background = Brushes.Transparent,
            };
            button.Click += (sender, args) =>
            {
                if (anchorable != null)
                {
                    anchorable.Hide();
                }
                else
                {
                    content.Close();
                }
            };
            StackPanel header = new StackPanel { Orientation = Orientation.Horizontal };
            header.Children.Add(title);
            header.Children.Add(button);
            return header;
        }
    }
}
