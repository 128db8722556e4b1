/*
 * Pairs an int id with a protocol type string.
 */
namespace MaintainPlatform
{
    public class ProtocolType
    {
        public int id { get; set; }
        public string type { get; set; }
    }
}
