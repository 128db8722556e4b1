/*
 * Carries the exception raised on a communication link and whether the retry limit was reached;
 * the flag defaults to false.
 */
using System;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public class CommLinkEventArgs : EventArgs
    {
        public Exception Error { get; private set; }
        public bool MaxRetryTimesReached { get; private set; }
        public CommLinkEventArgs(Exception error, bool maxRetryTimesReached = false)
        {
            this.Error = error;
            this.MaxRetryTimesReached = maxRetryTimesReached;
        }
    }
}
