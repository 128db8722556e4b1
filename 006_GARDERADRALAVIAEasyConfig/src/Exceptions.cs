namespace GARDERA.DRALAVIA.EasyConfig
{
    using System;

    #region DevCommException

    /// <summary>
    ///     The exception that about device communication.
    /// </summary>
    public class DevCommException : Exception
    {
        #region Constructors & Destructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="DevCommException" /> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public DevCommException(string message)
            : base(message)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="DevCommException" /> class with a specified error message and a
        ///     reference to the inner exception.
        /// </summary>
        /// <param name="message">The message that describes the reason.</param>
        /// <param name="innerException">The inner exception.</param>
        public DevCommException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        #endregion
    }

    #endregion

    #region ReportSheetException

    /// <summary>
    /// The exception that is about fault sheet.
    /// </summary>
    public class ReportSheetException : Exception
    {
        #region Properties

        /// <summary>
        /// Gets URI of the data group of fault sheet.
        /// </summary>
        public Uri DataSourceUri { get; private set; }

        #endregion

        #region Constructors & Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportSheetException"/> class.
        /// </summary>
        /// <param name="dataSourceUri">The URI of the data group of fault sheet.</param>
        /// <param name="message">The message that describes the error.</param>
        public ReportSheetException(Uri dataSourceUri, string message)
            : base(message)
        {
            // The URI is kept so a handler can tell which data group's sheet failed without
            // parsing the message.
            this.DataSourceUri = dataSourceUri;
        }

        #endregion
    }

    #endregion
}
