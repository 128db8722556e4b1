/*
 * Passes an opaque connection state object to handlers, which may set the inherited Cancel flag.
 */
using System.ComponentModel;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public class ConnectionValidatingEventArgs : CancelEventArgs
    {
        public object ConnectionState { get; private set; }
        public ConnectionValidatingEventArgs(object state)
        {
            this.ConnectionState = state;
        }
    }
}
