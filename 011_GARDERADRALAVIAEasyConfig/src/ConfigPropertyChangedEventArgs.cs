/*
 * Names the changed property and the Uri of the config it belongs to;
 * DeviceFunction.NotifyPropertyChanged creates these.
 */
using System;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public class ConfigPropertyChangedEventArgs : EventArgs
    {
        public Uri ConfigUri { get; private set; }
        public string PropertyName { get; private set; }

        public ConfigPropertyChangedEventArgs(Uri configUri, string propertyName)
        {
            this.ConfigUri = configUri;
            this.PropertyName = propertyName;
        }
    }
}
