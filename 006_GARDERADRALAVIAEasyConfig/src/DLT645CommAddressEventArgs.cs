/*
 * Event data carrying a ulong communication address, set in the constructor and read-only to
 * handlers.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    using System;

    public class DLT645CommAddressEventArgs : EventArgs
    {
        public ulong CommAddress { get; private set; }

        public DLT645CommAddressEventArgs(ulong commAddress)
        {
            CommAddress = commAddress;
        }
    }
}
