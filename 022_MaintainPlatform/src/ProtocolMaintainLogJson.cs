/*
 * One maintenance log entry: content, author, version string and a long creation time.
 */
namespace MaintainPlatform
{
    public class ProtocolMaintainLogJson
    {
        public string content { get; set; }
        public string author { get; set; }
        public string version { get; set; }
        public long createTime { get; set; }
    }
}
