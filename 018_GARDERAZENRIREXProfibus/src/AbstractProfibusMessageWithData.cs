using System.Diagnostics.CodeAnalysis;

namespace GARDERA.ZENRIREX.Profibus
{
    /// <summary>
    /// Application Protocol messages.
    /// </summary>
    /// <typeparam name="TData">Data collection type.</typeparam>
    public abstract class AbstractProfibusMessageWithData<TData> : AbstractProfibusMessage
        where TData : IProfibusMessageDataCollection
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AbstractProfibusMessageWithData&lt;TData&gt;" /> class.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1012:AbstractTypesShouldNotHaveConstructors", Justification = "This class should only be inherited by types in this assembly.")]
        internal AbstractProfibusMessageWithData()
        { }

        /// <summary>
        /// Gets or sets the collection of data associated with the message.
        /// </summary>
        public TData Data
        {
            // The cast assumes MessageImpl.Data was set through this property or to a TData. Any
            // other collection type stored there throws InvalidCastException on read.
            get { return (TData)MessageImpl.Data; }
            set { MessageImpl.Data = value; }
        }
    }
}
