namespace IxvaRix.Base
{
    /// <summary>
    /// How a rule's result joins the rules after it (see Validator.Validate).
    /// </summary>
    public enum LogicMode
    {
        And,
        Or
    }

    /// <summary>
    /// 验证失败的严重程度
    /// </summary>
    public enum Severity
    {
        Error,
        Warning,
        Info
    }

    /// <summary>
    /// Accepts a host name made of dot-separated labels (letters, digits, inner '-').
    /// </summary>
    [System.Serializable]
    public class DomainNameValidator : PropertyValidator
    {
        public DomainNameValidator()
        {
        }

        public DomainNameValidator(string message)
            : base(message)
        {
        }

        protected override bool IsValid(object context)
        {
            var domainValidator = new RegularExpressionValidator("^(?=^.{1,255}$)[a-zA-Z0-9]([-a-zA-Z0-9]{0,61}[a-zA-Z0-9])?(\\.[a-zA-Z0-9]([-a-zA-Z0-9]{0,61}[a-zA-Z0-9])?)*$", Message);
            foreach (var r in domainValidator.Validate(context))
            {
                Message = r.ErrorMessage;
                return false;
            }
            return true;
        }
    }
}
