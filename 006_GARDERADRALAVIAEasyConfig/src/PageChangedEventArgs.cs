using System.Windows;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// Arguments of PageControl.PageChangedEvent: the page the control moved to.
    /// </summary>
    public class PageChangedEventArgs : RoutedEventArgs
    {
        public PageChangedEventArgs(RoutedEvent routedEvent, object source, int currentPage)
            : base(routedEvent, source)
        {
            CurrentPage = currentPage;
        }

        /// <summary>The new current page, starting at 1.</summary>
        public int CurrentPage { get; private set; }
    }
}
