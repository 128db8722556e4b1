/*
 * Holds the operation outcome enum and the event argument classes the extension service raises:
 * one with an extension, one that adds an outcome and error text, one for the unsigned-package
 * question, one with a list, and one with error text.
 */
namespace ExtensionService.Interface
{
    using System;
    using System.Collections.Generic;

    using ExtensionService.Entity;

    /// <summary>
    /// 扩展操作结果
    /// </summary>
    public enum OperateResult
    {
        kFailed,
        kSuccess,
        kCancel
    }

    public class ExtensionArgs : EventArgs
    {
        public Extension Extension { get; private set; }

        public ExtensionArgs(Extension extension)
        {
            Extension = extension;
        }
    }

    public class ExtensionOperateArgs : EventArgs
    {
        public Extension Extension { get; private set; }

        public OperateResult OpResult { get; private set; }

        public string ErrorMsg { get; private set; }

        public ExtensionOperateArgs(Extension extension, OperateResult opResult, string errorMsg)
        {
            Extension = extension;
            OpResult = opResult;
            ErrorMsg = errorMsg;
        }
    }

    /// <summary>
    /// 安装未签名扩展包前的询问，Cancel为true时取消安装
    /// </summary>
    public class NonSignatrueEventArgs : EventArgs
    {
        public Extension Extension { get; private set; }

        /// <summary>
        /// Cancel is the only member a handler can set. It starts false, the bool default, so a
        /// handler that leaves it alone does not cancel.
        /// </summary>
        public bool Cancel { get; set; }

        public NonSignatrueEventArgs(Extension extension)
        {
            Extension = extension;
        }
    }

    public class ExtensionListArgs : EventArgs
    {
        public IEnumerable<Extension> Extensions { get; private set; }

        /// <summary>
        /// The list passed in is stored as is, not copied, so later changes to it show through
        /// Extensions. It is only exposed as IEnumerable.
        /// </summary>
        public ExtensionListArgs(List<Extension> extensions)
        {
            Extensions = extensions;
        }
    }

    public class ErrorArgs : EventArgs
    {
        public string ExceptionInfo { get; private set; }

        public ErrorArgs(string exceptionInfo)
        {
            ExceptionInfo = exceptionInfo;
        }
    }
}
