/*
 * Runs a delegate either on the calling thread or through the dispatcher of a given object. With
 * the check enabled, a non-null SynchronizationContext on the calling thread means the task runs
 * there at once. Otherwise it is sent to obj's dispatcher: Invoke waits for it to finish and
 * BeginInvoke queues it. When obj is null and the task is not run directly, nothing runs.
 */
using System.Windows.Threading;
using System.Threading;
using System;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 防止线程阻塞的类
    /// </summary>
    public static class ThreadTransform
    {
        /// <summary>
        /// Invoke调用方法，防止线程阻塞
        /// </summary>
        /// <param name="obj">一个空对象</param>
        /// <param name="task">线程执行任务</param>
        /// <param name="needIudge">是否需要判断同步对象</param>
        public static void Invoke(DispatcherObject obj, Action task, bool needIudge = true)
        {
            if (needIudge)
            {
                // Only the presence of a current context is tested, not its kind, so any context
                // type causes the task to run inline.
                if (SynchronizationContext.Current != null)
                {
                    task();
                }
                else if (obj != null)
                {
                    obj.Dispatcher.Invoke(task);
                }
            }
            else
            {
                if (obj != null)
                {
                    obj.Dispatcher.Invoke(task);
                }
            }

        }
        /// <summary>
        /// BeginInvoke方法调用，防止线程阻塞
        /// </summary>
        /// <param name="obj">一个空对象</param>
        /// <param name="task">线程执行任务</param>
        /// <param name="needJudge">是否需要判断同步对象</param>
        public static void BeginInvoke(DispatcherObject obj, Action task, bool needJudge = true)
        {
            if (needJudge)
            {
                if (SynchronizationContext.Current != null)
                {
                    task();
                }
                else if (obj != null)
                {
                    obj.Dispatcher.BeginInvoke(task);
                }
            }
            else
            {
                if (obj != null)
                {
                    obj.Dispatcher.BeginInvoke(task);
                }
            }

        }
    }
}
