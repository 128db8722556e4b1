/*
 * Wraps a single file id held as a long.
 */
namespace MaintainPlatform
{
    public class UploadFileReponseJson
    {
        public long fileId { get; set; }
    }
}
