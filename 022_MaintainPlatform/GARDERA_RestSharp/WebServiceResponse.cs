// GARDERA_RestSharp: the maker's helper over RestSharp is not available; this is own code with the
// members PlatformFunc calls, handing the HTTP work to RestSharp 106.
using MaintainPlatform.Json;

namespace GARDERA_RestSharp
{
    /// <summary>
    /// The platform's reply envelope: {"meta":{"code":0,"message":""},"data":...}.
    /// </summary>
    public class WebServiceResponse<T>
    {
        public MetaJson Meta { get; set; }

        public T Data { get; set; }
    }

    public static class WebServiceResponseExtensions
    {
        public static bool IsResponseOk<T>(this WebServiceResponse<T> response)
        {
            return response != null && response.Meta != null && response.Meta.Code == 0;
        }
    }
}
