/*
 * Plain data holder for a device record; ids and createTime are longs, while connectStatus and
 * onlineStatus are single bytes, so each fits 0 to 255.
 */
namespace MaintainPlatform
{
    public class DevJson
    {
        public long id { get; set; }
        public string devName { get; set; }
        public string devIdentification { get; set; }
        public string devSerialNum { get; set; }
        public long deviceTypeId { get; set; }
        public string creator { get; set; }
        public long createTime { get; set; }
        public byte connectStatus { get; set; }
        public byte onlineStatus { get; set; }
        public long projectCategoryId { get; set; }
    }
}
