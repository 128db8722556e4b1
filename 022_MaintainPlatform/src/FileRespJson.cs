/*
 * Wraps a single file id held as a string, unlike UploadFileReponseJson's long.
 */
namespace MaintainPlatform
{

    public class FileRespJson
    {
        public string fileId { get; set; }
    }
}
