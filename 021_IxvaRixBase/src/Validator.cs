/*
 * Defines rule-based validation: a Validator runs an ordered list of PropertyValidator rules
 * against one value and collects failures in a ValidationResult. Each rule subclass supplies only
 * IsValid; the base Validate turns a false result or a thrown exception into a single failure
 * carrying the rule's Message. The XmlInclude attributes let XmlSerializer write and read the
 * listed subclasses inside Rules, and that serializer needs the parameterless constructors the
 * rules declare.
 */
namespace IxvaRix.Base
{
    using System.Collections.Generic;
    using System.Collections;
    using System.Linq;

    [System.Serializable]
    [System.Xml.Serialization.XmlInclude(typeof(EqualValidator))]
    [System.Xml.Serialization.XmlInclude(typeof(ExclusiveBetweenValidator))]
    [System.Xml.Serialization.XmlInclude(typeof(LengthValidator))]
    [System.Xml.Serialization.XmlInclude(typeof(NotEmptyValidator))]
    [System.Xml.Serialization.XmlInclude(typeof(NotNullValidator))]
    [System.Xml.Serialization.XmlInclude(typeof(RegularExpressionValidator))]
    [System.Xml.Serialization.XmlInclude(typeof(NotContainsValidator))]
    [System.Xml.Serialization.XmlInclude(typeof(NotEqualValidator))]
    [System.Xml.Serialization.XmlInclude(typeof(InclusiveBetweenValidator))]
    [System.Xml.Serialization.XmlInclude(typeof(UniqueCharValidator))]
    [System.Xml.Serialization.XmlInclude(typeof(PathValidator))]
    [System.Xml.Serialization.XmlInclude(typeof(AsciiCharValidator))]
    [System.Xml.Serialization.XmlInclude(typeof(NotEqualStringValidator))]
    [System.Xml.Serialization.XmlInclude(typeof(EmptyValidator))]
    public class Validator
    {
        public Validator()
        {
            Rules = new List<PropertyValidator>();
        }

        public List<PropertyValidator> Rules { get; set; }

        /// <summary>
        /// Rules run in list order. A failing And rule adds its failure and ends validation at
        /// once; a failing Or rule is skipped without recording anything; a passing Or rule ends
        /// validation with nothing recorded, since any recorded failure has already returned. So
        /// [Or A, And B] is valid when A passes and otherwise depends on B, and if the last rules
        /// are Or rules that all fail, the result is still valid. A null value is valid without
        /// running any rule.
        /// </summary>
        public ValidationResult Validate(object value)
        {
            if(value == null)
            {
                return new ValidationResult();
            }

            var result = new ValidationResult();

            foreach (var rule in Rules)
            {
                var errors = rule.Validate(value);

                var noerror = true;
                foreach (var e in errors)
                {
                    if (rule.Logic == LogicMode.Or)
                    {
                        noerror = false;
                        break;
                    }

                    result.Errors.Add(e);
                    return result;
                }

                if (rule.Logic == LogicMode.Or & noerror)
                {
                    return result;
                }
            }

            return result;
        }

    }
    #region Validator

    [System.Serializable]
    public class EqualValidator : PropertyValidator
    {
        private object _value;

        public object ValueToCompare
        {
            get => _value;
            set => _value = value;
        }

        public EqualValidator()
        {
            
        }

        public EqualValidator(object valueToCompare) : 
            base(IxvaRix.Base.Properties.Resources.ValidatorEqual)
        {
            _value = valueToCompare;
        }

        public EqualValidator(object valueToCompare,
            string message) : base(message)
        {
            _value = valueToCompare;
        }

        /// <summary>
        /// A null value passes. A value that is not IComparable throws on the cast, and built-in
        /// CompareTo implementations throw when ValueToCompare is another type, such as an int
        /// value against a long; Validate reports both as failures.
        /// </summary>
        protected override bool IsValid(object context)
        {
            var obj = (System.IComparable)context;
            if (obj == null)
                return true;

            if(obj.CompareTo(_value) == 0)
            {
                return true;
            }

            return false;
        }
    }

    [System.Serializable]
    public class ExclusiveBetweenValidator : PropertyValidator
    {
        public ExclusiveBetweenValidator()
        {
        }

        /// <summary>
        /// Throws when to compares below from; equal bounds are accepted but leave no value
        /// strictly between them.
        /// </summary>
        public ExclusiveBetweenValidator(
            System.IComparable from,
            System.IComparable to) : base(IxvaRix.Base.Properties.Resources.ValidatorExclusiveBetweenError )
        {
            To = to;
            From = from;
            if (to.CompareTo(from) == -1)
            {
                throw new System.ArgumentOutOfRangeException("to", "To should be larger than from.");
            }
        }

        public ExclusiveBetweenValidator(
            System.IComparable from,
            System.IComparable to,
            string message) : base(message)
        {
            To = to;
            From = from;
            if (to.CompareTo(from) == -1)
            {
                throw new System.ArgumentOutOfRangeException("to", "To should be larger than from.");
            }
        }

        public object From { get; set; }

        public object To { get; set; }

        /// <summary>
        /// Both bounds are excluded: with From 1 and To 5, the values 2 to 4 pass and 1 and 5 fail.
        /// Null passes.
        /// </summary>
        protected override bool IsValid(object context)
        {
            var obj = (System.IComparable)context;

            if (obj == null)
                return true;

            if(obj.CompareTo(From) <= 0 || 
                obj.CompareTo(To) >= 0)
            {
                return false;
            }

            return true;
        }
    }

    [System.Serializable]
    public class LengthValidator : PropertyValidator
    {
        public int Min { get; set; }

        public int Max { get; set; }

        public LengthValidator()
        {
            
        }

        public LengthValidator(int min, 
            int max) : base(IxvaRix.Base.Properties.Resources.ValidatorLengthError)
        {
            Min = min;
            Max = max;
        }

        public LengthValidator(int min,
            int max, 
            string message) : base(message)
        {
            Max = max;
            Min = min;
            if (max < min)
            {
                throw new System.ArgumentOutOfRangeException("max", "Max should be larger than min.");
            }
        }

        /// <summary>
        /// Measures the weighted width from StringHelper.GetStringLength, so with Min 1 and Max 4
        /// "ab中" (width 5) fails; null counts as width 0 and fails whenever Min is above 0.
        /// </summary>
        protected override bool IsValid(object context)
        {
            var length = context == null ? 0 : StringHelper.GetStringLength(context.ToString());

            if (length < Min ||
                length > Max)
            {
                return false;
            }

            return true;
        }
    }

    [System.Serializable]
    public class NotEmptyValidator : PropertyValidator
    {
        public NotEmptyValidator() : 
            base(IxvaRix.Base.Properties.Resources.ValidatorNotEmpty)
        {
        }

        public NotEmptyValidator(string message) : base(message)
        {
        }

        /// <summary>
        /// Rejects null, strings of only whitespace (the empty string included) and any enumerable
        /// with no items, such as an empty list; other objects pass.
        /// </summary>
        protected override bool IsValid(object context)
        {
            if (context == null ||
                IsInvalidString(context) ||
                IsEmptyCollection(context))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Any stops at the first item, so only one element of a non-empty collection is read.
        /// </summary>
        private static bool IsEmptyCollection(object propertyValue)
        {
            var collection = propertyValue as IEnumerable;
            return collection != null && !collection.Cast<object>().Any();
        }

        private static bool IsInvalidString(object value)
        {
            if (value is string)
            {
                return IsNullOrWhiteSpace(value as string);
            }

            return false;
        }

        private static bool IsNullOrWhiteSpace(string value)
        {
            if (value != null)
            {
                foreach (char c in value)
                {
                    if (!char.IsWhiteSpace(c))
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }

    [System.Serializable]
    public class NotNullValidator : PropertyValidator
    {
        public NotNullValidator() : 
            base(IxvaRix.Base.Properties.Resources.ValidatorNotNull)
        {
        }

        public NotNullValidator(string message) : base(message)
        {
        }

        protected override bool IsValid(object context)
        {
            if (context == null)
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Base for every rule: subclasses implement IsValid, and callers use Validate. The
    /// parameterless chain leaves Message empty and Logic as And; Logic decides how
    /// Validator.Validate treats this rule's outcome.
    /// </summary>
    [System.Serializable]
    public abstract class PropertyValidator
    {
        protected abstract bool IsValid(object context);

        protected PropertyValidator() : this(string.Empty)
        {
            Message = string.Empty;
        }

        protected PropertyValidator(string message)
            :this(message, LogicMode.And)
        {
        }

        protected PropertyValidator(
            string message, 
            LogicMode logic)
        {
            Message = message;
            Logic = logic;
        }

        public string Message { get; set; }

        public LogicMode Logic { get; set; }

        /// <summary>
        /// Yields at most one failure. Any exception from IsValid, such as from a null or
        /// wrong-typed value, is logged to file and reported as a failure instead of propagating,
        /// so a cast or dereference that throws inside IsValid counts as invalid.
        /// </summary>
        public virtual IEnumerable<ValidationFailure> Validate(object context)
        {
            try
            {
                if (!IsValid(context))
                {
                    return new[] { CreateValidationError(context) };
                }
            }
            catch(System.Exception e)
            {
                LogHelper.WriteToFile(
                    System.Reflection.MethodBase.GetCurrentMethod(),
                    IxvaRix.Base.Bll.LogType.ToFileError,
                    e);
                return new[] { CreateValidationError(context) };
            }
            return System.Linq.Enumerable.Empty<ValidationFailure>();
        }

        /// <summary>
        /// A subclass can override this to build a different failure; the default uses Message with
        /// Error severity.
        /// </summary>
        protected virtual ValidationFailure CreateValidationError(object context)
        {
            var error = new ValidationFailure(Message, Severity.Error);
            return error;
        }
    }

    [System.Serializable]
    public class RegularExpressionValidator : PropertyValidator
    {
        /// <summary>
        /// expression and regex are kept in step: each constructor and the Expression setter
        /// rebuild regex from the pattern.
        /// </summary>
        private string expression;
        private System.Text.RegularExpressions.Regex regex;

        public RegularExpressionValidator()
        {
            
        }

        public RegularExpressionValidator(string expression)
            : base(IxvaRix.Base.Properties.Resources.ValidatorRegexError)
        {
            this.expression = expression;
            regex = new System.Text.RegularExpressions.Regex(expression);
        }

        public RegularExpressionValidator(string expression,
            string message)
            : base(message)
        {
            this.expression = expression;
            regex = new System.Text.RegularExpressions.Regex(expression);
        }

        /// <summary>
        /// IsMatch succeeds on a match anywhere in the text unless the pattern is anchored, so
        /// "\d+" accepts "ab1". Null passes. After the parameterless constructor regex is null
        /// until Expression is set, so a non-null value fails through the exception path in
        /// Validate.
        /// </summary>
        protected override bool IsValid(object context)
        {
            if (context != null && !regex.IsMatch(context.ToString()))
            {
                return false;
            }
            return true;
        }

        public string Expression
        {
            get => expression;
            set
            {
                expression = value;
                // An invalid pattern makes the Regex constructor throw ArgumentException.
                regex = new System.Text.RegularExpressions.Regex(value);
            }
        }
    }

    [System.Serializable]
    public class ValidationFailure
    {
        public ValidationFailure()
        {
            ErrorMessage = string.Empty;
        }

        public ValidationFailure(string errorMeassage, Severity severity = Severity.Error)
        {
            ErrorMessage = errorMeassage;
            ErrorSeverity = severity;
        }

        public string ErrorMessage { get; set; }

        public Severity ErrorSeverity { get; set; }
    }

    /// <summary>
    /// Collects failures; valid exactly when Errors is empty. The list is created once and cannot
    /// be replaced, but Errors exposes it for direct adds, as Validator.Validate does.
    /// </summary>
    [System.Serializable]
    public class ValidationResult
    {
        private readonly IList<ValidationFailure> _errors;

        public bool IsValid => Errors.Count == 0;

        public IList<ValidationFailure> Errors => _errors;

        public ValidationResult()
        {
            _errors = new List<ValidationFailure>();
        }

        public void Merge(ValidationResult validation)
        {
            var failure = validation.Errors;

            foreach (var f in failure)
            {
                _errors.Add(f);
            }
        }

        public static ValidationResult CreateValidationResult(string message)
        {
            var validResult = new ValidationResult();
            validResult.Errors.Add(new ValidationFailure(message, Severity.Error));
            return validResult;
        }

        /// <summary>
        /// Null or empty messages are ignored, unlike Merge(ValidationFailure), which adds whatever
        /// it is given, null included.
        /// </summary>
        public void Merge(string message)
        {
            if (string.IsNullOrEmpty(message))
                return;

            _errors.Add(new ValidationFailure(message, Severity.Error));
        }


        public void Merge(ValidationFailure validation)
        {
            _errors.Add(validation);
        }


        public void Merge(IEnumerable<ValidationFailure> validations)
        {
            foreach (var failure in validations)
            {
                _errors.Add(failure);
            }
        }
    }

    #endregion
}
