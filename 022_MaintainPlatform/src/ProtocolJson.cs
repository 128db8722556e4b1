/*
 * Plain data holder for a protocol app: id, name and version, compatibility strings, author, a
 * stored file id, timestamps and one nested maintenance log.
 */
namespace MaintainPlatform
{
    public class ProtocolJson
    {
        public long id { get; set; }
        public string appId { get; set; }
        public string appName { get; set; }
        public string appVersion { get; set; }
        public string describeMessage { get; set; }
        public string compatibleDevice { get; set; }
        public string compatibleVersion { get; set; }
        public string author { get; set; }
        public long fileStorageId { get; set; }
        public long createTime { get; set; }
        public long lastModifyTime { get; set; }

        /// <summary>
        /// Holds a single log entry rather than a list, and stays null until set.
        /// </summary>
        public ProtocolMaintainLogJson maintainLog { get; set; }
    }
}
