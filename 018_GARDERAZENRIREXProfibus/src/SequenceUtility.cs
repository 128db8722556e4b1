/*
 * Cuts a bounded run out of a sequence; the message classes use it to take a frame's data bytes
 * from a fixed offset, after checking both bounds.
 */
using System;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;

namespace GARDERA.ZENRIREX.Profibus
{
    internal static class SequenceUtility
    {
        public static IEnumerable<T> Slice<T>(this IEnumerable<T> source, int startIndex, int size)
        {
            if (source == null)
            {
                throw new ArgumentNullException("invalid source");
            }

            T[] array = source as T[] ?? source.ToArray();
            int len = array.Count();

            if (startIndex < 0 || len < startIndex)
            {
                throw new ArgumentOutOfRangeException("invalid startIndex");
            }

            // For a 17-byte frame, Slice(7, 10) ends exactly at the end and passes; Slice(7, 11)
            // throws.
            if (size < 0 || startIndex + size > len)
            {
                throw new ArgumentOutOfRangeException("invalid size");
            }

            return array.Skip(startIndex).Take(size);
        }
    }
}
