/*
 * Two revision shapes: CommitConfigurationInfoJson holds only author, commit log, device id and
 * platform config file id, while RevisionJson holds the full record with ids, revision number and
 * creation time.
 */
namespace MaintainPlatform
{
    public class CommitConfigurationInfoJson
    {
        public string author { get; set; }
        public string commitLog { get; set; }
        public long deviceId { get; set; }
        public long platformConfigFileId { get; set; }
    }

    public class RevisionJson
    {
        public long id { get; set; }
        public string selectionModel { get; set; }
        public string machineVersion { get; set; }
        public long platformConfigFileId { get; set; }
        public long deviceConfigFileId { get; set; }
        public int revision { get; set; }
        public string author { get; set; }
        public string commitLog { get; set; }
        public long createTime { get; set; }
        /// <summary>
        /// deviceId is a string here, whereas CommitConfigurationInfoJson and ConfigurationInfoJson
        /// hold it as a long.
        /// </summary>
        public string deviceId { get; set; }
    }

    
}
