/*
 * Exception that carries an untyped ErrorCode next to the message; the parameterless constructor
 * leaves ErrorCode null.
 */
using System;
using IxvaRix.Base.Entity;
namespace IxvaRix.Base
{
    [Serializable()]
    public class ExceptionBase : Exception
    {
        public object ErrorCode { get; set; }
        public ExceptionBase()
        { }
        public ExceptionBase(string message) : base(message)
        {
            // A plain message is wrapped in a ServiceErrorCode, so ErrorCode is set here too.
            this.ErrorCode = new ServiceErrorCode(message);
        }
        public ExceptionBase(ServiceErrorCode errorCode)
            : base(errorCode.Message)
        {
            ErrorCode = errorCode;
        }
        public ExceptionBase(object errorCode, string message) : base(message)
        {
            this.ErrorCode = errorCode;
        }

        /// <summary>
        /// Copies the given exception's message and its InnerException, so that exception itself is
        /// not in the chain.
        /// </summary>
        public ExceptionBase(object errorCode, Exception exception) : 
            base(exception.Message, exception.InnerException)
        {
            this.ErrorCode = errorCode;
        }

    }
}
