/*
 * Plain data holder for a stored driver: the AddDriverJson fields except preview, plus a long id,
 * uploader, download count and creation time.
 */
namespace MaintainPlatform
{
    public class ObtainDriverJson
    {
        public long id { get; set; }
        public string name { get; set; }
        public string fileId { get; set; }
        public string protocolType { get; set; }
        public string protocolVersion { get; set; }
        public string devModel { get; set; }
        public string devName { get; set; }
        public string devManufacturer { get; set; }
        public string uploader { get; set; }
        public long downloadCount { get; set; }
        public long createTime { get; set; }
        public string remark { get; set; }
    }
}
