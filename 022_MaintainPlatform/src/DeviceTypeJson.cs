/*
 * Pairs an int id with a type string for a device type.
 */
namespace MaintainPlatform
{
    public class DeviceTypeJson
    {
        public int id { get; set; }
        public string type { get; set; }
    }
}
