/*
 * Base for device resources identified by a Uri, with a settable state and property notifications.
 */
using System;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public abstract class DeviceFunction : IDeviceResource
    {
        public Uri Uri { get; private set; }
        public ConfigableState State { get; set; }

        /// <summary>
        /// Static, so one subscription receives notifications from every instance; handlers tell
        /// them apart by ConfigUri.
        /// </summary>
        public static event EventHandler<ConfigPropertyChangedEventArgs> PropertyChanged;

        protected DeviceFunction(Uri uri)
        {
            this.Uri = uri;
        }

        public virtual void Relocate(UriHost newHost)
        {
            this.Uri = Uri.ReplaceHost(newHost);
        }

        public void NotifyPropertyChanged(string propertyName)
        {
            EventNotifier.NotifyEvent(this, PropertyChanged, new ConfigPropertyChangedEventArgs(Uri, propertyName));
        }
    }
}
