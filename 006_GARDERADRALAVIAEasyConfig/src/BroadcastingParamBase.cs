namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// Contains the parameter information of the broadcasting command.
    /// </summary>
    public abstract class BroadcastingParamBase
    {
        /// <summary>
        /// Gets the communication settings.
        /// </summary>
        public CommunicationSettings CommSettings { get; set; }
    }
}
