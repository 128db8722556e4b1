/*
 * Exception that carries only a message, passed straight to the base Exception.
 */
using System;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 支持包异常。
    /// </summary>
    public class SupportPackageException : Exception
    {
        public SupportPackageException(string message) : base(message) { }
    }
}
