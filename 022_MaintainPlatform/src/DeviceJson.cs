/*
 * Plain data holder for a device, with nested type and region objects plus project, customer,
 * debugger and SIM details.
 */
namespace MaintainPlatform
{
    public class DeviceJson
    {
        /// <summary>
        /// Creates devTypeInfo and regionInfo up front, so reading devTypeInfo.id or
        /// regionInfo.regionDesc on a new instance finds empty objects instead of null; a setter
        /// can still replace them with null.
        /// </summary>
        public DeviceJson()
        {
            devTypeInfo = new DeviceTypeJson();
            regionInfo = new RegionsJson();
        }

        public long id { get; set; }
        public string devName { get; set; }
        public string serialNumber { get; set; }
        public DeviceTypeJson devTypeInfo { get; set; }
        /// <summary>
        /// onlineStatus is an int here, unlike the byte in DevJson.
        /// </summary>
        public int onlineStatus { get; set; }
        public string landmark { get; set; }
        public RegionsJson regionInfo { get; set; }
        public string projectName { get; set; }
        public string projectId { get; set; }
        public string contractId { get; set; }
        public string customer { get; set; }
        public string customerContact { get; set; }
        public string debugger { get; set; }
        public string debuggerContact { get; set; }
        /// <summary>
        /// telecomOperator is an int code.
        /// </summary>
        public int telecomOperator { get; set; }
        public string simNumber { get; set; }
        public string creator { get; set; }
        public long createTime { get; set; }
        public string remark { get; set; }
    }
}
