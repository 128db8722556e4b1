using System;
using System.Diagnostics.CodeAnalysis;

namespace GARDERA.ZENRIREX.Profibus
{
    /// <summary>
    /// Base class for profibus device types.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "Fixing this violation would not be semantically correct.")]
    public abstract class ProfibusDevice
    {
        /// <summary>
        /// The transport passed in becomes owned by the device and is disposed with it.
        /// </summary>
        private ProfibusTransport _transport;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProfibusDevice" /> class.
        /// </summary>
        /// <param name="transport">The profibus transport mechanism.</param>
        [SuppressMessage("Microsoft.Design", "CA1012:AbstractTypesShouldNotHaveConstructors", Justification = "This class should only be inherited by types in this assembly.")]
        internal ProfibusDevice(ProfibusTransport transport)
        {
            // No null check is made. A null transport surfaces only when a method uses Transport.
            _transport = transport;
        }

        /// <summary>
        /// Gets a value indicating The transport which this object is using.
        /// </summary>
        public ProfibusTransport Transport
        {
            get { return _transport; }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        public void Dispose()
        {
            // Disposing the device also disposes its transport and, through it, the stream
            // resource.
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The field is released through DisposableUtility, so the device cannot be used
                // after disposal.
                DisposableUtility.Dispose(ref _transport);
            }
        }
    }
}
