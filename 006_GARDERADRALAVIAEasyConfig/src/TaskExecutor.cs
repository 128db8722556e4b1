/*
 * Runs actions or functions on the thread pool and reports completion through an EventNotifier
 * tied to the owner. The BeginExecute overloads copy the caller's culture and UI culture onto the
 * pool thread and then call the matching Execute. Execute catches every exception, treats
 * OperationCanceledException as a cancel, and passes any other error through the optional handler.
 * The overloads that take a token return a cancellation object the caller can use to stop the
 * work.
 */
using System.ComponentModel;
using System.Threading;

namespace GARDERA.DRALAVIA.EasyConfig
{
    using System;

    public class TaskExecutor
    {
        private readonly EventNotifier _notifier;
        /// <summary>
        /// Optional; when it is null, errors are reported unchanged.
        /// </summary>
        private readonly Func<Exception, Exception> _errorHandler;

        public TaskExecutor(object owner)
        {
            _notifier = new EventNotifier(owner);
        }

        public TaskExecutor(object owner, Func<Exception, Exception> handler) : this(owner)
        {
            _errorHandler = handler;
        }

        public ICancel BeginExecute(Action<ICancellationToken> action, EventHandler<AsyncCompletedEventArgs> completedHandler)
        {
            // A new source is created per call, so each started task has its own cancellation.
            CancellationTokenSource source = new CancellationTokenSource();
            Cancellation cancel = new Cancellation(source);
            BeginExecute(() => action(cancel), completedHandler);
            return cancel;
        }

        public void BeginExecute(Action action, EventHandler<AsyncCompletedEventArgs> completedHandler)
        {
            // Read on the calling thread because pool threads carry their own culture, so
            // formatting and resource lookups inside the work match the caller's.
            var currentCulture = Thread.CurrentThread.CurrentCulture;
            var currentUiCulture = Thread.CurrentThread.CurrentUICulture;

            ThreadPool.QueueUserWorkItem(o =>
            {
                Thread.CurrentThread.CurrentCulture = currentCulture;
                Thread.CurrentThread.CurrentUICulture = currentUiCulture;
                Execute(action, completedHandler);
            });
        }

        public void Execute(Action action, EventHandler<AsyncCompletedEventArgs> completedHandler)
        {
            Exception exception = null;
            bool isCancel = false;
            try
            {
                action();
            }
            catch (Exception error)
            {
                isCancel = error is OperationCanceledException; //取消操作都是以异常方式通知操作者，所以作为正常的取消对待
                // A cancel reports no error, only the Cancelled flag.
                if (!isCancel)
                {
                    exception = HandleError(error);
                }
            }
            finally
            {
                // Placed in finally so the completed handler fires once, whether the work
                // succeeded, failed or was cancelled.
                _notifier.Notify(completedHandler, new AsyncCompletedEventArgs(exception, isCancel, null));
            }
        }

        public ICancel BeginExecute(Func<ICancellationToken, object> function, EventHandler<AsyncCompletedEventArgs> completedHandler)
        {
            CancellationTokenSource source = new CancellationTokenSource();
            Cancellation cancel = new Cancellation(source);
            BeginExecute(() => function(cancel), completedHandler);
            return cancel;
        }

        public void BeginExecute(Func<object> function, EventHandler<AsyncCompletedEventArgs> completedHandler)
        {
            var currentCulture = Thread.CurrentThread.CurrentCulture;
            var currentUiCulture = Thread.CurrentThread.CurrentUICulture;

            ThreadPool.QueueUserWorkItem(o =>
            {
                Thread.CurrentThread.CurrentCulture = currentCulture;
                Thread.CurrentThread.CurrentUICulture = currentUiCulture;
                Execute(function, completedHandler);
            });
        }

        public void Execute(Func<object> function, EventHandler<AsyncCompletedEventArgs> completedHandler)
        {
            Exception exception = null;
            bool isCancel = false;
            // Stays null on failure or cancel, and is passed as the UserState of the completed
            // args.
            object result = null;
            try
            {
                result = function.Invoke();
            }
            catch (Exception error)
            {
                isCancel = error is OperationCanceledException; //取消操作都是以异常方式通知操作者，所以作为正常的取消对待
                if (!isCancel)
                {
                    exception = HandleError(error);
                }
            }
            finally
            {
                _notifier.Notify(completedHandler, new AsyncCompletedEventArgs(exception, isCancel, result));
            }
        }

        private Exception HandleError(Exception error)
        {
            if (_errorHandler != null)
            {
                // The handler may wrap or replace the error, and its result is what the completed
                // handler sees.
                return _errorHandler(error);
            }
            return error;
        }
    }
}
