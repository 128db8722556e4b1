/*
 * Plain data holder for a driver entry: name, file id, protocol type and version, device model,
 * name and manufacturer, remark and preview, all strings.
 */
namespace MaintainPlatform
{
    public class AddDriverJson
    {
        public string name { get; set; }
        public string fileId { get; set; }
        public string protocolType { get; set; }
        public string protocolVersion { get; set; }
        public string devModel { get; set; }
        public string devName { get; set; }
        public string devManufacturer { get; set; }
        public string remark { get; set; }
        public string preview { get; set; }
    }
}
