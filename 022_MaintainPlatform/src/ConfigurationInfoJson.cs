/*
 * Plain data holder for one configuration revision, pairing device and platform config file ids
 * with author, commit log, machine version, revision number and a long creation time.
 */
namespace MaintainPlatform
{
    public class ConfigurationInfoJson
    {
        public string author { get; set; }
        public string commitLog { get; set; }
        public long createTime { get; set; }
        public long deviceConfigFileId { get; set; }
        public long deviceId { get; set; }
        public long id { get; set; }
        public string machineVersion { get; set; }
        public long platformConfigFileId { get; set; }
        public int revision { get; set; }
        public string selectionModel { get; set; }
    }
}
