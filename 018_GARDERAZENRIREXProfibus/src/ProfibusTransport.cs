using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Threading;

namespace GARDERA.ZENRIREX.Profibus
{
    using GARDERA.ZENRIREX.Profibus.Src.IO;
    using GARDERA.ZENRIREX.Profibus.Properties;

    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "Fixing this violation would not be semantically correct.")]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "This type will get better once methods are split out into a better inheritance structure.")]
    public abstract class ProfibusTransport : IDisposable
    {
        /// <summary>
        /// The stream resource is owned by the transport and disposed with it.
        /// </summary>
        private IStreamResource _streamResource;
        /// <summary>
        /// Serialises a write and its matching reads, so concurrent callers cannot interleave
        /// frames on the shared stream.
        /// </summary>
        private readonly object _syncLock = new object();

        /// <summary>
        /// With the default of 3, a request is attempted at most 4 times before the last exception
        /// propagates.
        /// </summary>
        private int _retries = 3;
        /// <summary>
        /// Validated as non-negative in the setter.
        /// </summary>
        private int _waitToRetryMilliseconds = 500;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProfibusTransport"/> class
        /// without a pre-existing stream.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1012:AbstractTypesShouldNotHaveConstructors", Justification = "Implicitly created abstract base class")]
        internal ProfibusTransport()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProfibusTransport"/> class
        /// with a pre-existing stream.
        /// </summary>
        /// <param name="streamResource">A pre-existing stream.</param>
        [SuppressMessage("Microsoft.Design", "CA1012:AbstractTypesShouldNotHaveConstructors", Justification = "Implicitly created abstract base class")]
        internal ProfibusTransport(IStreamResource streamResource)
        {
            _streamResource = streamResource;
        }

        /// <summary>
        /// Event fired when complete packets are sent and received.
        /// </summary>
        public event EventHandler<ProfibusTransportPacketEventArg> PacketsTransferred;

        /// <summary>
        /// Gets or sets the number of times to retry sending a message during a 
        /// transport failure.
        /// </summary>
        public int Retries
        {
            get { return _retries; }
            set { _retries = value; }
        }

        /// <summary>
        /// Gets or sets the number of invalid responses received until throwing
        /// an <see cref="ObsoleteResponseException"/>
        /// </summary>
        public uint RetryOnOldResponseThreshold { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether slave busy counts against the retry count.
        /// </summary>
        public bool SlaveBusyUsesRetryCount { get; set; }   

        /// <summary>
        /// Gets or sets the number of milliseconds to wait before retrying a failed request..
        /// </summary>
        public int WaitToRetryMilliseconds
        {
            get { return _waitToRetryMilliseconds; }
            set
            {
                // Zero is accepted despite the resource text. Only negative values are rejected.
                if (value < 0)
                {
                    throw new System.ArgumentException(Resources.WaitRetryGreaterThanZero);
                }

                _waitToRetryMilliseconds = value;
            }
        }

        /// <summary>
        /// Gets or sets the number of milliseconds before a timeout occurs when a read operation does not finish.
        /// </summary>
        public virtual int ReadTimeout
        {
            // These forward to the stream resource and throw NullReferenceException if the
            // transport was built without one.
            get { return StreamResource.ReadTimeout; }
            set { StreamResource.ReadTimeout = value; }
        }

        /// <summary>
        /// Gets or sets the number of milliseconds before a timeout occurs when a write operation does not finish.
        /// </summary>
        public virtual int WriteTimeout
        {
            get { return StreamResource.WriteTimeout; }
            set { StreamResource.WriteTimeout = value; }
        }

        /// <summary>
        /// Gets or sets the number of milliseconds before a timeout occurs when a read operation does not finish.
        /// </summary>
        public virtual int ReadHeaderTimeout
        {
            get { return StreamResource.ReadHeaderTimeout; }
            set { StreamResource.ReadHeaderTimeout = value; }
        }

        /// <summary>
        /// Gets Stream resource to use for reading and writing.
        /// </summary>
        internal IStreamResource StreamResource
        {
            get { return _streamResource; }
        }      

        /// <summary>
        /// Releases the unmanaged resources and disposes the managed resources used by the <see cref="ProfibusTransport"/>.
        /// </summary>
        public void Dispose()
        {
            // After disposal the stream resource field is released through DisposableUtility, so
            // later reads or writes through this transport cannot use it.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>When overridden in a derived class, validates response </summary>
        /// <param name="request">request value</param>
        /// <param name="response">response value</param>
        internal abstract void OnValidateResponse(IProfibusMessage request, IProfibusMessage response);

        /// <summary>Unicast message.</summary>
        /// <exception cref="System.TimeoutException">Thrown when there is a problem</exception>
        /// <exception cref="System.FormatException">Thrown when there is a problem</exception>
        /// <exception cref="System.NotImplementedException">Thrown when there is a problem</exception>
        /// <exception cref="System.IO.IOException">Thrown when there is a problem</exception>
        /// <returns>Response message.</returns>
        /// <typeparam name="T">Generic type parameter.</typeparam>
        /// <param name="message">request value</param>
        /// <param name="token">Cancellation token for the request</param>
        internal virtual T UnicastMessage<T>(IProfibusMessage message, CancellationToken token) where T : IProfibusMessage, new()
        {
            IProfibusMessage response = null;
            // Counts attempts, starting at 1. The check below is numberOfAttempts++ > _retries, so
            // with Retries = 3 the fourth failure is rethrown.
            int numberOfAttempts = 1;
            bool success = false;
            do
            {
                try
                {
                    // The write and every read for it happen under one lock, so a response cannot
                    // be claimed by another request's reader.
                    lock (_syncLock)
                    {
                        // Cancellation is checked before each write and each read, so a cancelled
                        // request stops between frames rather than mid-read.
                        token.ThrowIfCancellationRequested();
                        Write(message);
                        bool retry;
                        do
                        {
                            retry = false;
                            token.ThrowIfCancellationRequested();
                            response = this.ReadResponse<T>();
                            // A frame whose addresses do not match the request is dropped and
                            // another is read without resending. Stray or stale frames are skipped
                            // this way, limited only by read timeouts.
                            if (ShouldRetryResponse(message, response))
                            {
                                retry = true;
                            }
                        }
                        while (retry);
                    }

                    // Validation runs outside the lock. Its failures fall into the same retry path
                    // as transport errors.
                    ValidateResponse(message, response);
                    success = true;
                }
                catch (Exception e)
                {
                    // Only these four exception types are retried. Anything else, including
                    // OperationCanceledException from the token, propagates at once.
                    if (e is FormatException || e is NotImplementedException || e is TimeoutException || e is System.IO.IOException)
                    {
                        // WaitToRetryMilliseconds is waited before each further attempt.
                        if (numberOfAttempts++ > _retries)
                        {
                            throw; // preserve stack trace
                        }

                        Sleep(_waitToRetryMilliseconds);
                    }
                    else
                    {
                        throw;
                    }
                }
            }
            while (!success);

            // The cast succeeds only if ReadResponse<T> returned a T.
            return (T)response;
        }

        /// <summary>Create profibus response message.</summary>
        /// <returns>Profibus response message.</returns>
        /// <typeparam name="T">Generic type message.</typeparam>
        /// <param name="frame">Response from PLC.</param>
        internal virtual IProfibusMessage CreateResponse<T>(byte[] frame)
        where T : IProfibusMessage, new()
        {
            IProfibusMessage response = ProfibusMessageFactory.CreateProfibusMessage<T>(frame);
            return response;
        }

        internal void ValidateResponse(IProfibusMessage request, IProfibusMessage response)
        {
            // Replies with start delimiter 229 carry no address fields, so only other replies are
            // address-checked.
            if (response.SdCode != 229)
            {
                //Confirm response address to master address
                //Check the destination address of the request against the slave source address of the response.
                if (request.DestAddress != response.SourceAddress)
                {
                    throw new System.IO.IOException(string.Format(CultureInfo.InvariantCulture, "Response source address does not match request. Expected {0}, received {1}.", request.DestAddress, response.SourceAddress));
                }

                //Check request source address the slave should write back to the same source address as the request's destination address.
                if (request.SourceAddress != response.DestAddress)
                {
                    throw new System.IO.IOException(string.Format(CultureInfo.InvariantCulture, "Response destination address does not match request. Expected {0}, received {1}.", request.SourceAddress, response.DestAddress));
                }
            }

            IProfibusRequest req = request as IProfibusRequest;
            if (req != null)
            {
                // Requests that implement IProfibusRequest add their own checks, such as the
                // minimum byte count.
                req.ValidateResponse(response);
            }

            // The derived transport's check always runs last, after the address and
            // request-specific checks.
            OnValidateResponse(request, response);
        }

        /// <summary>
        /// Mirrors the address checks of ValidateResponse, but returns true instead of throwing, so
        /// mismatched frames are re-read rather than counted as failed attempts.
        /// </summary>
        internal bool ShouldRetryResponse(IProfibusMessage request, IProfibusMessage response)
        {
            //Confirm response address to master address
            if (response.SdCode != 229)
            {
                //Check master request address to the slave response address
                if (request.DestAddress != response.SourceAddress)
                {
                    return true;
                }

                //Check slave request address to the master response address
                if (request.SourceAddress != response.DestAddress)
                {
                    return true;
                }
            }

            return OnShouldRetryResponse(request, response);
        }

        /// <summary>
        /// The base adds no further retry conditions.
        /// </summary>
        internal virtual bool OnShouldRetryResponse(IProfibusMessage request, IProfibusMessage response)
        {
            return false;
        }

        /// <summary>When overridden in a derived class, builds message frame </summary>
        /// <returns>message frame.</returns>
        /// <param name="message">request value</param>
        internal abstract byte[] BuildMessageFrame(IProfibusMessage message);

        /// <summary>When overridden in a derived class Writes message </summary>
        /// <param name="message">request value</param>
        internal abstract void Write(IProfibusMessage message);

        /// <summary>When overridden in a derived class, reads request without removing frame information</summary>
        /// <returns>Request message</returns>
        /// <exception cref="System.TimeoutException">Thrown when there is a problem</exception>
        /// <exception cref="System.FormatException">Thrown when there is a problem</exception>
        /// <exception cref="System.NotImplementedException">Thrown when there is a problem</exception>
        /// <exception cref="System.IO.IOException">Thrown when there is a problem</exception>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "This member triggers a receive command which is why it is named this way and not a property.")]
        internal abstract byte[] ReadRequest();

        /// <summary>When overridden in a derived class, reads response with frame</summary>
        /// <returns>Profibus message.</returns>
        /// <typeparam name="T">Generic type parameter.</typeparam>
        /// <exception cref="System.TimeoutException">Thrown when there is a problem</exception>
        /// <exception cref="System.FormatException">Thrown when there is a problem</exception>
        /// <exception cref="System.NotImplementedException">Thrown when there is a problem</exception>
        /// <exception cref="System.IO.IOException">Thrown when there is a problem</exception>
        internal abstract IProfibusMessage ReadResponse<T>() where T : IProfibusMessage, new();

        private static void Sleep(int millisecondsTimeout)
        {
            Thread.Sleep(millisecondsTimeout);
        }

        /// <summary>
        /// When overridden in a derived class, releases the unmanaged resources used by the <see cref="ProfibusTransport"/> and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposableUtility.Dispose(ref _streamResource);
            }
        }

        /// <summary>
        /// Raise the event for captured packets.
        /// </summary>
        /// <param name="packetMessage">The captured packet.</param>
        /// <param name="direction">The packet capture direction.</param>
        protected void OnTransferredPackets(string packetMessage, int direction)
        {
            // Handlers are raised synchronously on the transport thread, so a slow handler delays
            // the exchange.
            if (PacketsTransferred != null)
            {
                PacketsTransferred(this, new ProfibusTransportPacketEventArg(packetMessage, direction));
            }
        }   

        /// <summary>
        /// Raise the event for captured packets.
        /// </summary>
        /// <param name="packetBytes">The captured packet.</param>
        /// <param name="isSendDirection">if set to true the packet was sent, otherwise it was received.</param>
        protected void OnTransferredPackets(byte[] packetBytes, bool isSendDirection)
        {
            var packetStringBuilder = new System.Text.StringBuilder();

            if (isSendDirection)
            {
                packetStringBuilder.Append("TX: ");
            }
            else
            {
                packetStringBuilder.Append("RX: ");
            }

            foreach (byte readByte in packetBytes)
            {
                // Each byte is written as two upper-case hex digits. For example, TX bytes 0x68
                // 0x05 give "TX: 68 05".
                packetStringBuilder.AppendFormat("{0:X2} ", readByte);
            }

            // Direction code 0 means sent and 1 means received.
            OnTransferredPackets(packetStringBuilder.ToString().TrimEnd(), isSendDirection ? 0 : 1);
        }

    }
}
