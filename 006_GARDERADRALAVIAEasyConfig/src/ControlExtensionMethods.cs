/*
 * Helpers for WPF windows and element trees. Two overloads give a window an owner and center it on
 * that owner. The search methods recurse through the visual tree: downward, depth-first from a
 * root, for the first element of a type, optionally matched by Name or by exact DataContext type;
 * or upward through visual parents. TryFindFromPoint hit-tests a point and then climbs through
 * GetParentObject and TryFindParent, which step over content elements as well as visuals.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Interop;
using System;
namespace GARDERA.DRALAVIA.EasyConfig
{
    public static class ControlExtensionMethods
    {

        /// <summary>
        /// change the Start Location of Window as CenterOwner by Owner's property
        /// </summary>
        /// <param name="win"></param>
        public static void SetWindowStartLocationCenterOwner(this Window win)
        {
            // Any exception while assigning the owner is swallowed, so the window still gets
            // CenterOwner placement. For example, if Application.Current is null, the resulting
            // NullReferenceException is caught and Owner is left unchanged.
            try
            {
                win.Owner = Application.Current.MainWindow;
            }
            catch
            { }
            
            win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        public static void SetWindowStartLocationCenterOwner(this Window win, Window ownerWin)
        {
            win.Owner = ownerWin;
            win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }


        /// <summary>
        /// The search is pre-order. The node is tested before its children, and children are
        /// visited in index order, so the first match in that order wins. A T whose Name differs
        /// does not stop the descent into its children. The method returns null when nothing
        /// matches.
        /// </summary>
        public static T VisualDownwardSearch<T>(DependencyObject obj, string name) where T : FrameworkElement
        {
            if (obj is T)
            {
                T tmp = (T)obj;
                if (tmp.Name == name)
                {
                    return tmp;
                }
            }

            int childrenCount = VisualTreeHelper.GetChildrenCount(obj);
            for (int i = 0; i < childrenCount; i++)
            {
                var v = VisualDownwardSearch<T>(VisualTreeHelper.GetChild(obj, i), name);
                if (v != null)
                {
                    return v;
                }
            }
            return null;
        }

        /// <summary>
        /// Uses the same traversal but compares the exact runtime type of DataContext, so a derived
        /// type does not match and a null DataContext is skipped. DataContext is inherited, so
        /// nested Ts often share one, and the outermost is returned.
        /// </summary>
        public static T VisualDownwardSearch<T>(DependencyObject obj, Type dataContextType) where T : FrameworkElement
        {
            if (obj is T)
            {
                T tmp = (T)obj;
                object dataContext = tmp.DataContext;
                if (dataContext != null && dataContext.GetType() == dataContextType)
                {
                    return tmp;
                }
            }

            int childrenCount = VisualTreeHelper.GetChildrenCount(obj);
            for (int i = 0; i < childrenCount; i++)
            {
                var v = VisualDownwardSearch<T>(VisualTreeHelper.GetChild(obj, i), dataContextType);
                if (v != null)
                {
                    return v;
                }
            }
            return null;
        }

        /// <summary>
        /// Tests obj itself first, so an element of type T returns itself. It climbs only through
        /// visual parents and returns null past the root.
        /// </summary>
        public static T VisualUpwardSearch<T>(this DependencyObject obj) where T : FrameworkElement
        {
            if (obj == null)
            {
                return null;
            }

            if (obj is T)
            {
                return (T)obj;
            }

            return VisualUpwardSearch<T>(VisualTreeHelper.GetParent(obj));
        }



        /// <summary>
        /// Returns obj or its first descendant of type T in depth-first order, with no other
        /// filter.
        /// </summary>
        public static T VisualDownwardSearch<T>(DependencyObject obj) where T : FrameworkElement
        {
            if (obj is T)
            {
                return (T)obj;
            }

            int childrenCount = VisualTreeHelper.GetChildrenCount(obj);
            for (int i = 0; i < childrenCount; i++)
            {
                var v = VisualDownwardSearch<T>(VisualTreeHelper.GetChild(obj, i));
                if (v != null)
                {
                    return v;
                }
            }
            return null;
        }

        /// <summary>
        /// Content elements are not visuals, so their parent comes from
        /// ContentOperations.GetParent, with FrameworkContentElement.Parent as the fallback. Every
        /// other object uses its visual parent.
        /// </summary>
        private static DependencyObject GetParentObject(DependencyObject child)
        {
            if (child == null) return null;
            ContentElement contentElement = child as ContentElement;

            if (contentElement != null)
            {
                DependencyObject parent = ContentOperations.GetParent(contentElement);
                if (parent != null) return parent;

                FrameworkContentElement fce = contentElement as FrameworkContentElement;
                return fce != null ? fce.Parent : null;
            }

            return VisualTreeHelper.GetParent(child);
        }
        /// <summary>
        /// Skips ancestors that are not T and returns null once an object has no parent.
        /// </summary>
        private static T TryFindParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parentObject = GetParentObject(child);

            if (parentObject == null) return null;

            T parent = parentObject as T;
            if (parent != null)
            {
                return parent;
            }
            else
            {
                return TryFindParent<T>(parentObject);
            }
        }

        /// <summary>
        /// The point is in reference's coordinate space. The method returns null when the hit test
        /// finds nothing.
        /// </summary>
        public static T TryFindFromPoint<T>(UIElement reference, Point point)
            where T : DependencyObject
        {
            DependencyObject element = reference.InputHitTest(point) as DependencyObject;
            if (element == null) return null;
            if (element is T) return (T)element;
            else return TryFindParent<T>(element);
        }




    }
}
