/*
 * Thrown by register exchanges when a follow-up diagnosis reports a nonzero status.
 */
using System;

namespace GARDERA.ZENRIREX.Profibus
{
    public class DeviceResetException : Exception
    {
        public DeviceResetException()
            :base()
        {

        }
    }
}
