namespace GARDERA.DRALAVIA.EasyConfig
{
    using System;

    /// <summary>
    /// The exception that about user management.
    /// </summary>
    public class UserManagementException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UserManagementException"/> class. 
        /// </summary>
        /// <param name="message">
        /// The messages that describes the error.
        /// </param>
        public UserManagementException(string message)
            : base(message)
        {
        }
    }
}
