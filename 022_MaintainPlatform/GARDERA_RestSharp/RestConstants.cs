// GARDERA_RestSharp constants (own code): platform reply codes and request parameter names.
namespace GARDERA_RestSharp
{
    public static class RestCode
    {
        /// <summary>Header that carries the access token.</summary>
        public const string Authorization = "Authorization";

        public static class HttpCode
        {
            /// <summary>The access token has expired; refresh it and repeat the request.</summary>
            public const int Http_701 = 701;
        }

        public static class LoginErrCode
        {
            /// <summary>The refresh token has expired too; the user must log in again.</summary>
            public const int Login_701 = 701;

            /// <summary>The account is no longer valid or is logged in elsewhere.</summary>
            public const int Login_702 = 702;
        }

        public static class ListSize
        {
            public const int Size_30 = 30;
        }

        public static class StartPageNum
        {
            public const int Num_1 = 1;
        }
    }

    public static class RestException
    {
        /// <summary>Meta code given when no reply came back (timeout or connection failure).</summary>
        public const int REST_ERR_RESP_TIMEOUT = -1;
    }

    public static class RestParamName
    {
        public const string FileCheckCode = "fileCheckCode";
        public const string File = "file";
        public const string FileId = "fileId";
        public const string ProtolType = "protocolType";
        public const string DeviceType = "deviceType";
        public const string Manufacturer = "manufacturer";
        public const string Keyword = "keyword";
        public const string Id = "id";
        public const string OnlineStatus = "onlineStatus";
        public const string DeviceId = "deviceId";
        public const string CompatilbeDevice = "compatibleDevice";
        public const string Name = "name";
        public const string DevclientId = "devClientId";
        public const string ConnectDuration = "connectDuration";
        public const string PageNo = "pageNo";
        public const string PageSize = "pageSize";
    }
}
