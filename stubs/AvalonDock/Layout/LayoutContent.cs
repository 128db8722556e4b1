// Stand-in for AvalonDock's content elements (Xceed.Wpf.AvalonDock.Layout): LayoutContent with its title,
// content and selection, LayoutAnchorable (tool pane) with Hide/Show/Close, and LayoutDocument.
using System;
using System.Linq;

namespace Xceed.Wpf.AvalonDock.Layout
{
    public abstract class LayoutContent : LayoutElement
    {
        private string title;
        private string contentId;
        private object content;
        private object toolTip;
        private bool isSelected;
        private bool canClose = true;
        private bool canFloat = true;

        public event EventHandler IsSelectedChanged;

        public event EventHandler Closed;

        public string Title
        {
            get { return title; }
            set
            {
                // Like most setters of this file, it raises PropertyChanged even for an equal
                // value, which AvalonDock's LayoutContent skips.
                title = value;
                RaisePropertyChanged("Title");
            }
        }

        public string ContentId
        {
            get { return contentId; }
            set
            {
                contentId = value;
                RaisePropertyChanged("ContentId");
            }
        }

        public object Content
        {
            get { return content; }
            set
            {
                content = value;
                RaisePropertyChanged("Content");
            }
        }

        public object ToolTip
        {
            get { return toolTip; }
            set
            {
                toolTip = value;
                RaisePropertyChanged("ToolTip");
            }
        }

        /// <summary>Selecting a content deselects the other contents of its pane.</summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected == value)
                {
                    return;
                }
                isSelected = value;
                if (value && Parent != null)
                {
                    foreach (LayoutContent sibling in Parent.Children.OfType<LayoutContent>().ToList())
                    {
                        if (sibling != this)
                        {
                            sibling.IsSelected = false;
                        }
                    }
                }
                OnIsSelectedChanged(!value, value);
                EventHandler handler = IsSelectedChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
                RaisePropertyChanged("IsSelected");
            }
        }

        public bool CanClose
        {
            get { return canClose; }
            set
            {
                canClose = value;
                RaisePropertyChanged("CanClose");
            }
        }

        public bool CanFloat
        {
            get { return canFloat; }
            set
            {
                canFloat = value;
                RaisePropertyChanged("CanFloat");
            }
        }

        /// <summary>Takes the content out of the layout and raises Closed.</summary>
        public void Close()
        {
            // Only the parent's RemoveChild runs here, so a pane left empty stays in the tree;
            // AvalonDock's Close also has the root collect emptied panes.
            if (Parent != null)
            {
                Parent.RemoveChild(this);
            }
            OnClosed();
        }

        protected virtual void OnClosed()
        {
            EventHandler handler = Closed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected virtual void OnIsSelectedChanged(bool oldValue, bool newValue)
        {
        }

        /// <summary>Takes over the layout settings that <paramref name="source"/> was saved with.</summary>
        internal virtual void CopyLayoutState(LayoutContent source)
        {
            CanClose = source.CanClose;
            CanFloat = source.CanFloat;
            IsSelected = source.IsSelected;
        }
    }

    public class LayoutDocument : LayoutContent
    {
    }

    /// <summary>A tool pane. It is visible while it sits in a pane, group or side; Hide moves it to the root's Hidden list.</summary>
    public class LayoutAnchorable : LayoutContent
    {
        private double autoHideWidth;
        private double autoHideHeight;
        private bool canHide = true;
        private bool canAutoHide = true;

        public event EventHandler IsVisibleChanged;

        public double AutoHideWidth
        {
            get { return autoHideWidth; }
            set
            {
                autoHideWidth = value;
                RaisePropertyChanged("AutoHideWidth");
            }
        }

        public double AutoHideHeight
        {
            get { return autoHideHeight; }
            set
            {
                autoHideHeight = value;
                RaisePropertyChanged("AutoHideHeight");
            }
        }

        public bool CanHide
        {
            get { return canHide; }
            set
            {
                canHide = value;
                RaisePropertyChanged("CanHide");
            }
        }

        public bool CanAutoHide
        {
            get { return canAutoHide; }
            set
            {
                canAutoHide = value;
                RaisePropertyChanged("CanAutoHide");
            }
        }

        public bool IsVisible
        {
            get { return IsVisibleIn(Parent); }
            set
            {
                if (value)
                {
                    Show();
                }
                else
                {
                    Hide();
                }
            }
        }

        /// <summary>The container the anchorable was hidden from, and its index there; Show puts it back.</summary>
        internal ILayoutContainer PreviousContainer { get; set; }

        internal int PreviousIndex { get; set; }

        /// <summary>
        /// The cancelable argument is ignored and no Hiding event is raised here, whereas
        /// AvalonDock raises Hiding, which a handler can cancel when cancelable is true.
        /// </summary>
        public void Hide(bool cancelable = true)
        {
            LayoutRoot root = Root;
            if (!IsVisible || root == null)
            {
                return;
            }
            ILayoutGroup group = Parent as ILayoutGroup;
            PreviousContainer = Parent;
            PreviousIndex = group == null ? 0 : group.IndexOfChild(this);
            root.Hidden.Add(this);
        }

        /// <summary>
        /// Puts a hidden anchorable back where it was hidden from and selects it. When that container has
        /// left the layout, the first anchorable pane of the root panel takes it (a new pane if there is none).
        /// </summary>
        public void Show()
        {
            LayoutRoot root = Root;
            if (IsVisible || root == null)
            {
                return;
            }
            ILayoutGroup target = PreviousContainer as ILayoutGroup;
            if (target == null || target.Root != root)
            {
                target = Descendants(root.RootPanel).OfType<LayoutAnchorablePane>().FirstOrDefault();
                if (target == null)
                {
                    LayoutAnchorablePane pane = new LayoutAnchorablePane();
                    root.RootPanel.Children.Add(pane);
                    target = pane;
                }
            }
            target.InsertChild(PreviousIndex, this);
            PreviousContainer = null;
            IsSelected = true;
        }

        internal override void OnParentChanged(ILayoutContainer oldParent, ILayoutContainer newParent)
        {
            if (IsVisibleIn(oldParent) != IsVisibleIn(newParent))
            {
                EventHandler handler = IsVisibleChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
                RaisePropertyChanged("IsVisible");
            }
        }

        internal override void CopyLayoutState(LayoutContent source)
        {
            LayoutAnchorable anchorable = (LayoutAnchorable)source;
            AutoHideWidth = anchorable.AutoHideWidth;
            AutoHideHeight = anchorable.AutoHideHeight;
            CanHide = anchorable.CanHide;
            CanAutoHide = anchorable.CanAutoHide;
            PreviousContainer = anchorable.PreviousContainer;
            PreviousIndex = anchorable.PreviousIndex;
            base.CopyLayoutState(source);
        }

        private static bool IsVisibleIn(ILayoutContainer parent)
        {
            return parent != null && !(parent is LayoutRoot);
        }
    }
}
