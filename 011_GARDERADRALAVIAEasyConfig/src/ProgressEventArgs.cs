/*
 * Reports progress or failure for a subject id. One constructor sets Progress and Description; the
 * other sets Error. The fields a constructor does not set keep their defaults.
 */
using System;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public class ProgressEventArgs : EventArgs
    {
        public string SubjectId { get; private set; }
        public int Progress { get; private set; }
        public string Description { get; private set; }
        public Exception Error { get; private set; }

        /// <summary>
        /// Private, so every instance gets its SubjectId through one of the two public
        /// constructors.
        /// </summary>
        private ProgressEventArgs(string id)
        {
            this.SubjectId = id;
        }

        public ProgressEventArgs(string id, int progress, string description)
            :this(id)
        {
            this.Progress = progress;
            this.Description = description;
        }

        public ProgressEventArgs(string id, Exception ex)
            :this(id)
        {
            this.Error = ex;
        }
    }
}
