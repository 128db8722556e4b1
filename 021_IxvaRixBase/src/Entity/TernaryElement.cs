/*
 * Generic serializable triple of three values plus an optional Tag, with value equality over the
 * three values and a hash built to match it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace IxvaRix.Base.Entity
{
    [Serializable]
    public class TernaryElement<TVauleX, TValueY, TValueZ>
    {
        /// <summary>
        /// Unlike the parameterless constructor, this one leaves Tag null.
        /// </summary>
        public TernaryElement(TVauleX x, TValueY y, TValueZ z)
        {
            VauleX = x;
            VauleY = y;
            VauleZ = z;
        }
        public TernaryElement(TVauleX x, TValueY y, TValueZ z, string tag)
        {
            VauleX = x;
            VauleY = y;
            VauleZ = z;
            Tag = tag;
        }

        public TernaryElement()
        {
            Tag = string.Empty;
        }

        public TVauleX VauleX { get; set; }

        public TValueY VauleY { get; set; }

        public TValueZ VauleZ { get; set; }

        public string Tag { get; set; }
        
        public override string ToString()
        {
            // Tag is left out, so values 1, 2 and "a" give "1_2_a".
            return string.Format(CultureInfo.CurrentCulture, "{0}_{1}_{2}", VauleX, VauleY, VauleZ);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var other = obj as TernaryElement<TVauleX, TValueY, TValueZ>;
            if (other != null)
            {
                // Delegates to the typed overload, so both paths compare the same three values.
                return Equals(other) ;
            }
            return false;
        }

        public bool Equals(TernaryElement<TVauleX, TValueY, TValueZ> other)
        {
            if (other == null)
            {
                return false;
            }

            // Tag is not compared, so triples that differ only in Tag are equal.
            return EqualityComparer<TVauleX>.Default.Equals(VauleX, other.VauleX) &&
                   EqualityComparer<TValueY>.Default.Equals(VauleY, other.VauleY) &&
                   EqualityComparer<TValueZ>.Default.Equals(VauleZ, other.VauleZ);
        }

        public override int GetHashCode()
        {
            // Hashes the same values Equals compares, and a null value adds 0. The 397
            // multiplications make the result depend on field order. The values are settable, so
            // changing one after the triple is in a hash-based collection hides it.
            var hashCode = EqualityComparer<TVauleX>.Default.GetHashCode(VauleX);
            hashCode *= 397;
            hashCode = hashCode ^ EqualityComparer<TValueY>.Default.GetHashCode(VauleY);
            hashCode *= 397;
            hashCode = hashCode ^ EqualityComparer<TValueZ>.Default.GetHashCode(VauleZ);
            return hashCode;
        }
    }
}
