// Stand-in for AvalonDock's layout containers (Xceed.Wpf.AvalonDock.Layout): the root with its panel, sides,
// floating windows and hidden anchorables, and the panels, pane groups and panes below it.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Xceed.Wpf.AvalonDock.Layout
{
    [ContentProperty("RootPanel")]
    public class LayoutRoot : LayoutElement, ILayoutContainer
    {
        /// <summary>
        /// The four sides are created once in the constructor and have no setters here, unlike
        /// AvalonDock's LayoutRoot, whose LeftSide, TopSide, RightSide and BottomSide can be
        /// assigned, as from XAML.
        /// </summary>
        private readonly LayoutAnchorSide leftSide;
        private readonly LayoutAnchorSide topSide;
        private readonly LayoutAnchorSide rightSide;
        private readonly LayoutAnchorSide bottomSide;
        private readonly LayoutChildren<LayoutFloatingWindow> floatingWindows;
        private readonly LayoutChildren<LayoutAnchorable> hidden;
        private LayoutPanel rootPanel;

        public LayoutRoot()
        {
            leftSide = NewSide();
            topSide = NewSide();
            rightSide = NewSide();
            bottomSide = NewSide();
            floatingWindows = new LayoutChildren<LayoutFloatingWindow>(this);
            hidden = new LayoutChildren<LayoutAnchorable>(this);
            RootPanel = new LayoutPanel();
        }

        /// <summary>Raised after any change in the tree below this root.</summary>
        internal event System.EventHandler Updated;

        public LayoutPanel RootPanel
        {
            get { return rootPanel; }
            set
            {
                LayoutPanel oldPanel = rootPanel;
                rootPanel = value;
                ReplaceSlot(this, oldPanel, value);
            }
        }

        public LayoutAnchorSide LeftSide
        {
            get { return leftSide; }
        }

        public LayoutAnchorSide TopSide
        {
            get { return topSide; }
        }

        public LayoutAnchorSide RightSide
        {
            get { return rightSide; }
        }

        public LayoutAnchorSide BottomSide
        {
            get { return bottomSide; }
        }

        public ObservableCollection<LayoutFloatingWindow> FloatingWindows
        {
            get { return floatingWindows; }
        }

        /// <summary>Anchorables that were hidden; an anchorable held here is not visible.</summary>
        public ObservableCollection<LayoutAnchorable> Hidden
        {
            get { return hidden; }
        }

        public IEnumerable<ILayoutElement> Children
        {
            get
            {
                if (rootPanel != null)
                {
                    yield return rootPanel;
                }
                yield return topSide;
                yield return rightSide;
                yield return leftSide;
                yield return bottomSide;
                foreach (LayoutFloatingWindow floatingWindow in floatingWindows)
                {
                    yield return floatingWindow;
                }
                foreach (LayoutAnchorable anchorable in hidden)
                {
                    yield return anchorable;
                }
            }
        }

        /// <summary>
        /// A side passed in is left in place here, while AvalonDock's root clears the matching side
        /// property instead.
        /// </summary>
        public void RemoveChild(ILayoutElement element)
        {
            if (element == rootPanel)
            {
                RootPanel = new LayoutPanel();
            }
            else if (element is LayoutFloatingWindow)
            {
                floatingWindows.Remove((LayoutFloatingWindow)element);
            }
            else if (element is LayoutAnchorable)
            {
                hidden.Remove((LayoutAnchorable)element);
            }
        }

        internal void RaiseUpdated()
        {
            System.EventHandler handler = Updated;
            if (handler != null)
            {
                handler(this, System.EventArgs.Empty);
            }
        }

        private LayoutAnchorSide NewSide()
        {
            LayoutAnchorSide side = new LayoutAnchorSide();
            side.SetParent(this);
            return side;
        }
    }

    [ContentProperty("Children")]
    public class LayoutPanel : LayoutPositionableGroup<ILayoutPanelElement>, ILayoutPanelElement, ILayoutOrientableElement
    {
        private int orientation;

        public Orientation Orientation
        {
            get { return (Orientation)orientation; }
            set
            {
                // The setter raises PropertyChanged even when the value is unchanged and raises no
                // PropertyChanging, whereas AvalonDock's setters return early on an equal value.
                orientation = (int)value;
                RaisePropertyChanged("Orientation");
            }
        }

        string ILayoutOrientableElement.OrientationText
        {
            get { return OrientationText(orientation); }
            set { orientation = ParseOrientation(value); }
        }
    }

    /// <summary>
    /// This group has no Orientation here, unlike AvalonDock's LayoutAnchorablePaneGroup, which
    /// lays its panes out horizontally or vertically.
    /// </summary>
    [ContentProperty("Children")]
    public class LayoutAnchorablePaneGroup : LayoutPositionableGroup<ILayoutAnchorablePane>, ILayoutAnchorablePane
    {
        public GridLength DockWidth
        {
            get { return new GridLength(dockWidthValue, (GridUnitType)dockWidthUnit); }
            set
            {
                dockWidthValue = value.Value;
                dockWidthUnit = (int)value.GridUnitType;
                RaisePropertyChanged("DockWidth");
            }
        }

        public GridLength DockHeight
        {
            get { return new GridLength(dockHeightValue, (GridUnitType)dockHeightUnit); }
            set
            {
                dockHeightValue = value.Value;
                dockHeightUnit = (int)value.GridUnitType;
                RaisePropertyChanged("DockHeight");
            }
        }
    }

    [ContentProperty("Children")]
    public class LayoutAnchorablePane : LayoutPositionableGroup<LayoutAnchorable>, ILayoutAnchorablePane
    {
        private string name;

        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                RaisePropertyChanged("Name");
            }
        }
    }

    [ContentProperty("Children")]
    public class LayoutDocumentPaneGroup : LayoutPositionableGroup<ILayoutDocumentPane>, ILayoutDocumentPane, ILayoutOrientableElement
    {
        private int orientation;

        public Orientation Orientation
        {
            get { return (Orientation)orientation; }
            set
            {
                orientation = (int)value;
                RaisePropertyChanged("Orientation");
            }
        }

        string ILayoutOrientableElement.OrientationText
        {
            get { return OrientationText(orientation); }
            set { orientation = ParseOrientation(value); }
        }
    }

    /// <summary>A pane of documents; an anchorable dragged into the document area is held here too.</summary>
    [ContentProperty("Children")]
    public class LayoutDocumentPane : LayoutPositionableGroup<LayoutContent>, ILayoutDocumentPane
    {
    }

    /// <summary>One edge of the root, holding groups of auto-hidden anchorables.</summary>
    [ContentProperty("Children")]
    public class LayoutAnchorSide : LayoutGroup<LayoutAnchorGroup>
    {
    }

    [ContentProperty("Children")]
    public class LayoutAnchorGroup : LayoutGroup<LayoutAnchorable>
    {
    }

    public abstract class LayoutFloatingWindow : LayoutElement, ILayoutContainer
    {
        public abstract IEnumerable<ILayoutElement> Children { get; }

        public abstract void RemoveChild(ILayoutElement element);
    }

    public class LayoutAnchorableFloatingWindow : LayoutFloatingWindow
    {
        private LayoutAnchorablePaneGroup rootPanel;

        public LayoutAnchorablePaneGroup RootPanel
        {
            get { return rootPanel; }
            set
            {
                LayoutAnchorablePaneGroup oldPanel = rootPanel;
                rootPanel = value;
                ReplaceSlot(this, oldPanel, value);
            }
        }

        public override IEnumerable<ILayoutElement> Children
        {
            get { return rootPanel == null ? Enumerable.Empty<ILayoutElement>() : new ILayoutElement[] { rootPanel }; }
        }

        public override void RemoveChild(ILayoutElement element)
        {
            if (element == rootPanel)
            {
                RootPanel = null;
            }
        }
    }

    public class LayoutDocumentFloatingWindow : LayoutFloatingWindow
    {
        private LayoutDocument rootDocument;

        public LayoutDocument RootDocument
        {
            get { return rootDocument; }
            set
            {
                LayoutDocument oldDocument = rootDocument;
                rootDocument = value;
                ReplaceSlot(this, oldDocument, value);
            }
        }

        public override IEnumerable<ILayoutElement> Children
        {
            get { return rootDocument == null ? Enumerable.Empty<ILayoutElement>() : new ILayoutElement[] { rootDocument }; }
        }

        public override void RemoveChild(ILayoutElement element)
        {
            if (element == rootDocument)
            {
                RootDocument = null;
            }
        }
    }
}
