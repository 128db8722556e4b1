/*
 * Hosts workbench view contents in an AvalonDock anchorable pane. The nested ViewContentCollection
 * intercepts insert, replace, remove and clear, so each IViewContent's WorkbenchWindow points at
 * this window while the collection holds it and is set to null when it leaves. The first item
 * inserted into an empty collection supplies the pane's content, title and tooltip. Closing the
 * pane disposes and clears every held content, and selection changes are forwarded to contents
 * that derive from AbstractViewContent.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Xceed.Wpf.AvalonDock.Layout;
using GARDERA.ZENRIREX.Framework.Presentation;
namespace GARDERA.DRALAVIA.EasyConfig
{
    internal class AvalonDockWindow : LayoutAnchorable , IWorkbenchWindow
    {
        #region Constructors

        private Collection<IViewContent> viewContents;
        private IWorkbenchLayout workbenchLayout;

        public AvalonDockWindow(IWorkbenchLayout layout)
        {
            this.workbenchLayout = layout;
            this.viewContents = new ViewContentCollection(this);
        }

        void Dispose()
        {
            // Disposal iterates over a copy because the following Clear changes the collection;
            // Clear also unregisters each content from this window.
            var list = ViewContents.ToList();
            list.ForEach(vc =>
            {
                vc.Dispose();
            });
            ViewContents.Clear();
        }

        #endregion Constructors
        #region IWorkbenchWindow Members

        public void SwitchView(int viewNumber)
        {
           
        }

        public bool CloseWindow(bool force)
        {
            // Returns whether ViewContents is empty after Close; the force argument is not used.
            Close();
            return ViewContents.Count == 0;
        }

        public void SelectWindow()
        {
            IsSelected = true;
        }
        protected override void OnClosed()
        {
            base.OnClosed();
            Dispose();
        }
        public IViewContent ActiveViewContent { get; set; }

        public ImageSource Icon { get; set; }

        public IList<IViewContent> ViewContents
        {
            get
            {
                return this.viewContents;
            }
        }

        #endregion IWorkbenchWindow Members

        #region IWorkbenchWindow Members

        /// <summary>
        /// Explicit interface implementation that exposes the anchorable's Title as read-only.
        /// </summary>
        string IWorkbenchWindow.Title
        {
            get { return Title; }
        }

        #endregion

        private void RegisterNewContent(IViewContent content)
        {
            content.WorkbenchWindow = this;
        }

        private void UnregisterContent(IViewContent content)
        {
            content.WorkbenchWindow = null;
        }

        protected override void OnIsSelectedChanged(bool oldValue, bool newValue)
        {
            // Passes the old and new selection state to each content that is an
            // AbstractViewContent; other contents are skipped.
            foreach (var vc in viewContents)
            {
                var avc = vc as AbstractViewContent;
                if (avc != null)
                {
                    avc.ActiveChanged(oldValue, newValue);
                }
            }
        }

        private sealed class ViewContentCollection : Collection<IViewContent>
        {
            private readonly AvalonDockWindow window;

            internal ViewContentCollection(AvalonDockWindow window)
            {
                this.window = window;
            }

            protected override void ClearItems()
            {
                // Every item is unregistered before base.ClearItems runs, because after that call
                // the items can no longer be enumerated.
                foreach (IViewContent content in this)
                {
                    window.UnregisterContent(content);
                }
                base.ClearItems();
            }

            /// <summary>
            /// 插入窗口项
            /// </summary>
            protected override void InsertItem(int index, IViewContent item)
            {
                base.InsertItem(index, item);
                this.window.RegisterNewContent(item);
                // The window takes the item's control, title and info tip only when the collection
                // goes from empty to one item; later inserts leave the displayed content
                // unchanged.
                if (this.Count == 1)
                {
                    this.window.Content = item.Control;
                    this.window.Title = item.Title;
                    this.window.ToolTip = item.InfoTip;
                }
            }
            /// <summary>
            /// 移除窗口项
            /// </summary>
            protected override void RemoveItem(int index)
            {
                // The item is read before removal so it can still be unregistered.
                this.window.UnregisterContent(base[index]);
                base.RemoveItem(index);
            }

            protected override void SetItem(int index, IViewContent item)
            {
                // The replaced item is detached and the new one attached, which keeps
                // WorkbenchWindow consistent; the pane's displayed content is not changed here.
                this.window.UnregisterContent(base[index]);
                base.SetItem(index, item);
                this.window.RegisterNewContent(item);
            }
        }
    }
}
