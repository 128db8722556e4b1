using System;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// Represents the exception that is about project management.
    /// </summary>
    public class ProjectManagementException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProjectManagementException"/> class.
        /// </summary>
        /// <param name="message">
        /// The messages that describes the error.
        /// </param>
        public ProjectManagementException(string message)
            : base(message)
        {
        }
    }
}
