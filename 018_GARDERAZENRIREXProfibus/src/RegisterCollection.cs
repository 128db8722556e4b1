using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;

namespace GARDERA.ZENRIREX.Profibus
{
    /// <summary>
    /// Represents a collection of Profibus registers.
    /// </summary>
    public class RegisterCollection : Collection<ushort>, IProfibusMessageDataCollection
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public RegisterCollection()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public RegisterCollection(byte[] bytes)
            : this(bytes.NetworkBytesToHostUInt16())
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public RegisterCollection(params ushort[] registers)
            : this((IList<ushort>)registers)
        {
        }


        /// <summary>
        /// Constructor
        /// </summary>
        public RegisterCollection(IList<ushort> registers)
            : base(registers.IsReadOnly ? new System.Collections.Generic.List<ushort>(registers) : registers)
        {
        }

        /// <summary>
        /// Gets the Profibus network bytes that represents this object.
        /// </summary>
        public byte[] NetworkBytes
        {
            get
            {
                // The capacity is only a hint; the real length is two bytes per register.
                MemoryStream stream = new MemoryStream((int)ByteCount);
                foreach (ushort register in this)
                {
                    // Each register goes out big-endian, high byte first; values above 0x7FFF go
                    // through the Int16 cast with their bits unchanged.
                    byte[] registerBuffer = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((Int16)register));
                    stream.Write(registerBuffer, 0, registerBuffer.Length);
                }
                return stream.ToArray();
            }
        }

        /// <summary>
        /// <see cref="IProfibusMessageDataCollection.ByteCount"/>
        /// </summary>
        public byte ByteCount
        {
            // The byte result wraps when there are more than 127 registers, e.g. 128 registers
            // give 0.
            get { return (byte)(Count * 2); }
        }

        /// <summary>
        /// Displays the contents of the collection in a string, helpful for diagnostics.
        /// </summary>
        /// <returns>contents of the collection in a string</returns>
        public override string ToString()
        {
            return "{" + String.Join(", ", this.Select(v => v.ToString()).ToArray()) + "}";
        }
    }
}
