/*
 * Generic serializable key/value pair with an optional text Tag and a numeric InnerValue. Equality
 * and hashing use Key, Value and InnerValue but ignore Tag, and ToDictionary flattens a list of
 * pairs into a dictionary.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace IxvaRix.Base.Entity
{
    [Serializable]
    public class KeyValueElement<TKey, TValue>
    {
        public KeyValueElement(TKey key, TValue value)
        {
            Key = key;
            Value = value;
            Tag = string.Empty;

            InnerValue = 0;
        }
        public KeyValueElement(TKey key, TValue value, String tag)
        {
            Key = key;
            Value = value;
            Tag = tag;

            InnerValue = 0;
        }
        public KeyValueElement(TKey key, TValue value, String tag, ulong innerValue)
        {
            Key = key;
            Value = value;
            Tag = tag;

            InnerValue = innerValue;
        }

        /// <summary>
        /// Key and Value keep their type defaults, which is null for reference types.
        /// </summary>
        public KeyValueElement()
        {
          Tag = string.Empty;

          InnerValue = 0;
        }

        public TKey Key { get; set; }

        public TValue Value { get; set; }

        public string Tag { get; set; }
        
        public UInt64 InnerValue { get; set; }

        public override string ToString()
        {
            // Tag and InnerValue are left out, so key 1 with value "a" gives "1#_#a".
            return string.Format(CultureInfo.CurrentCulture, "{0}#_#{1}", Key, Value);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var other = obj as KeyValueElement<TKey, TValue>;
            if (other != null)
            {
                // Tag is not compared, so two elements that differ only in Tag are equal.
                return EqualityComparer<TKey>.Default.Equals(Key, other.Key) &&
                       EqualityComparer<TValue>.Default.Equals(Value, other.Value) &&
                       InnerValue == other.InnerValue;
            }
            return false;
        }

        public bool Equals(KeyValueElement<TKey, TValue> other)
        {
            if (other == null)
            {
                return false;
            }

            return EqualityComparer<TKey>.Default.Equals(Key, other.Key) &&
                   EqualityComparer<TValue>.Default.Equals(Value, other.Value) &&
                   InnerValue == other.InnerValue;
        }

        public override int GetHashCode()
        {
            // Hashes the same fields Equals compares, so equal elements hash alike, and a null Key
            // or Value adds 0. Multiplying by 397 between fields makes the result depend on field
            // order. All fields are settable, so changing one after the element is in a hash-based
            // collection makes it unfindable.
            var hashCode = EqualityComparer<TKey>.Default.GetHashCode(Key);
            hashCode *= 397;
            hashCode = hashCode ^ EqualityComparer<TValue>.Default.GetHashCode(Value);
            hashCode *= 397;
            hashCode = hashCode ^ InnerValue.GetHashCode();
            return hashCode;
        }
        public static Dictionary<TKey, TValue> ToDictionary( List<KeyValueElement<TKey, TValue>> sources)
        {
            // Tag and InnerValue are dropped. Dictionary.Add throws on a repeated or null key, and
            // a null list throws when enumerated.
            Dictionary<TKey, TValue> dic = new Dictionary<TKey, TValue>();
            foreach (KeyValueElement<TKey, TValue> element in sources)
            {
                dic.Add(element.Key, element.Value);
            }
            return dic;
        }
    }
}
