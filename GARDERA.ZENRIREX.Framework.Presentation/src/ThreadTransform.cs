using System;
using System.Windows.Threading;

namespace GARDERA.ZENRIREX.Framework.Presentation
{
    /// <summary>
    /// Runs a task on the thread of a dispatcher object.
    /// </summary>
    public static class ThreadTransform
    {
        /// <summary>
        /// Runs the task at once when <paramref name="needJudge"/> is set and the caller is already on the
        /// object's thread (or there is no object), else waits for the object's dispatcher to run it.
        /// </summary>
        public static void Invoke(DispatcherObject obj, Action task, bool needJudge = true)
        {
            if (obj == null || (needJudge && obj.CheckAccess()))
            {
                task();
            }
            else
            {
                obj.Dispatcher.Invoke(task);
            }
        }
    }
}
