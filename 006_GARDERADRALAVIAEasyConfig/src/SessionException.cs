namespace GARDERA.DRALAVIA.EasyConfig
{
    using System;

    /// <summary>
    /// The exception that is about session control and user management.
    /// </summary>
    public class SessionException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SessionException"/> class.
        /// </summary>
        /// <param name="message">
        /// The message that describes the error.
        /// </param>
        public SessionException(string message)
            : base(message)
        {
        }
    }
}
