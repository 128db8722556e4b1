/*
 * Adds more PropertyValidator rules: character checks (ASCII only, no repeated characters, no
 * invalid file-name characters, no forbidden substrings), comparisons (inclusive range,
 * inequality, upper-cased string inequality), IPv4 address, gateway, mask and address-with-prefix
 * checks, and uniqueness of a value across a list of entities read by reflection. Several rules
 * call ToString on the value without a null check; a null value then throws, and
 * PropertyValidator.Validate reports that as a failure.
 */
namespace IxvaRix.Base
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    [System.Serializable]
    public class AsciiCharValidator : PropertyValidator
    {
        public AsciiCharValidator()
        {
        }

        public AsciiCharValidator(string message) : base(message)
        {
        }

        /// <summary>
        /// Fails on the first character above 127, so "café" fails and the empty string passes.
        /// </summary>
        protected override bool IsValid(object context)
        {
            var str = context.ToString();

            foreach (var tmp in str)
            {
                if (tmp > 127)
                {
                    return false;
                }
            }

            return true;
        }
    }

    [System.Serializable]
    public class InclusiveBetweenValidator : PropertyValidator
    {
        public InclusiveBetweenValidator()
        {
        }

        public InclusiveBetweenValidator(
            System.IComparable from,
            System.IComparable to) : base(IxvaRix.Base.Properties.Resources.ValidatorInclusiveBetweenError)
        {
            To = to;
            From = from;
            if (to.CompareTo(from) == -1)
            {
                throw new System.ArgumentOutOfRangeException("to", "To should be larger than from.");
            }
        }

        public InclusiveBetweenValidator(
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

        /// <summary>
        /// Same as the other constructors, but sets Logic after the base constructor has set it to
        /// And.
        /// </summary>
        public InclusiveBetweenValidator(
            LogicMode logic,

            System.IComparable from,
            System.IComparable to,
            string message) : base(message)
        {
            To = to;
            From = from;
            Logic = logic;
            if (to.CompareTo(from) == -1)
            {
                throw new System.ArgumentOutOfRangeException("to", "To should be larger than from.");
            }
        }

        public object From { get; set; }

        public object To { get; set; }

        /// <summary>
        /// Both bounds are included: with From 1 and To 5, the values 1 to 5 pass and 0 and 6 fail.
        /// Null passes.
        /// </summary>
        protected override bool IsValid(object context)
        {
            var obj = (System.IComparable)context;
            if (obj == null)
                return true;

            if(obj.CompareTo(From) < 0 || obj.CompareTo(To) > 0)
            {
                return false;
            }

            return true;
        }
    }

    [System.Serializable]
    public class IpAddressValidator : PropertyValidator
    {
        public IpAddressValidator()
        {
        }

        public IpAddressValidator(
            int type,
            string message) : this(type, false, false, message)
        {
            
        }

        public IpAddressValidator(
            int type,
            bool empty,
            bool zero,
            string message) : this(LogicMode.And, type, empty, zero, message)
        {

        }

        public IpAddressValidator(
            LogicMode logicMode,
            int type,
            bool empty,
            bool zero,
            string message) : base(message, logicMode)
        {
            Type = type;
            IsEmpty = empty;
            IsZero = zero;
        }

        protected int Type { get; set; }

        protected bool IsEmpty { get; set; }

        protected bool IsZero { get; set; }

        /// <summary>
        /// Order matters: the empty check returns before anything is parsed, and the regex check
        /// runs before the numeric checks. For Type 3 the regex sees only the part before '/',
        /// while _checkIpWithMask sees the whole text.
        /// </summary>
        protected override bool IsValid(object context)
        {
            var value = context == null ? null : context.ToString();

            if (!_checkEmpty(value))
            {
                return IsEmpty;
            }

            if (!_checkBasic(value))
            {
                return false;
            }
            
            switch (Type)
            {
                case 1:
                    return _checkSubMask(value);
                case 2:
                    return _checkGateWay(value);
                case 3:
                    return _checkIpWithMask(value);
            }

            return _checkIp(value);
        }

        /// <summary>
        /// Fills Message with a default resource text only when it is null, so a message passed to
        /// a constructor, or the empty string from the parameterless one, is kept; Type 3 uses the
        /// gateway text. The regex needs four dot-separated digit groups, so "1.2.3" fails here
        /// before any range check.
        /// </summary>
        private bool _checkBasic(string context)
        {
            // set message
            switch (Type)
            {
                case 1:
                    {
                        Message = Message ??
                            IxvaRix.Base.Properties.Resources.ValidatorSubMask;
                        break;
                    }
                case 2:
                    {
                        Message = Message ??
                            IxvaRix.Base.Properties.Resources.ValidatorGateWay;
                        break;
                    }
                case 3:
                    {
                        context = context.Split('/')[0];
                        Message = Message ??
                            IxvaRix.Base.Properties.Resources.ValidatorGateWay;
                        break;
                    }
                default:
                    {
                        Message = Message ??
                            IxvaRix.Base.Properties.Resources.ValidatorIp;
                        break;
                    }
            }

            var regexValidator = new RegularExpressionValidator(@"^(\d+)\.(\d+)\.(\d+)\.(\d+)$", Message);
            var errors = regexValidator.Validate(context);
            foreach (var e in errors)
            {
                Message = e.ErrorMessage;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only reports whether the value is null or empty, choosing a default message as
        /// _checkBasic does; Type 3 falls to the plain address message here.
        /// </summary>
        private bool _checkEmpty(string context)
        {
            if (string.IsNullOrEmpty(context))
            {
                switch (Type)
                {
                    case 1:
                        {
                            Message = Message ??
                                IxvaRix.Base.Properties.Resources.ValidatorSubMaskEmpty;
                            break;
                        }
                    case 2:
                        {
                            Message = Message ??
                                IxvaRix.Base.Properties.Resources.ValidatorGateWayEmpty;
                            break;
                        }
                    default:
                        {
                            Message = Message ??
                                IxvaRix.Base.Properties.Resources.ValidatorIpEmpty;
                            break;
                        }
                }

                return false;
            }

            return true;
        }

        private bool _checkGateWay(string context)
        {
            bool error;
            var ip = _split(context, out error);
            if (!error)
            {
                return false;
            }

            if (((ip & 0xFF000000) < 0x01000000) ||
                ((ip & 0xFF000000) > 0xDF000000))
            {
                if (IsZero)
                {
                    if (ip != 0)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        private bool _checkSubMask(string context)
        {
            bool error;
            var ip = _split(context, out error);
            if (!error)
            {
                return false;
            }

            if (ip == 0)
            {
                return false;
            }

            var result = ip;
            while (_mod2(result) == 0)
            {
                result >>= 1;
            }

            while (_mod2(result) == 1)
            {
                result >>= 1;
            }

            if (result != 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Computes value % 2 by subtraction: 7 - 3 * 2 = 1.
        /// </summary>
        private uint _mod2(uint value)
        {
            return value - value / 2 * 2;
        }

        /// <summary>
        /// Same first-byte range and IsZero rule as _checkGateWay.
        /// </summary>
        private bool _checkIp(string context)
        {
            bool error;
            var ip = _split(context, out error);
            if (!error)
            {
                return false;
            }

            if (((ip & 0xFF000000) < 0x01000000) ||
                ((ip & 0xFF000000) > 0xDF000000))
            {
                if (IsZero)
                {
                    if (ip != 0)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Parses with the highest byte taken from the first part, which the first-byte checks
        /// depend on.
        /// </summary>
        private uint _split(string ipAddress, out bool error)
        {
            uint result;
            error = StringHelper.IpAddressToUint(ipAddress, out result);
            return result;
        }

        // mask
        private bool _checkIpWithMask(string context)
        {
            var strMore = context.Split('/');
            if (strMore.Length != 2)
            {
                return false;
            }

            var maskBit = 0;
            if (!int.TryParse(strMore[1], out maskBit))
            {
                return false;
            }

            if (maskBit < 0 || maskBit > 32)
            {
                return false;
            }
            
            return _checkIp(strMore[0]);
        }
    }

    // 不包含无效字符
    [System.Serializable]
    public class NotContainsValidator : PropertyValidator
    {
        public List<string> InvalidValues { get; set; }
        public NotContainsValidator()
        {
        }

        public NotContainsValidator(List<string> invalidValues) : base(IxvaRix.Base.Properties.Resources.ValidatorInvalidValuesError)
        {
            InvalidValues = invalidValues;
        }

        public NotContainsValidator(List<string> invalidValues,
            string message) : base(message)
        {
            InvalidValues = invalidValues;
        }

        /// <summary>
        /// Fails when the value's text contains any listed string, compared ordinally and
        /// case-sensitively; an empty string in the list matches every value. A null list or null
        /// value throws and so fails through Validate.
        /// </summary>
        protected override bool IsValid(object context)
        {
            foreach (var value in InvalidValues)
            {
                if (context.ToString().Contains(value))
                {
                    return false;
                }
            }

            return true;
        }
    }

    [System.Serializable]
    public class NotEqualStringValidator : PropertyValidator
    {
        private object _compareValue;

        public object ValueToCompare
        {
            get => _compareValue;
            set => _compareValue = value;
        }

        public NotEqualStringValidator()
        {
        }

        public NotEqualStringValidator(System.IComparable valueToCompare) :
            base(IxvaRix.Base.Properties.Resources.ValidatorNotEqual)
        {
            _compareValue = valueToCompare;
        }

        public NotEqualStringValidator(System.IComparable valueToCompare,
            string message) : base(message)
        {
            _compareValue = valueToCompare;
        }

        /// <summary>
        /// Upper-cases the value with the current culture and compares it to ValueToCompare with
        /// string.CompareTo, so ValueToCompare "ADMIN" rejects "admin" and "Admin". A
        /// ValueToCompare that is not a string throws, which Validate reports as a failure.
        /// </summary>
        protected override bool IsValid(object context)
        {
            if (context == null)
                return true;

            var str = context.ToString().ToUpper();
            var obj = (System.IComparable)str;
            if (obj.CompareTo(_compareValue) == 0)
            {
                return false;
            }

            return true;
        }
    }

    [System.Serializable]
    public class NotEqualValidator : PropertyValidator
    {
        private object _compareValue;

        public object ValueToCompare
        {
            get => _compareValue;
            set => _compareValue = value;
        }

        public NotEqualValidator()
        {
        }

        public NotEqualValidator(System.IComparable valueToCompare) :
            base(IxvaRix.Base.Properties.Resources.ValidatorNotEqual)
        {
            _compareValue = valueToCompare;
        }

        public NotEqualValidator(System.IComparable valueToCompare,
            string message) : base(message)
        {
            _compareValue = valueToCompare;
        }

        /// <summary>
        /// Null passes; otherwise fails when CompareTo reports equality, with the same type rules
        /// as EqualValidator.
        /// </summary>
        protected override bool IsValid(object context)
        {
            var obj = (System.IComparable)context;

            if (obj == null)
                return true;

            if (obj.CompareTo(_compareValue) == 0)
            {
                return false;
            }

            return true;
        }
    }

    [System.Serializable]
    public class PathValidator : PropertyValidator
    {
        public PathValidator()
        {
        }

        public PathValidator(string message) : base(message)
        {
        }

        /// <summary>
        /// Rejects any character that Path.GetInvalidFileNameChars lists for the running platform;
        /// that set includes '/', so even relative paths with folders fail.
        /// </summary>
        protected override bool IsValid(object context)
        {
            // invalid character
            var invalidChars = Path.GetInvalidFileNameChars();
            foreach (var invalid in invalidChars)
            {
                if (context.ToString().Contains(invalid.ToString()))
                {
                    return false;
                }
            }

            return true;
        }
    }

    [System.Serializable]
    public class UniqueCharValidator : PropertyValidator
    {
        public UniqueCharValidator()
        {
        }

        public UniqueCharValidator(string message) : base(message)
        {
        }

        /// <summary>
        /// Fails as soon as any character occurs more than once, counting the whole array for each
        /// character: "abc" passes and "aba" fails on its first 'a'. Case matters, and the empty
        /// string passes.
        /// </summary>
        protected override bool IsValid(object context)
        {
            var str = context.ToString();
            var ary = str.ToCharArray();

            var ret = true;

            foreach (char tmp in ary)
            {
                ret = ary.Count(r => r == tmp) == 1;
                if (!ret)
                {
                    break;
                }
            }

            return ret;
        }
    }

    /// <summary>
    /// Fails when the property named _property on any source entity has a string form equal to the
    /// value, ignoring case. The property is looked up by name on each source's runtime type; a
    /// missing property or a null source list from the parameterless constructor throws and so
    /// counts as a failure.
    /// </summary>
    [System.Serializable]
    public class UniqueValidator<T> : PropertyValidator
        where T : Entity.EntityBaseInfo
    {
        private readonly List<T> _sources;
        private readonly string _property;

        public UniqueValidator() : base(IxvaRix.Base.Properties.Resources.ValidatorUnique)
        {

        }
        public UniqueValidator(List<T> sources,
            string property,
            string message) : base(message)
        {
            _sources = sources;
            _property = property;
        }

        protected override bool IsValid(object context)
        {
            foreach (var source in _sources)
            {
                var obj = source.GetType().GetProperty(_property).GetValue(source, null);

                if (obj != null && obj.ToString().Equals(context.ToString(), System.StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
