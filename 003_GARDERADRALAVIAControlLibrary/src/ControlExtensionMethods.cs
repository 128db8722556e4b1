/*
 * Helpers for WPF windows and element trees: centring a window on an owner, searching the visual
 * tree downward by name, DataContext type or element type, and searching upward for an ancestor.
 * Downward searches recurse depth-first through VisualTreeHelper children, test each node before
 * its children, and return the first hit or null. TryFindFromPoint hit-tests a point. When the hit
 * element is not of the wanted type, it climbs through GetParentObject and TryFindParent, which
 * also cross content elements.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace GARDERA.DRALAVIA.ControlLibrary
{
    /// <summary>
    /// Description of ControlExtensionMethods.
    /// </summary>
    public static class ControlExtensionMethods
    {
        /// <summary>
        /// Sets the application's main window as owner. Any exception from assigning Owner is
        /// swallowed, and CenterOwner is set either way.
        /// </summary>
        public static void SetWindowStartLocationCenterOwner(this Window win)
        {
            try
            {
                win.Owner = Application.Current.MainWindow;
            }
            catch
            {
            }
            win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        public static void SetWindowStartLocationCenterOwner(this Window win, Window ownerWin)
        {
            win.Owner = ownerWin;
            win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        /// <summary>  
        /// 从当前树的根节点向下查找
        /// </summary>  
        /// <typeparam name="T"></typeparam>  
        /// <param name="obj"></param>  
        /// <param name="name"></param>  
        /// <returns></returns>  
        public static T VisualDownwardSearch<T>(DependencyObject obj, string name) where T : FrameworkElement
        {
            // The node itself is tested before its children, so obj is returned when it matches.
            // Names compare by exact, case-sensitive equality.
            if (obj is T)
            {
                var dependencyObj = (T)obj;
                if (dependencyObj.Name == name)
                {
                    return dependencyObj;
                }
            }

            var count = VisualTreeHelper.GetChildrenCount(obj);
            for (var i = 0; i < count; i++)
            {
                var findResult = VisualDownwardSearch<T>(VisualTreeHelper.GetChild(obj, i), name);
                if (findResult != null)
                {
                    return findResult;
                }
            }
            return null;
        }

        /// <summary>  
        /// 从当前树的根节点向下查找
        /// </summary>  
        /// <typeparam name="T"></typeparam>  
        /// <param name="obj"></param>  
        /// <param name="dataContextType">The Type of DataContext</param>  
        /// <returns></returns>  
        public static T VisualDownwardSearch<T>(DependencyObject obj, System.Type dataContextType) where T : FrameworkElement
        {
            // Matches only when the DataContext's runtime type equals dataContextType exactly; an
            // instance of a subclass does not match. Because DataContext is inherited, children of
            // a match share it, but the outermost match is returned first.
            if (obj is T)
            {
                var dependencyObj = (T)obj;
                var dataContext = dependencyObj.DataContext;
                if (dataContext != null &&  dataContext.GetType() == dataContextType)
                {
                    return dependencyObj;
                }
            }

            var count = VisualTreeHelper.GetChildrenCount(obj);
            for (var i = 0; i < count; i++)
            {
                var findResult = VisualDownwardSearch<T>(VisualTreeHelper.GetChild(obj, i), dataContextType);
                if (findResult != null)
                {
                    return findResult;
                }
            }
            return null;
        }

        /// <summary>   
        /// 从当前元素向上查找，直到获取指定类型的对象
        /// </summary>  
        /// <typeparam name="T"></typeparam>  
        /// <param name="obj"></param>  
        /// <returns></returns>  
        public static T VisualUpwardSearch<T>(DependencyObject obj) where T : FrameworkElement
        {
            // Reaching the root, whose visual parent is null, ends the climb with null.
            if (obj == null)
            {
                return null;
            }

            if (obj is T)
            {
                return (T)obj;
            }
            else
            {
                return VisualUpwardSearch<T>(VisualTreeHelper.GetParent(obj));
            }
        }

        /// <summary>  
        /// 从当前树的根节点向下查找
        /// </summary>  
        /// <typeparam name="T"></typeparam>  
        /// <param name="obj"></param>  
        /// <returns></returns>  
        public static T VisualDownwardSearch<T>(this DependencyObject obj) where T : FrameworkElement
        {
            // Returns obj itself when it is a T. Otherwise returns the first T among its
            // descendants in depth-first pre-order.
            if (obj is T)
            {
                return (T)obj;
            }

            var count = VisualTreeHelper.GetChildrenCount(obj);
            for (var i = 0; i < count; i++)
            {
                T findResult = VisualDownwardSearch<T>(VisualTreeHelper.GetChild(obj, i));
                if (findResult != null)
                {
                    return findResult;
                }
            }
            return null;
        }

        /// <summary>
        /// VisualTreeHelper.GetParent accepts only visual objects, so content elements are resolved
        /// here through their content parent, then their logical Parent. A ContentElement that is
        /// not a FrameworkContentElement and has no content parent gives null.
        /// </summary>
        private static DependencyObject  GetParentObject(DependencyObject child)
        {
            if (child == null)
            {
                return null;
            }

            //handle content elements separately
            ContentElement contentElement = child as ContentElement;
            if (contentElement != null)
            {
                DependencyObject parent = ContentOperations.GetParent(contentElement);
                if (parent != null)
                {
                    return parent;
                }

                FrameworkContentElement fce = contentElement as FrameworkContentElement;
                if (fce == null)
                {
                    return null;
                }
                return fce.Parent;
            }

            return VisualTreeHelper.GetParent(child);
        }

        /// <summary>
        /// Starts from the parent, so child itself is never returned. Each call climbs one step
        /// until it finds a T or reaches the top of the tree.
        /// </summary>
        private static T TryFindParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parentObject = GetParentObject(child);

            if (parentObject == null)
            {
                return null;
            }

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

        public static T TryFindFromPoint<T>(UIElement reference, Point point) where T : DependencyObject
        {
            // point is in reference's coordinates, and InputHitTest gives the topmost hit-testable
            // element there, or null. For example, with T as ListBoxItem, a hit on a TextBlock
            // inside an item returns that item.
            DependencyObject element = reference.InputHitTest(point) as DependencyObject;
            if (element == null)
            {
                return null;
            }

            if (element is T)
            {
                return (T)element;
            }

            return TryFindParent<T>(element);
        }
    }
}
