/*
 * Passes only values that count as empty: null, a string of nothing but whitespace, or any other
 * enumerable with no items. Every other value fails.
 */
using System;
using System.Collections;
using System.Linq;
using IxvaRix.Base.Properties;

namespace IxvaRix.Base
{
    [Serializable]
    public class EmptyValidator : PropertyValidator
    {
        public EmptyValidator() : base(Resources.ValidatorNotEmpty)
        {
        }
        public EmptyValidator(string message)
            : base(message)
        {
        }

        public EmptyValidator(string message, LogicMode logic)
            : base(message, logic)
        {
        }

        protected override bool IsValid(object context)
        {
            // Strings are tested before the collection check. So "  " counts as empty through the
            // whitespace rule, while "ab", which is also enumerable, has items and fails.
            if (context == null || IsInvalidString(context) || IsEmptyCollection(context))
                return true;

            return false;
        }

        private static bool IsEmptyCollection(object propertyValue)
        {
            var enumerable = propertyValue as IEnumerable;
            // Cast and Any stop after the first element, so a large or lazy sequence is only read
            // that far.
            return enumerable != null && !enumerable.Cast<object>().Any();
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
}
