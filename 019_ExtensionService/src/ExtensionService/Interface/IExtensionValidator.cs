/*
 * Wraps one extension as event arguments for a validation step. The result starts as kOk with an
 * empty failure reason, so a handler only needs to change these fields when validation fails.
 */
namespace ExtensionService.Interface
{
    using System;

    using ExtensionService.Entity;

    public enum ValidateResult
    {
        kFail = 0,
        kOk = 1,
    };

    public class ExtensionValidateArgs : EventArgs
    {
        public Extension Extension { get; set; }

        public ValidateResult Result { get; set; }

        public string FailReason { get; set; }

        public ExtensionValidateArgs(Extension extensions)
        {
            this.Extension = extensions;
            this.Result = ValidateResult.kOk;
            this.FailReason = "";
        }
    }
}
