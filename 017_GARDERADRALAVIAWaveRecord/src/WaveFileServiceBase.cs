/*
 * Base for wave-file services. It holds the WaveFiles list and funnels reading, generating and
 * error progress into one ExportingProgressChanged event. That event's UserState is a two-string
 * array of wave name and stage. Subclasses override the Begin methods, whose defaults return null,
 * and declare their own completion events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.ZENRIREX.Framework;

namespace GARDERA.DRALAVIA.WaveRecord
{
    public abstract class WaveFileServiceBase
    {
        private readonly EventNotifier _notifier;

        public IList<WaveFile> WaveFiles { get; protected set; }

        public event EventHandler<ProgressChangedEventArgs> ExportingProgressChanged;
        public abstract event EventHandler<AsyncCompletedEventArgs> WaveFilesUpdated;
        public abstract event EventHandler<AsyncCompletedEventArgs> ExportCompleted;

        public WaveFileServiceBase(OnlineDevice device)
        {
            _notifier = new EventNotifier(this);
        }

        public virtual ICancel BeginObtainWaveInfo() { return null; }

        public virtual ICancel BeginExportWaveFiles(IList<int> indices, string exportPath) { return null; }

        protected void OnReadingProgressChanged(object sender, ProgressChangedEventArgs args)
        {
            // Casts UserState straight to String, so any other kind of state throws
            // InvalidCastException.
            NotifyProgressChanged((String)args.UserState, "Reading", args.ProgressPercentage);
        }

        protected void OnWritingProgressChanged(object sender, ProgressChangedEventArgs args)
        {
            NotifyProgressChanged((String)args.UserState, "Generating", args.ProgressPercentage);
        }

        /// <summary>
        /// The service also calls this directly with progress -1, putting an error message in the
        /// stage slot.
        /// </summary>
        protected void NotifyProgressChanged(String waveName, String stage, int progressPercentage)
        {
            object userState = new String[2] { waveName, stage };

            ProgressChangedEventArgs args = new ProgressChangedEventArgs(progressPercentage, userState);

            // Raised through the EventNotifier created in the constructor.
            _notifier.Notify(ExportingProgressChanged, args);
        }
    }
}
