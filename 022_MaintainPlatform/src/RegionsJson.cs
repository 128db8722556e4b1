/*
 * Pairs an int id with a region description string.
 */
namespace MaintainPlatform
{
    public class RegionsJson
    {
        public int id { get; set; }
        public string regionDesc { get; set; }
    }
}
