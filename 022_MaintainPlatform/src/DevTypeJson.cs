/*
 * Plain data holder for a device type and its manufacturer's company details; the logo is held
 * only as a long file id, and managerUserId refers to a user by id.
 */
namespace MaintainPlatform
{
    public class DevTypeJson
    {
        public long id { get; set; }
        public string deviceType { get; set; }
        public string deviceName { get; set; }
        public string manufacturer { get; set; }
        public string companyName { get; set; }
        public string companyAddress { get; set; }
        public string companyWebsite { get; set; }
        public string companyEmail { get; set; }
        public long companyLogoFileId { get; set;}
        public long managerUserId { get; set; }
        public long createTime { get; set; }
        public long lastModifyTime { get; set; }
    }
}
