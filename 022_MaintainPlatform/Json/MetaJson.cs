namespace MaintainPlatform.Json
{
    /// <summary>
    /// Status part of every platform reply: code 0 is success, any other code comes with a
    /// message.
    /// </summary>
    public class MetaJson
    {
        public int Code { get; set; }

        public string Message { get; set; }
    }
}
