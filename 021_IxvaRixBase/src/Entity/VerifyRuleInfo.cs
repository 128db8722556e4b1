/*
 * Pairs a Validator with a ClassType that says how to normalise an input before validation.
 * CheckValue converts the value, writes the result back through the ref parameter, then validates
 * it and keeps the first error text in RuleMessage. Check accepts a null rule, and
 * GetUniqueValidator builds a rule holding one uniqueness check over a list.
 */
using System;
using System.Collections.Generic;

namespace IxvaRix.Base.Entity
{
    [Serializable]
    public class VerifyRuleInfo
    {
        /// <summary>
        /// Defaults to Id 0, a fresh Validator and KeyValueElement conversion, which turns inputs
        /// into text.
        /// </summary>
        public VerifyRuleInfo():this(0, new Validator(), ClassType.KeyValueElement)
        {

        }
        public VerifyRuleInfo(UInt64 id, Validator validator,ClassType classType)
        {
            Id = id;
            Validator = validator;
            ClassType = classType;
        }

        public UInt64 Id { get; set; }

        public string RuleMessage { get; set; }

        public Validator Validator { get; set; }

        public ClassType ClassType { set; get; }

        private object _convert(ref object value)
        {
            // Null, or a value whose text is empty, is passed through untouched.
            if (value == null || string.IsNullOrEmpty(value.ToString()))
            {
                return value;
            }          
            switch (ClassType)
            {
                case ClassType.Int:
                    if (value is int)
                    {
                        return value;
                    }
                    // The numeric cases share one pattern: a value already of the target type is
                    // kept, and otherwise its trimmed text is parsed. With Int, " 42 " becomes the
                    // int 42, while "4x" fails and stays as the string "4x", so the validator
                    // receives a string. Either way the caller's variable is replaced.
                    value = value.ToString().Trim();
                    int intValue;
                    if (int.TryParse(value.ToString(), out intValue))
                    {
                        value = intValue;
                    }
                    return value;
                case ClassType.UInt:
                    if (value is uint)
                    {
                        return value;
                    }
                    value = value.ToString().Trim();
                    uint uintValue;
                    if (uint.TryParse(value.ToString(), out uintValue))
                    {
                        value = uintValue;
                    }
                    return value;
                case ClassType.String:
                    return value = value.ToString().Trim();
                case ClassType.Float:
                    if (value is float)
                    {
                        return value;
                    }
                    value = value.ToString().Trim();
                    float floatValue;
                    // float and double parsing use the current culture, so whether a comma or a
                    // dot is the decimal separator depends on the machine settings.
                    if (float.TryParse(value.ToString(), out floatValue))
                    {
                        value = floatValue;
                    }
                    return value;
                case ClassType.Double:
                    if (value is double)
                    {
                        return value;
                    }
                    value = value.ToString().Trim();
                    double doubleValue;
                    if (double.TryParse(value.ToString(), out doubleValue))
                    {
                        value = doubleValue;
                    }
                    return value;
                case ClassType.UShort:
                    if (value is ushort)
                    {
                        return value;
                    }
                    value = value.ToString().Trim();
                    ushort ushortValue;
                    if (ushort.TryParse(value.ToString(), out ushortValue))
                    {
                        value = ushortValue;
                    }
                    return value;
                case ClassType.KeyValueElement:
                    // Unlike the other cases, this returns text without assigning it to value, so
                    // the caller's variable keeps its original object.
                    return value.ToString();                
            }
            return value;
        }
        
        public bool CheckValue(ref object value)
        {
            // Cleared first so that a message from an earlier failed check does not survive a
            // later success.
            RuleMessage= string.Empty;
            if (Validator == null)
            {
                return true;
            }
            // Conversion happens before validation, and its write-back stays even when validation
            // fails.
            ValidationResult result = Validator.Validate(_convert(ref value));
            bool isValid = result.IsValid;
            if (!isValid)
            {
                // Only the first error's message is kept.
                RuleMessage = result.Errors[0].ErrorMessage;
            }
            return isValid;

        }

        public static bool Check(VerifyRuleInfo verifyRule,ref object value)
        {
            bool isValid = true;
            // A null rule counts as valid and leaves value untouched.
            if (verifyRule != null)
            {
                isValid= verifyRule.CheckValue(ref value);
            }
            return isValid;
        }

        public static VerifyRuleInfo GetUniqueValidator<T>(List<T> sources, string property, string message,ClassType classType) where T : EntityBaseInfo
        {
            Validator validator = new Validator();
            validator.Rules.Add(new UniqueValidator<T>(sources, property, message));
            // Every rule built by this method carries this same fixed Id.
            return new VerifyRuleInfo(281474976710655UL, validator, classType);
        }
    }
}
