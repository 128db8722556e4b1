/*
 * A paging bar control whose TotalPage, CurrentPage and EventNumber are dependency properties. A
 * change to any of the three is watched through property descriptors and reruns RefreshPageInfo,
 * which rewrites the description text, the page box and the enabled state of the four navigation
 * buttons. The button and Enter-key handlers move CurrentPage, refresh the display, and raise the
 * bubbling PageChanged routed event carrying the new page. Subscriptions are made in the
 * constructor, dropped on Unloaded and rebuilt on Loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public partial class PageControl : UserControl
    {
        /// <summary>
        /// Last text written to DescBlock, built from _originalPageDesc.
        /// </summary>
        private string _pageDesc;
        /// <summary>
        /// Resource format string; its placeholders are filled in order by EventNumber, EventDesc,
        /// CurrentPage and TotalPage.
        /// </summary>
        private string _originalPageDesc;

        /// <summary>
        /// Bubble routing lets any container above this control handle page changes without holding
        /// a reference to it.
        /// </summary>
        public static readonly RoutedEvent PageChangedEvent
            = EventManager.RegisterRoutedEvent("PageChangedEvent", RoutingStrategy.Bubble,
                typeof(RoutedEventArgs), typeof(PageControl));

        public event RoutedEventHandler PageChanged
        {
            add { AddHandler(PageChangedEvent, value); }
            remove { RemoveHandler(PageChangedEvent, value); }
        }

        /// <summary>
        /// Defaults to 0, which RefreshPageInfo treats like a single page, so all four buttons
        /// start disabled.
        /// </summary>
        public static readonly DependencyProperty TotalPageProperty = DependencyProperty.Register(
            "TotalPage", typeof(int), typeof(PageControl), new PropertyMetadata(0));

        public int TotalPage
        {
            get
            {
                return (int)(this.GetValue(PageControl.TotalPageProperty));
            }
            set
            {
                this.SetValue(PageControl.TotalPageProperty, value);   //触发依赖属性变更事件
            }
        }

        /// <summary>
        /// Defaults to 1; pages are counted from 1, not 0.
        /// </summary>
        public static readonly DependencyProperty CurrentPageProperty = DependencyProperty.Register(
            "CurrentPage", typeof(int), typeof(PageControl), new PropertyMetadata(1));

        public int CurrentPage
        {
            get
            {
                return (int)(this.GetValue(PageControl.CurrentPageProperty));
            }
            set
            {
                this.SetValue(PageControl.CurrentPageProperty, value); //触发依赖属性变更事件
            }
        }

        /// <summary>
        /// Only appears in the description text, but a change to it still triggers a refresh like
        /// the other two properties.
        /// </summary>
        public static readonly DependencyProperty EventNumberProperty = DependencyProperty.Register(
            "EventNumber", typeof(int), typeof(PageControl), new PropertyMetadata(0));

        public int EventNumber
        {
            get
            {
                return (int)(this.GetValue(PageControl.EventNumberProperty));
            }
            set
            {
                this.SetValue(PageControl.EventNumberProperty, value);  //触发依赖属性变更事件
            }
        }

        /// <summary>
        /// EventDesc is a plain property, so setting it does not refresh the text until one of the
        /// three dependency properties changes.
        /// </summary>
        public string EventDesc { get; set; }

        public string PageDesc { get; set; }

        public PageControl()
        {
            InitializeComponent();

            // Loaded before the subscriptions are made, so any refresh they trigger already has
            // its format string.
            _originalPageDesc = Properties.Resources.Page_Total;
            RegisterChangedEvent();

            //编辑时两个控件相互影响，造成无线循环，引用成员方法UnRegisterChangedEvent只针对新的空间对象，以后页面所有都被销毁，不用考虑UnRegisterChangedEvent方法订阅问题
            this.Unloaded += (sender, args) => { UnRegisterChangedEvent(); };
            // Unregistering before registering keeps a single subscription per property, because
            // the constructor has already subscribed before the first Loaded; after an Unloaded,
            // the same handler restores the subscriptions.
            this.Loaded += (sender, args) => { UnRegisterChangedEvent(); RegisterChangedEvent(); };
        }

        /// <summary>
        /// Has an EventHandler signature so it can serve as the value-changed callback; the
        /// navigation handlers call it directly with null arguments.
        /// </summary>
        private void RefreshPageInfo(object component, EventArgs e)
        {
            // Example: with EventNumber 3, CurrentPage 2 and TotalPage 5, those values fill the
            // format placeholders in that order, with EventDesc between EventNumber and
            // CurrentPage.
            _pageDesc = string.Format(_originalPageDesc, EventNumber, EventDesc, CurrentPage, TotalPage);
            DescBlock.Text = _pageDesc;

            PageBox.MaxPage = TotalPage;
            PageBox.Text = CurrentPage.ToString();

            // Example: with TotalPage 5 and CurrentPage 1, only Next and Last are enabled; with
            // CurrentPage 5, only First and Prev; with CurrentPage 3, all four. A TotalPage of 0
            // or 1 disables all four whatever CurrentPage is.
            if (TotalPage <= 1)
            {
                FirstpageBtn.IsEnabled = false;
                PrevpageBtn.IsEnabled = false;
                NextpageBtn.IsEnabled = false;
                LastpageBtn.IsEnabled = false;
            }
            else if (CurrentPage <= 1)
            {
                FirstpageBtn.IsEnabled = false;
                PrevpageBtn.IsEnabled = false;
                NextpageBtn.IsEnabled = true;
                LastpageBtn.IsEnabled = true;
            }
            else if (CurrentPage == TotalPage)
            {
                FirstpageBtn.IsEnabled = true;
                PrevpageBtn.IsEnabled = true;
                NextpageBtn.IsEnabled = false;
                LastpageBtn.IsEnabled = false;
            }
            else
            {
                FirstpageBtn.IsEnabled = true;
                PrevpageBtn.IsEnabled = true;
                NextpageBtn.IsEnabled = true;
                LastpageBtn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Each navigation handler acts only when the page would actually change. It refreshes
        /// before raising PageChanged, so listeners see the updated display and receive the new
        /// page number.
        /// </summary>
        private void ShowFirstpage(object sender, RoutedEventArgs e)
        {
            if (CurrentPage != 1)
            {
                CurrentPage = 1;
                RefreshPageInfo(null, null);
                PageChangedEventArgs newEventArgs = new PageChangedEventArgs(PageControl.PageChangedEvent, this, CurrentPage);
                this.RaiseEvent(newEventArgs);
            }
        }

        /// <summary>
        /// Stops at page 1, so CurrentPage never drops below 1 through this button.
        /// </summary>
        private void ShowPrevpage(object sender, RoutedEventArgs e)
        {
            if (CurrentPage > 1)
            {
                CurrentPage--;
                RefreshPageInfo(null, null);
                PageChangedEventArgs newEventArgs = new PageChangedEventArgs(PageControl.PageChangedEvent, this, CurrentPage);
                this.RaiseEvent(newEventArgs);
            }
        }

        /// <summary>
        /// Stops at TotalPage, so this button never moves past the last page.
        /// </summary>
        private void ShowNextpage(object sender, RoutedEventArgs e)
        {
            if (CurrentPage < TotalPage)
            {
                CurrentPage++;
                RefreshPageInfo(null, null);
                PageChangedEventArgs newEventArgs = new PageChangedEventArgs(PageControl.PageChangedEvent, this, CurrentPage);
                this.RaiseEvent(newEventArgs);
            }
        }

        private void ShowLastpage(object sender, RoutedEventArgs e)
        {
            if (CurrentPage != TotalPage)
            {
                CurrentPage = TotalPage;
                RefreshPageInfo(null, null);
                PageChangedEventArgs newEventArgs = new PageChangedEventArgs(PageControl.PageChangedEvent, this, CurrentPage);
                this.RaiseEvent(newEventArgs);
            }
        }

        /// <summary>
        /// Only the Enter key commits a typed page, and only while the box reports no error; the
        /// event is raised even when the typed number equals the current page.
        /// </summary>
        private void ShowInputPage(object sender, KeyEventArgs e)
        {
            if (!PageBox.IsError && e.Key == Key.Return)
            {
                // The trimmed text is parsed as a 16-bit integer, so it must be numeric and fit
                // that range.
                CurrentPage = Convert.ToInt16(PageBox.Text.Trim());
                RefreshPageInfo(null, null);
                PageChangedEventArgs newEventArgs = new PageChangedEventArgs(PageControl.PageChangedEvent, this, CurrentPage);
                this.RaiseEvent(newEventArgs);
            }
        }
        
        //将之注册成方法,往具体实现上面靠近
        private void RegisterChangedEvent()
        {
            // Passing this instance limits the callback to value changes on this control alone,
            // not on every PageControl.
            System.ComponentModel.DependencyPropertyDescriptor d = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(PageControl.TotalPageProperty, typeof(PageControl));
            d.AddValueChanged(this, RefreshPageInfo);

            System.ComponentModel.DependencyPropertyDescriptor dCurrentPage = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(PageControl.CurrentPageProperty, typeof(PageControl));
            dCurrentPage.AddValueChanged(this, RefreshPageInfo);

            System.ComponentModel.DependencyPropertyDescriptor dEvent = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(PageControl.EventNumberProperty, typeof(PageControl));
            dEvent.AddValueChanged(this, RefreshPageInfo);
        }

        /// <summary>
        /// RemoveValueChanged gets the same RefreshPageInfo method and the same instance, so each
        /// removal matches a handler that RegisterChangedEvent added.
        /// </summary>
        private void UnRegisterChangedEvent()
        {
            System.ComponentModel.DependencyPropertyDescriptor d = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(PageControl.TotalPageProperty, typeof(PageControl));
            d.RemoveValueChanged(this, RefreshPageInfo);

            System.ComponentModel.DependencyPropertyDescriptor dCurrentPage = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(PageControl.CurrentPageProperty, typeof(PageControl));
            dCurrentPage.RemoveValueChanged(this, RefreshPageInfo);

            System.ComponentModel.DependencyPropertyDescriptor dEvent = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(PageControl.EventNumberProperty, typeof(PageControl));
            dEvent.RemoveValueChanged(this, RefreshPageInfo);
        }
    }
}
