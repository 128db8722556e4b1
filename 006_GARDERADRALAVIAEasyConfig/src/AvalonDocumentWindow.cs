/*
 * Hosts one or more view contents in an AvalonDock document tab and keeps each content's
 * WorkbenchWindow back-reference in step with its membership in the window's collection. The
 * nested collection sets or clears that reference on every insert, replace, remove and clear. The
 * first content inserted supplies the tab's control, title and tooltip. Closing the tab disposes
 * and empties the contents, and selection changes are passed on to contents derived from
 * AbstractViewContent.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GARDERA.ZENRIREX.Framework.Presentation;
using System.Windows.Markup;

namespace GARDERA.DRALAVIA.EasyConfig
{
    class AvalonDocumentWindow : Xceed.Wpf.AvalonDock.Layout.LayoutDocument, IWorkbenchWindow
    {
        IWorkbenchLayout workbenchLayout;
        ViewContentCollection viewContents;
		
        public AvalonDocumentWindow(IWorkbenchLayout layout)
        {
            this.workbenchLayout = layout;
            this.viewContents = new ViewContentCollection(this);
        }

		#region IWorkbenchWindow
        /// <summary>
        /// Takes a ToList snapshot so disposing does not enumerate the live collection; Clear then
        /// detaches each content through ClearItems.
        /// </summary>
        void Dispose()
        {
            ViewContents.ToList().ForEach(vc => vc.Dispose());
            ViewContents.Clear();
        }

        public void SwitchView(int viewNumber)
        { }
        /// <summary>
        /// Ignores force and returns true only if no contents remain after Close.
        /// </summary>
        public bool CloseWindow(bool force)
        {
            this.Close();
            return ViewContents.Count == 0;
        }
        public void SelectWindow()
        {
            this.IsSelected = true;
        }
        protected override void OnClosed()
        {
            base.OnClosed();
            Dispose();
        }
        public IViewContent ActiveViewContent { get; set; }
        public ImageSource Icon { get; set; }
		string IWorkbenchWindow.Title { get { return Title; } }
		#endregion

        sealed class ViewContentCollection : System.Collections.ObjectModel.Collection<IViewContent>
        {
            readonly AvalonDocumentWindow window;
            internal ViewContentCollection(AvalonDocumentWindow window)
            {
                this.window = window;
            }
            /// <summary>
            /// Unregisters before base.ClearItems, because the items can no longer be enumerated
            /// once cleared.
            /// </summary>
            protected override void ClearItems()
            {
                foreach (IViewContent content in this)
                {
                    window.UnregisterContent(content);
                }
                base.ClearItems();
            }
            protected override void InsertItem(int index, IViewContent item)
            {
                base.InsertItem(index, item);
                window.RegisterNewContent(item);
                // Only the first insertion sets the tab's content, so adding a second content
                // leaves the first one's control and title showing.
                if (this.Count == 1)
                {
                    window.Content = item.Control;
                    window.Title = item.Title;
                    window.ToolTip = item.InfoTip;
                }
            }
            protected override void RemoveItem(int index)
            {
                // Reads this[index] before removal, since afterwards that index holds the next
                // item.
                window.UnregisterContent(this[index]);
                base.RemoveItem(index);
            }
            protected override void SetItem(int index, IViewContent item)
            {
                window.UnregisterContent(this[index]);
                base.SetItem(index, item);
                window.RegisterNewContent(item);
            }
        }
		
        void RegisterNewContent(IViewContent content)
        {
            content.WorkbenchWindow = this;
        }
        void UnregisterContent(IViewContent content)
        {
            content.WorkbenchWindow = null;
        }
		
        public IList<IViewContent> ViewContents
        {
            get
            {
                return viewContents;
            }
        }
		
        /// <summary>
        /// Forwards the old and new selection state to each content; contents that do not derive
        /// from AbstractViewContent are skipped.
        /// </summary>
        protected override void OnIsSelectedChanged(bool oldValue, bool newValue)
        {
            foreach (IViewContent c in viewContents)
            {
                AbstractViewContent abstractViewContent = c as AbstractViewContent;
                if (abstractViewContent != null)
                {
                    abstractViewContent.ActiveChanged(oldValue, newValue);
                }
            }
        }
    }
}
