// Stand-in for AvalonDock's layout element base types (Xceed.Wpf.AvalonDock.Layout): every element knows its
// parent, a container holds its children and takes an element out of its old container when it is added.
// No WPF type is held in a field, so the model runs without WPF (the tests run it under Mono).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace Xceed.Wpf.AvalonDock.Layout
{
    public interface ILayoutElement
    {
        ILayoutContainer Parent { get; }

        LayoutRoot Root { get; }
    }

    public interface ILayoutContainer : ILayoutElement
    {
        IEnumerable<ILayoutElement> Children { get; }

        void RemoveChild(ILayoutElement element);
    }

    public interface ILayoutPanelElement : ILayoutElement
    {
    }

    public interface ILayoutAnchorablePane : ILayoutPanelElement
    {
    }

    public interface ILayoutDocumentPane : ILayoutPanelElement
    {
    }

    /// <summary>A container whose children are kept in order, so a child can be put back at its index.</summary>
    internal interface ILayoutGroup : ILayoutContainer
    {
        int IndexOfChild(ILayoutElement element);

        void InsertChild(int index, ILayoutElement element);
    }

    /// <summary>Dock sizes as text ("200", "1*", "Auto"), the form the serializer writes and the view parses.</summary>
    internal interface ILayoutPositionableElement
    {
        string DockWidthText { get; set; }

        string DockHeightText { get; set; }

        double DockMinWidth { get; set; }
    }

    /// <summary>Orientation as text ("Horizontal", "Vertical") for the serializer.</summary>
    internal interface ILayoutOrientableElement
    {
        string OrientationText { get; set; }
    }

    public abstract class LayoutElement : ILayoutElement, INotifyPropertyChanged
    {
        private ILayoutContainer parent;

        public event PropertyChangedEventHandler PropertyChanged;

        public ILayoutContainer Parent
        {
            get { return parent; }
        }

        public LayoutRoot Root
        {
            get
            {
                ILayoutElement element = this;
                while (element.Parent != null)
                {
                    element = element.Parent;
                }
                return element as LayoutRoot;
            }
        }

        internal void SetParent(ILayoutContainer value)
        {
            ILayoutContainer oldParent = parent;
            parent = value;
            OnParentChanged(oldParent, value);
        }

        internal virtual void OnParentChanged(ILayoutContainer oldParent, ILayoutContainer newParent)
        {
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>Puts <paramref name="value"/> in a single-child slot of <paramref name="owner"/> in place of <paramref name="oldValue"/>.</summary>
        internal static void ReplaceSlot(ILayoutContainer owner, LayoutElement oldValue, LayoutElement value)
        {
            if (oldValue == value)
            {
                return;
            }
            if (value != null && value.Parent != null)
            {
                value.Parent.RemoveChild(value);
            }
            if (oldValue != null && oldValue.Parent == owner)
            {
                oldValue.SetParent(null);
            }
            if (value != null)
            {
                value.SetParent(owner);
            }
            RaiseUpdated(owner);
        }

        internal static void RaiseUpdated(ILayoutElement element)
        {
            LayoutRoot root = element.Root;
            if (root != null)
            {
                root.RaiseUpdated();
            }
        }

        /// <summary>The element and everything below it, parents before children.</summary>
        internal static IEnumerable<ILayoutElement> Descendants(ILayoutElement element)
        {
            yield return element;
            ILayoutContainer container = element as ILayoutContainer;
            if (container != null)
            {
                foreach (ILayoutElement child in container.Children.ToList())
                {
                    if (child == null)
                    {
                        continue;
                    }
                    foreach (ILayoutElement descendant in Descendants(child))
                    {
                        yield return descendant;
                    }
                }
            }
        }
    }

    public static class Extensions
    {
        /// <summary>Everything below the element, parents before children.</summary>
        public static IEnumerable<ILayoutElement> Descendents(this ILayoutElement element)
        {
            return LayoutElement.Descendants(element).Skip(1);
        }
    }

    /// <summary>The children of a layout container: adding a child sets its parent and takes it out of its old container.</summary>
    internal sealed class LayoutChildren<T> : ObservableCollection<T> where T : class, ILayoutElement
    {
        private readonly ILayoutContainer owner;

        internal LayoutChildren(ILayoutContainer owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, T item)
        {
            ILayoutContainer previous = item.Parent;
            if (previous != null)
            {
                int oldIndex = previous == owner ? IndexOf(item) : -1;
                previous.RemoveChild(item);
                if (oldIndex >= 0 && oldIndex < index)
                {
                    index--;
                }
            }
            base.InsertItem(Math.Min(index, Count), item);
            LayoutElement element = item as LayoutElement;
            if (element != null)
            {
                element.SetParent(owner);
            }
        }

        protected override void RemoveItem(int index)
        {
            T item = this[index];
            base.RemoveItem(index);
            Detach(item);
        }

        protected override void SetItem(int index, T item)
        {
            RemoveItem(index);
            InsertItem(index, item);
        }

        protected override void ClearItems()
        {
            List<T> items = this.ToList();
            base.ClearItems();
            items.ForEach(Detach);
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);
            LayoutElement.RaiseUpdated(owner);
        }

        private void Detach(T item)
        {
            LayoutElement element = item as LayoutElement;
            if (element != null && element.Parent == owner)
            {
                element.SetParent(null);
            }
        }
    }

    public abstract class LayoutGroup<T> : LayoutElement, ILayoutGroup where T : class, ILayoutElement
    {
        private readonly LayoutChildren<T> children;

        protected LayoutGroup()
        {
            children = new LayoutChildren<T>(this);
        }

        public ObservableCollection<T> Children
        {
            get { return children; }
        }

        IEnumerable<ILayoutElement> ILayoutContainer.Children
        {
            get { return children; }
        }

        public void RemoveChild(ILayoutElement element)
        {
            T child = element as T;
            if (child != null)
            {
                children.Remove(child);
            }
        }

        int ILayoutGroup.IndexOfChild(ILayoutElement element)
        {
            T child = element as T;
            return child == null ? -1 : children.IndexOf(child);
        }

        void ILayoutGroup.InsertChild(int index, ILayoutElement element)
        {
            children.Insert(Math.Min(Math.Max(index, 0), children.Count), (T)element);
        }
    }

    public abstract class LayoutPositionableGroup<T> : LayoutGroup<T>, ILayoutPositionableElement where T : class, ILayoutElement
    {
        // The sizes are kept as value and GridUnitType number (Auto 0, Pixel 1, Star 2). No member of this
        // generic class names a WPF type: Mono inflates all of a generic class's methods and would need WPF
        // for them. The GridLength properties are on the classes the program sets them on.
        internal double dockWidthValue = 1;
        internal int dockWidthUnit = 2;
        internal double dockHeightValue = 1;
        internal int dockHeightUnit = 2;
        /// <summary>
        /// This field starts at 0 and the setter below takes any value, unlike AvalonDock, whose
        /// LayoutPositionableGroup starts the minimum width at 25 and rejects a negative value.
        /// </summary>
        private double dockMinWidth;

        public double DockMinWidth
        {
            get { return dockMinWidth; }
            set
            {
                dockMinWidth = value;
                RaisePropertyChanged("DockMinWidth");
            }
        }

        string ILayoutPositionableElement.DockWidthText
        {
            get { return LengthText(dockWidthValue, dockWidthUnit); }
            set { ParseLength(value, out dockWidthValue, out dockWidthUnit); }
        }

        string ILayoutPositionableElement.DockHeightText
        {
            get { return LengthText(dockHeightValue, dockHeightUnit); }
            set { ParseLength(value, out dockHeightValue, out dockHeightUnit); }
        }

        private static string LengthText(double value, int unit)
        {
            if (unit == 0)
            {
                return "Auto";
            }
            string number = value.ToString(CultureInfo.InvariantCulture);
            return unit == 2 ? number + "*" : number;
        }

        private static void ParseLength(string text, out double value, out int unit)
        {
            text = text.Trim();
            if (string.Equals(text, "Auto", StringComparison.OrdinalIgnoreCase))
            {
                value = 1;
                unit = 0;
            }
            else if (text.EndsWith("*", StringComparison.Ordinal))
            {
                string number = text.Substring(0, text.Length - 1);
                value = number.Length == 0 ? 1 : double.Parse(number, CultureInfo.InvariantCulture);
                unit = 2;
            }
            else
            {
                value = double.Parse(text, CultureInfo.InvariantCulture);
                unit = 1;
            }
        }

        /// <summary>Orientation number (Horizontal 0, Vertical 1) as the serializer's text.</summary>
        internal static string OrientationText(int orientation)
        {
            return orientation == 1 ? "Vertical" : "Horizontal";
        }

        internal static int ParseOrientation(string text)
        {
            return string.Equals(text, "Vertical", StringComparison.OrdinalIgnoreCase) ? 1 : 0;
        }
    }
}
