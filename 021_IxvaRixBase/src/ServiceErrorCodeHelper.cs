/*
 * Turns service error codes, plain messages and validation results into thrown ExceptionBase
 * instances, and gives the message of an error code. ServiceOk, a null or empty message and a
 * valid result throw nothing.
 */
namespace IxvaRix.Base
{
    /// <summary>
    /// 服务错误代码转换帮助类
    /// </summary>
    public static class ServiceErrorCodeHelper
    {
        public static string ErrorCodeToMessage(Entity.ServiceErrorCode errorCode)
        {
            return errorCode.Message;
        }

        public static void ErrorCodeToException(Entity.ServiceErrorCode errorCode)
        {
            if (errorCode != Entity.ServiceErrorCode.ServiceOk)
            {
                throw new ExceptionBase(errorCode);
            }
        }

        /// <summary>
        /// The message replaces the caller's code: a new ServiceErrorCode is built from it, so the
        /// original code is not carried.
        /// </summary>
        public static void ErrorCodeToException(Entity.ServiceErrorCode errorCode, string message)
        {
            if (errorCode != Entity.ServiceErrorCode.ServiceOk)
            {
                throw new ExceptionBase(new Entity.ServiceErrorCode(message), message);
            }
        }

        public static void MessageToException(string message)
        {
            if (!string.IsNullOrEmpty(message))
            {
                throw new ExceptionBase(new Entity.ServiceErrorCode(message), message);
            }
        }

        /// <summary>
        /// The formatted text goes into the new code only, not as a separate exception message.
        /// </summary>
        public static void MessageToException(string message, params object[] args)
        {
            if (!string.IsNullOrEmpty(message))
            {
                message = string.Format(message, args);
                throw new ExceptionBase(new Entity.ServiceErrorCode(message));
            }
        }

        /// <summary>
        /// Only the first error's message is carried into the exception.
        /// </summary>
        public static void ValidationResultToException(ValidationResult validationResult)
        {
            if (!validationResult.IsValid)
            {
                var message = validationResult.Errors[0].ErrorMessage;
                throw new ExceptionBase(new Entity.ServiceErrorCode(message));
            }
        }
    }
}
