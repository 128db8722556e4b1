namespace GARDERA.ZENRIREX.Profibus
{
    /// <summary>
    /// Factory used to create Profibus messages.
    /// </summary>
    public static class ProfibusMessageFactory
    {
        /// <summary>
        /// Declared but not used by the factory method.
        /// </summary>
        private const int MinRequestFrameLength = 3; //slave地址 + 功能码 + 控制码

        /// <summary>
        /// Creates a Profibus request message where T is a concrete IProfibusMessage.
        /// </summary>
        /// <typeparam name="T">concrete message implementation</typeparam>
        /// <param name="frame">the first demarcated message</param>
        public static T CreateProfibusMessage<T>(byte[] frame) where T : IProfibusMessage, new()
        {
            T message = new T();
            // Initialize runs after the parameterless constructor, so values parsed from the frame
            // replace the defaults it set.
            message.Initialize(frame);
            return message;
        }
    }
}
