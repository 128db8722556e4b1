/*
 * Base class that raises ProgressChanged through a supplied EventNotifier, packing a percentage
 * and a state object into a standard ProgressChangedEventArgs; the event field is handed over as
 * it is, even when no handlers are attached.
 */
using System;
using System.ComponentModel;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public abstract class ProgressNotifier
    {
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        protected void NotifyProgressChanged(EventNotifier notifier, int progressPercentage, object progressState)
        {
            var eventArgs = new ProgressChangedEventArgs(progressPercentage, progressState);
            notifier.Notify(ProgressChanged, eventArgs);
        }
    }
}
