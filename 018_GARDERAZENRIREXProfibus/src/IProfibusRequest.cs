namespace GARDERA.ZENRIREX.Profibus
{
    /// <summary>
    /// Represents a Profibus SD request message that can validate the response from the slave.
    /// </summary>
    public interface IProfibusRequest : IProfibusMessage
    {
        /// <summary>
        /// Validate the Profibus SD response message with this SD request message.
        /// </summary>
        /// <param name="response">response message to validate</param>
        void ValidateResponse(IProfibusMessage response);
    }
}
