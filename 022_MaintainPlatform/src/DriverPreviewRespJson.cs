/*
 * Carries a single brief string for a driver preview.
 */
namespace MaintainPlatform
{
    public class DriverPreviewRespJson
    {
        public string brief { get; set; }
    }
}
