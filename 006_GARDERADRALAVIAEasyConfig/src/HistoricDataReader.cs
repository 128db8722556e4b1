namespace GARDERA.DRALAVIA.EasyConfig
{
    using System;
    using System.Threading;
    using System.ComponentModel;

    /// <summary>
    ///     The reader that read data from device.
    /// </summary>
    public abstract class HistoricDataReader
    {
        #region Constructors & Destructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="HistoricDataReader" /> class.
        /// </summary>
        /// <param name="historicDataGroupUri">
        ///     URI of historic data group.
        /// </param>
        protected HistoricDataReader(Uri historicDataGroupUri)
        {
            // The device is resolved once at construction; a reader stays tied to the device
            // connected at that moment.
            this.OnlineDevice = OnlineConfigService.GetConnectedDeviceByUri(historicDataGroupUri).OnlineDevice;
        }

        #endregion

        #region Fields

        /// <summary>
        ///     The device.
        /// </summary>
        protected readonly OnlineDevice OnlineDevice;

        #endregion

        #region Events

        /// <summary>
        ///     Occurs when asynchronous data reading is complete.
        /// </summary>
        public event EventHandler<AsyncCompletedEventArgs> ReadDataCompleted;

        /// <summary>
        /// Occurs when asynchronous data exporting is complete.
        /// </summary>
        public event EventHandler<AsyncCompletedEventArgs> ExportDataCompleted;

        #endregion

        #region Public Methods and Operators

        /// <summary>
        ///     Reads data from device.
        /// </summary>
        /// <param name="token">
        ///     The cancel token.
        /// </param>
        public abstract void ReadData(CancellationToken token);

        /// <summary>
        /// Reads data from device asynchronously.
        /// </summary>
        /// <param name="token">
        /// The cancel token.
        /// </param>
        public void BeginReadData(CancellationToken token)
        {
            // Culture is captured on the calling thread because pool threads do not inherit it,
            // and localized messages and formats would otherwise differ.
            var cultureInfo = Thread.CurrentThread.CurrentCulture;
            var currentUiCulture = Thread.CurrentThread.CurrentUICulture;

            ThreadPool.QueueUserWorkItem(
                o =>
                    {
                        Thread.CurrentThread.CurrentCulture = cultureInfo;
                        Thread.CurrentThread.CurrentUICulture = currentUiCulture;

                        Exception error = null;
                        var cancelled = false;

                        try
                        {
                            this.ReadData(token);
                        }
                        catch (Exception e)
                        {
                            // A cancellation is reported through the cancelled flag and carries no
                            // error, so completion handlers can tell the two apart.
                            cancelled = e is OperationCanceledException;
                            if (!cancelled)
                            {
                                error = e;
                            }
                        }
                        finally
                        {
                            // Completion is raised from the finally block, so it fires exactly
                            // once whether reading succeeds, fails or is cancelled, and it runs on
                            // the pool thread, not the caller's.
                            this.NotifyTaskCompleted(
                                this.ReadDataCompleted, new AsyncCompletedEventArgs(error, cancelled, null));
                        }
                    });
        }

        /// <summary>
        /// Exports data from device.
        /// </summary>
        /// <param name="filePath">
        /// The path of the file on which the data is exported.
        /// </param>
        /// <param name="token">
        /// The cancel token.
        /// </param>
        /// <param name="condition">
        /// The query condition.
        /// </param>
        public abstract void ExportData(string filePath, CancellationToken token, DataQueryCondition condition = null);

        /// <summary>
        /// Exports data from device asynchronously.
        /// </summary>
        /// <param name="filePath">
        /// The path of the file on which the data is exported.
        /// </param>
        /// <param name="token">
        /// The cancel token.
        /// </param>
        /// <param name="condition">
        /// The query condition.
        /// </param>
        public void BeginExportData(string filePath, CancellationToken token, DataQueryCondition condition = null)
        {
            // Culture is captured here for the same reason as in BeginReadData.
            var cultureInfo = Thread.CurrentThread.CurrentCulture;
            var currentUiCulture = Thread.CurrentThread.CurrentUICulture;

            ThreadPool.QueueUserWorkItem(
                o =>
            {
                Thread.CurrentThread.CurrentCulture = cultureInfo;
                Thread.CurrentThread.CurrentUICulture = currentUiCulture;

                Exception error = null;
                var cancelled = false;

                try
                {
                    this.ExportData(filePath, token, condition);
                }
                catch (Exception e)
                {
                    // Cancellation is separated from real errors exactly as in BeginReadData.
                    cancelled = e is OperationCanceledException;
                    if (!cancelled)
                    {
                        error = e;
                    }
                }
                finally
                {
                    // ExportDataCompleted is raised on the pool thread once the export ends by any
                    // path.
                    this.NotifyTaskCompleted(
                        this.ExportDataCompleted, new AsyncCompletedEventArgs(error, cancelled, null));
                }
            });
        }

        #endregion

        #region Methods

        private void NotifyTaskCompleted(EventHandler<AsyncCompletedEventArgs> eventHandler, AsyncCompletedEventArgs args)
        {
            // Without subscribers the result, including any error, is discarded silently.
            if (eventHandler != null)
            {
                eventHandler(this, args);
            }
        }

        #endregion
    }
}
