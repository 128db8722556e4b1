/*
 * Base for view models that raise INotifyPropertyChanged. Subscribers live in one delegate field
 * that add and remove update without locks, and Notify raises the event for a named property.
 * Subclasses must also supply RefreshView to redraw their whole view.
 */
using System.ComponentModel;

namespace GARDERA.DRALAVIA.ControlLibrary
{
    /// <summary>
    /// Base ViewModel
    /// </summary>
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        private PropertyChangedEventHandler event_PropertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // This subscribes without a lock. It builds the combined delegate from a snapshot
                // and publishes it only if the field still holds that snapshot. If another thread
                // changed the field meanwhile, CompareExchange returns the newer value and the
                // loop retries with it.
                PropertyChangedEventHandler handler = event_PropertyChanged;
                PropertyChangedEventHandler previous;
                do
                {
                    previous = handler;
                    PropertyChangedEventHandler updated = (PropertyChangedEventHandler)System.Delegate.Combine(previous, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref event_PropertyChanged, updated, previous);
                }
                while ((object)handler != previous);
            }
            remove
            {
                PropertyChangedEventHandler handler = event_PropertyChanged;
                PropertyChangedEventHandler previous;
                do
                {
                    previous = handler;
                    PropertyChangedEventHandler updated = (PropertyChangedEventHandler)System.Delegate.Remove(previous, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref event_PropertyChanged, updated, previous);
                }
                while ((object)handler != previous);
            }
        }

        /// <summary>
        /// Notify
        /// </summary>
        /// <param name="propertyName"></param>
        protected void Notify(string propertyName)
        {
            // Copying the field to a local first means a concurrent removal of the last subscriber
            // cannot null it between the check and the call.
            PropertyChangedEventHandler handler = event_PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 刷新整个视图
        /// </summary>
        public abstract void RefreshView();
    }
}
