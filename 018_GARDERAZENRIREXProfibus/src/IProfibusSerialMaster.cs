namespace GARDERA.ZENRIREX.Profibus
{
    /// <summary>
    /// Profibus master device performing Profibus communcition to slave devices thru common serial ports
    /// </summary>
    public interface IProfibusSerialMaster : IProfibusMaster
    {
        /// <summary>
        /// Gets the transport used for performing Profibus communication
        /// </summary>
        new ProfibusSerialTransport Transport { get; }
    }
}
