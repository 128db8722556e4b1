using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;

namespace GARDERA.ZENRIREX.Profibus
{
    /// <summary>
    /// A collection of byte values.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "This type is named results for ease of use, but it is a collection.")]
    public class ByteCollection : System.Collections.ObjectModel.Collection<byte>, IProfibusMessageDataCollection
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ByteCollection"/> class.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "Need an instance of the object to function.")]
        public ByteCollection()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ByteCollection" /> class.
        /// </summary>
        /// <param name="registers">array of registers to add to the collection</param>
        public ByteCollection(params byte[] registers)
            : this((IList<byte>)registers)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ByteCollection" /> class.
        /// </summary>
        /// <param name="registers">list of registers to add to the collection</param>
        public ByteCollection(IList<byte> registers)
            : base(registers.IsReadOnly ? new List<byte>(registers) : registers)
        {
        }

        /// <summary>
        /// Gets the network bytes representing the message data.
        /// </summary>
        public byte[] NetworkBytes
        {
            // The bytes are returned in collection order with no reordering.
            get
            {
                // The capacity hint is only a starting size. The stream grows if needed.
                using (MemoryStream stm = new MemoryStream((int)ByteCount))
                {
                    foreach (var item in this)
                    {
                        stm.WriteByte(item);
                    }

                    // An empty collection yields an empty array.
                    return stm.ToArray();
                }
            }
        }

        /// <summary>
        /// Gets the number of bytes used to represent the <see cref="ByteCollection" />.
        /// </summary>
        public byte ByteCount
        {
            // The count is truncated to a byte, so 256 elements report 0. A frame length field
            // cannot carry more anyway.
            get { return (byte)this.Count; }
        }   

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // For example, the bytes 1, 2, 3 format as "{1, 2, 3}".
            return "{" + string.Join(", ", this.Select(v => v.ToString()).ToArray()) + "}";
        }
    }
}
