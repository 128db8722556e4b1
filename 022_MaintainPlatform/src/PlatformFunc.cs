/*
 * Wraps the maintenance platform's REST API behind one shared object that holds the base address,
 * the RestClient, the signed-in user name and the access/refresh token pair. LoginToPlatform
 * stores the tokens, and every later request sends the current access token. Most calls run the
 * same loop: on the Http_701 code they refresh the token pair and repeat, on a response timeout
 * they use up one of three tries, on Login_702 they clear the user name and throw, and on any
 * other failure they throw the server's message. Paged queries add page parameters in
 * GetRestDataByPage before GetRestData, and GetRestDataOfAllPages walks every page. File transfers
 * build RestRequests directly so they can attach a file or read the raw bytes of the reply.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using IxvaRix.Base.Src.Util;
using GARDERA_RestSharp;
using MaintainPlatform.Json;
using RestSharp;
using Newtonsoft.Json;
using RestSharp.Extensions;
using System.Net;

namespace MaintainPlatform {
    /// <summary>
    /// Reached only through GetInstance because the constructor is private; every method reads and
    /// writes the same token and user-name fields, and only instance creation takes a lock.
    /// </summary>
    public class PlatformFunc {
        /// <summary>
        /// Held only while GetInstance creates the instance; no other member locks on it.
        /// </summary>
        private static readonly object Locker = new object();
        private static PlatformFunc _uniqueInstance;

        /// <summary>
        /// Static, and replaced by SetPlateformAddress; the constructor builds the first RestClient
        /// from the value it holds at that moment.
        /// </summary>
        private static String _platformUri = "http://platform.example:10080";

        /// <summary>
        /// Relative resource paths, read through EnumExtensions.GetStringValue from each member's
        /// StringValue attribute and resolved against the client's base URI.
        /// </summary>
        private enum ResUriEnum {
            [StringValue("api/sec/v1/login")]
            Login,

            [StringValue("api/sec/v1/token")]
            RefreshToken,

            [StringValue("api/sec/v1/logout")]
            Logout,

            [StringValue("api/dm/v1/devices")]
            Devices,

            [StringValue("api/dm/device/v1/drivers")]
            Drivers,

            [StringValue("api/dm/device/v1/drivers/certification")]
            CertificatedDrivers,

            [StringValue("api/misc/v1/files")]
            Files,

            [StringValue("api/dm/device/v1/drivers/preview")]
            Preview,

            [StringValue("api/dm/v1/types")]
            DeviceTypes,
            [StringValue("api/pm/v1/projects")]
            Project,
            /// <summary>
            /// Same path as Files: UploadFile and DownloadFile use this member, while
            /// UploadDriverFile and DownloadDriverFile use Files.
            /// </summary>
            [StringValue("api/misc/v1/files")]
            TransferFile,

            [StringValue("api/dm/config/v1/revisions")]
            ConfigurationRevisions,

            [StringValue("api/dm/device/v1/apps")]
            Protocols,

            /// <summary>
            /// QueryMqttClientId sends GET to this path, and FreeMqttClientId sends DELETE to it
            /// with "/{clientId}" appended.
            /// </summary>
            [StringValue(("api/sec/v1/connections/tokens"))]
            MqttClientId,

            /// <summary>
            /// RenewMqttClientId appends "/{clientId}" to this path and sends PUT.
            /// </summary>
            [StringValue(("api/sec/v1/connections"))]
            MqttClientIdRenewal,

            [StringValue(("api/misc/v1/serverProperties/emqServer"))]
            MqttServer,
        }

        /// <summary>
        /// Rebuilt whenever SetPlateformAddress accepts a new base address.
        /// </summary>
        private RestClient _client;
        /// <summary>
        /// One object for the life of the instance; SetUserCredential, UpdateToken and
        /// SetPlateformAddress overwrite its fields in place instead of replacing it.
        /// </summary>
        private LoginTokenJson _loginToken;
        /// <summary>
        /// An empty string means signed out: IsLogin tests it, and it is reset on logout, on a
        /// change of address and in each Login_702 branch.
        /// </summary>
        private String _userName = "";

        /// <summary>
        /// Maps device type names to the numeric devType filter; QueryDevicesFromPlatform sends the
        /// filter only when the given name is a key here, so an unknown or empty name leaves the
        /// type unfiltered, while a null name throws from ContainsKey.
        /// </summary>
        private Dictionary<String, int> DevType = new Dictionary<string, int>() {
            {"iSmartGate 1", 1},
            {"iSmartGate 2", 2},
            { "iSmartGate 3", 3},
            {"LORRETOR-1308", 4},
            {"LORRETOR-1304-3", 5 },
            {"LORRETOR-1380-3", 6 },
            {"LORRETOR-1316", 7 },
        };
        /// <summary>
        /// Maps region ids to display labels; key 0 is the entry QueryDevicesFromPlatform treats as
        /// no region filter, and GetKeyByValue turns a selected label back into its id.
        /// </summary>
        public Dictionary<int, String> RegionsMapper = new Dictionary<int, string>() {
            { 0,"--片区--"},
            { 1, "东北片区"},
            { 2, "京津片区"},
            { 3, "华北片区"},
            { 4, "西北片区"},
            { 5, "西南片区"},
            { 6, "华中片区"},
            { 7, "华东片区"},
            { 8, "华南片区"},
            { 9, "其他"},
        };

        /// <summary>
        /// Key 255 is the value QueryDevicesFromPlatform treats as no status filter; QueryDevices
        /// forwards only 0 and 1.
        /// </summary>
        public Dictionary<int, String> OnlineStatusMapper = new Dictionary<int, string>() {
            { 255, "--状态--" },
            { 0, "离线" },
            { 1, "在线" },
        };

        public Dictionary<int, String> ProtocolTypeMapper = new Dictionary<int, string>(){
            {0,"--规约类型--" },
            {1,"AnyPollingMaster"},
            {2,"CJT188Master"},
            {3,"DLT645Master" },
            {4,"DNPMaster"},
            {5,"ETN103Master"},
            {6,"IEC103Master"},
            {7,"IEC104Master" },
            {8,"ModbusMaster" },
        };

        /// <summary>
        /// Maps point group codes to display labels; FILE, WFM_WAVE and MOTOR share one label, so a
        /// lookup by label cannot recover a single code.
        /// </summary>
        public Dictionary<String, String> MeansPointGroupMapper = new Dictionary<string, string> {
            {"SPS","遥信" },
            {"MV","遥测" },
            {"PARA","参数" },
            {"BCR","电能" },
            {"SPC","遥控" },
            {"SP","遥调" },
            {"DPS","SOE" },
            {"FILE","故障录波" },
            {"WFM_WAVE", "故障录波" },
            {"MOTOR", "故障录波" },
        };

        /// <summary>
        /// Starts with the default URI and an empty token object; the user name is already empty,
        /// so IsLogin is false until a login or SetUserCredential.
        /// </summary>
        private PlatformFunc() {
            _client = new RestClient(_platformUri);
            _loginToken = new LoginTokenJson();
        }

        /// <summary>
        /// The outer null test skips the lock once the instance exists; the inner test stops a
        /// thread that waited on the lock from building a second instance after the first thread
        /// has finished.
        /// </summary>
        public static PlatformFunc GetInstance() {
            if (_uniqueInstance == null) {
                lock (Locker) {
                    if (_uniqueInstance == null) {
                        _uniqueInstance = new PlatformFunc();
                    }
                }
            }
            //只有一个线程能够获失lock内的资源的控制权，其它的进入等待状态
            return _uniqueInstance;
        }

        #region 公共成员函数

        public void SetPlateformAddress(String address, int port) {
            var platformUri = String.Format("{0}:{1}", address, port);
            if (!String.IsNullOrEmpty(address) && _platformUri != platformUri) {
                _platformUri = platformUri;
                _userName = String.Empty;
                _loginToken.accessToken = String.Empty;
                _loginToken.refreshToken = String.Empty;
                _client = new RestClient(_platformUri);
            }
        }

        /// <summary>
        /// Restores a session from stored values without contacting the platform; the tokens are
        /// first checked when a later request returns a code such as Http_701 or Login_702.
        /// </summary>
        public void SetUserCredential(String name, String accessToken, String refreshToken) {
            _userName = name;
            _loginToken.accessToken = accessToken;
            _loginToken.refreshToken = refreshToken;
        }

        /// <summary>
        /// Reflects only the locally stored user name; a session that has lapsed on the server
        /// still reads as logged in until a Login_702 branch or a logout clears the name.
        /// </summary>
        public bool IsLogin() {
            return GetCurrUserName() != String.Empty;
        }

        public String GetCurrUserName() {
            return _userName;
        }

        /// <summary>
        /// Linear search that returns the first key whose value equals value, or 0 when none
        /// matches; 0 is also the key of the first entry in RegionsMapper and ProtocolTypeMapper.
        /// </summary>
        public int GetKeyByValue(Dictionary<int, string> dic, String value) {
            foreach (var pair in dic) {
                if (pair.Value == value) return pair.Key;
            }
            return 0;
        }

        /// <summary>
        /// 登录运维平台，获取token
        /// </summary>
        public void LoginToPlatform(String name, String pwd) {
            // 密码使用sha256加密处理
            var encryptPwd = EncriptionHelper.GetHash256Value(pwd);
            // Both the user name and the hashed password are Base64-encoded before they go into
            // the credential body.
            var restLoginCredential = new LoginCredentialJson(EncriptionHelper.GetBase64Value(name),
                EncriptionHelper.GetBase64Value(encryptPwd));

            // Sends an empty access token because no session exists yet.
            var response = RestHelper.Post<LoginTokenJson, LoginCredentialJson>(_client, "",
                EnumExtensions.GetStringValue(ResUriEnum.Login), restLoginCredential);
            // On failure the stored tokens and user name keep their previous values.
            if (!response.IsResponseOk())
                throw new Exception(response.Meta.Message);
            UpdateToken(response.Data);
            // The name is stored only after the token update succeeds, so IsLogin turns true only
            // on a successful login.
            _userName = name;
        }

        public void LogoutFromPlatform() {
            // Repeats the logout while the reply is Http_701, refreshing the token pair before
            // each repeat; any other reply, or an exception from the refresh, leaves the loop.
            while (true) {
                var response = RestHelper.Post<Object>(_client, _loginToken.accessToken,
                    EnumExtensions.GetStringValue(ResUriEnum.Logout),
                    new RestParameter());
                if (response.Meta.Code == RestCode.HttpCode.Http_701) {
                    try {
                        var newLoginToken = RefreshPlatformToken();
                        UpdateToken(newLoginToken);
                    } catch {
                        break;
                    }
                } else {
                    break;
                }

            }
            // Cleared whether or not the platform accepted the logout.
            _userName = String.Empty;
        }

        /// <summary>
        /// Optional filters are sent only when they differ from their "no filter" value: 255 for
        /// onlineStatus, 0 for region, an empty keyword and a type that is not a DevType key.
        /// </summary>
        public PagingEntityJson<DeviceJson> QueryDevicesFromPlatform(int pageNum, int pageSize, String type, int onlineStatus = 255, int region = 0, String keywords = "") {

            // Counts only response timeouts; a refresh on Http_701 followed by another request
            // does not use up a try.
            int retry = 3;
            do {
                // 参数的请求
                RestParameter queryParameter = new RestParameter();
                if (onlineStatus != 255) {
                    queryParameter.Add("onlineStatus", onlineStatus.ToString());
                }
                if (region != 0) {
                    queryParameter.Add("regionId", region.ToString());
                }
                if (!String.IsNullOrEmpty(keywords)) {
                    queryParameter.Add("keyword", keywords);
                }
                if (DevType.ContainsKey(type)) {
                    queryParameter.Add("devType", DevType[type].ToString());
                }
                // Page number and page size are always sent, after the filters.
                queryParameter.Add("pageNo", pageNum.ToString());
                queryParameter.Add("pageSize", pageSize.ToString());

                var response = RestHelper.Get<PagingEntityJson<DeviceJson>>(_client, _loginToken.accessToken, EnumExtensions.GetStringValue(ResUriEnum.Devices), queryParameter);
                if (response.IsResponseOk()) {
                    return response.Data;
                }
                // Timeout: use up one try and ask again with the same token.
                if (response.Meta.Code == RestException.REST_ERR_RESP_TIMEOUT) {
                    retry--;
                } else if (response.Meta.Code == RestCode.HttpCode.Http_701) {
                    LoginTokenJson newLoginToken = this.RefreshPlatformToken();
                    this.UpdateToken(newLoginToken);
                } else if (response.Meta.Code == RestCode.LoginErrCode.Login_702) {
                    _userName = String.Empty;
                    throw new Exception("当前账号已失效或在异地登录，请重新登录!");
                } else {
                    throw new Exception(response.Meta.Message);
                }
            } while (retry > 0);

            // Reached only after three timeouts; for example timeout, Http_701, timeout, timeout
            // makes four requests before this throw.
            throw new Exception("网络超时");
        }

        // 注册驱动
        public ObtainDriverJson UploadDriverInfo(AddDriverJson driverInfo) {
            // Same retry loop as QueryDevicesFromPlatform, posting driverInfo as the body to the
            // drivers path.
            int retry = 3;
            do {
                var response = RestHelper.Post<ObtainDriverJson, AddDriverJson>(_client, _loginToken.accessToken,
                    EnumExtensions.GetStringValue(ResUriEnum.Drivers), driverInfo);
                if (response.IsResponseOk()) {
                    return response.Data;
                }
                if (response.Meta.Code == RestException.REST_ERR_RESP_TIMEOUT) {
                    retry--;
                } else if (response.Meta.Code == RestCode.HttpCode.Http_701) {
                    LoginTokenJson newLoginToken = this.RefreshPlatformToken();
                    this.UpdateToken(newLoginToken);
                } else if (response.Meta.Code == RestCode.LoginErrCode.Login_702) {
                    _userName = String.Empty;
                    throw new Exception("当前账号已失效或在异地登录，请重新登录!");
                } else {
                    throw new Exception(response.Meta.Message);
                }
            } while (retry > 0);

            throw new Exception("网络超时");
        }

        // 注册验证过的驱动
        public ObtainDriverJson UploadCertificatedDriverInfo(AddDriverJson driverInfo) {
            // Differs from UploadDriverInfo only in posting to the certification path.
            int retry = 3;
            do {
                var response = RestHelper.Post<ObtainDriverJson, AddDriverJson>(_client, _loginToken.accessToken,
                    EnumExtensions.GetStringValue(ResUriEnum.CertificatedDrivers), driverInfo);
                if (response.IsResponseOk()) {
                    return response.Data;
                }
                if (response.Meta.Code == RestException.REST_ERR_RESP_TIMEOUT) {
                    retry--;
                } else if (response.Meta.Code == RestCode.HttpCode.Http_701) {
                    LoginTokenJson newLoginToken = this.RefreshPlatformToken();
                    this.UpdateToken(newLoginToken);
                } else if (response.Meta.Code == RestCode.LoginErrCode.Login_702) {
                    _userName = String.Empty;
                    throw new Exception("当前账号已失效或在异地登录，请重新登录!");
                } else {
                    throw new Exception(response.Meta.Message);
                }
            } while (retry > 0);

            throw new Exception("网络超时");
        }

        // 上传文件，返回文件id
        public FileRespJson UploadDriverFile(String filePath) {
            // The request is rebuilt on every try so the Authorization header carries the access
            // token stored by the last refresh.
            int retry = 3;
            do {
                var request = new RestRequest(EnumExtensions.GetStringValue(ResUriEnum.Files), Method.PUT);
                request.AddHeader(RestCode.Authorization, _loginToken.accessToken);
                // Sends the file's MD5 as the check code in the case CalculateMd5 returns, whereas
                // UploadFile upper-cases it.
                request.AddParameter(RestParamName.FileCheckCode, EncriptionHelper.CalculateMd5(filePath));
                request.AddFile(RestParamName.File, filePath);
                // Goes through the RestClient directly rather than RestHelper so the file can be
                // attached; the platform envelope is read from response.Data.
                var response = _client.Execute<WebServiceResponse<FileRespJson>>(request);
                // No deserialized envelope counts as a used-up try, and continue jumps straight to
                // the while test.
                if (response.Data == null) {
                    retry--;
                    continue;
                }
                // Success is read as meta code 0 here, not through IsResponseOk.
                if (response.Data.Meta.Code == 0) {
                    return response.Data.Data;
                }
                if (response.Data.Meta.Code == RestCode.HttpCode.Http_701) {
                    LoginTokenJson newLoginToken = this.RefreshPlatformToken();
                    this.UpdateToken(newLoginToken);
                } else if (response.Data.Meta.Code == RestCode.LoginErrCode.Login_702) {
                    _userName = String.Empty;
                    throw new Exception("当前账号已失效或在异地登录，请重新登录!");
                } else {
                    throw new Exception(response.Data.Meta.Message);
                }
            } while (retry > 0);

            throw new Exception("网络超时");
        }

        // 从platform查询驱动列表
        public PagingEntityJson<ObtainDriverJson> QueryDriversFromPlatform(int pageNum, int pageSize, bool certificate = true, String protocolType = null, String deviceType = null, String manufacturer = null, String keywords = null) {
            // Same retry loop and failure branches as QueryDevicesFromPlatform.
            int retry = 3;
            do {
                // 参数的请求
                var queryParameter = new RestParameter();
                // certificate is always sent as "1" or "0"; the other filters are sent only when
                // not null or empty.
                queryParameter.Add("certificate", certificate ? "1" : "0");
                if (!String.IsNullOrEmpty(protocolType)) {
                    queryParameter.Add(RestParamName.ProtolType, protocolType);
                }
                if (!String.IsNullOrEmpty(deviceType)) {
                    queryParameter.Add(RestParamName.DeviceType, deviceType);
                }
                if (!String.IsNullOrEmpty(manufacturer)) {
                    queryParameter.Add(RestParamName.Manufacturer, manufacturer);
                }
                if (!String.IsNullOrEmpty(keywords)) {
                    queryParameter.Add(RestParamName.Keyword, keywords);
                }

                var response = RestHelper.Get<PagingEntityJson<ObtainDriverJson>>(_client, _loginToken.accessToken,
                    EnumExtensions.GetStringValue(ResUriEnum.Drivers), queryParameter);
                if (response.IsResponseOk()) {
                    return response.Data;
                }
                if (response.Meta.Code == RestException.REST_ERR_RESP_TIMEOUT) {
                    retry--;
                } else if (response.Meta.Code == RestCode.HttpCode.Http_701) {
                    LoginTokenJson newLoginToken = this.RefreshPlatformToken();
                    this.UpdateToken(newLoginToken);
                } else if (response.Meta.Code == RestCode.LoginErrCode.Login_702) {
                    _userName = String.Empty;
                    throw new Exception("当前账号已失效或在异地登录，请重新登录!");
                } else {
                    throw new Exception(response.Meta.Message);
                }
            } while (retry > 0);

            throw new Exception("网络超时");
        }

        //从platform查询预览版驱动
        public DriverPreviewRespJson QueryDriverPreview(String driverId) {
            int retry = 3;
            do {
                // 参数的请求
                var queryParameter = new RestParameter();
                // The driver id is the only query parameter.
                queryParameter.Add(RestParamName.Id, driverId);
                var response = RestHelper.Get<DriverPreviewRespJson>(_client, _loginToken.accessToken,
                    EnumExtensions.GetStringValue(ResUriEnum.Preview), queryParameter);
                if (response.IsResponseOk()) {
                    return response.Data;
                }
                if (response.Meta.Code == RestException.REST_ERR_RESP_TIMEOUT) {
                    retry--;
                } else if (response.Meta.Code == RestCode.HttpCode.Http_701) {
                    LoginTokenJson newLoginToken = this.RefreshPlatformToken();
                    this.UpdateToken(newLoginToken);
                } else if (response.Meta.Code == RestCode.LoginErrCode.Login_702) {
                    _userName = String.Empty;
                    throw new Exception("当前账号已失效或在异地登录，请重新登录!");
                } else {
                    throw new Exception(response.Meta.Message);
                }
            } while (retry > 0);

            throw new Exception("网络超时");
        }

        // 下载文件
        public void DownloadDriverFile(String id, String localFilePath, String md5 = null) {
            // The body is either a platform JSON envelope or the raw file, so each reply is first
            // tried as an envelope.
            int retry = 3;
            do {
                var request = new RestRequest(EnumExtensions.GetStringValue(ResUriEnum.Files), Method.GET);
                request.AddHeader(RestCode.Authorization, _loginToken.accessToken);
                request.AddParameter(RestParamName.FileId, id);
                // DownloadData returns the whole body as bytes; a null result uses up a try.
                var response = _client.DownloadData(request);
                if (response == null) {
                    retry--;
                    continue;
                }
                var jsonContent = Encoding.UTF8.GetString(response);
                WebServiceResponse<object> respContent = null;
                try {
                    // A body that fails to deserialize is not an envelope, so it is taken as the
                    // file content.
                    respContent = JsonConvert.DeserializeObject<WebServiceResponse<Object>>(jsonContent);
                } catch (Exception) {
                    // 返回值会被Newtonsoft序列化失败，也写成文件。
                    response.SaveAs(localFilePath);
                    // With md5 given, the saved file's hash must equal it exactly, letter case
                    // included; on a mismatch the written file stays on disk and the method
                    // throws.
                    if (md5 != null) {
                        if (md5 == EncriptionHelper.CalculateMd5(localFilePath)) {
                            return;
                        }
                        throw new Exception("文件已损坏，请重新下载！");
                    }
                    return;

                }
                // A body with a meta block is handled as a platform reply: a nonzero code goes
                // through the usual timeout, refresh and logout branches.
                if (respContent != null && respContent.Meta != null) {
                    if (respContent.Meta.Code != 0) {
                        if (respContent.Meta.Code == RestException.REST_ERR_RESP_TIMEOUT) {
                            retry--;
                        } else if (respContent.Meta.Code == RestCode.HttpCode.Http_701) {
                            LoginTokenJson newLoginToken = this.RefreshPlatformToken();
                            this.UpdateToken(newLoginToken);
                        } else if (respContent.Meta.Code == RestCode.LoginErrCode.Login_702) {
                            _userName = String.Empty;
                            throw new Exception("当前账号已失效或在异地登录，请重新登录!");
                        } else {
                            throw new Exception(respContent.Meta.Message);
                        }
                    } else {
                        // A meta code of 0 that carries no file content uses up a try and repeats
                        // the request.
                        retry--;
                    }
                } else {
                    // 返回值不是平台应答（空内容、null或没有meta的JSON），也写成文件。
                    response.SaveAs(localFilePath);
                    // Same hash check as in the catch block, written as one condition; with md5
                    // null the file is accepted unchecked.
                    if (md5 != null && md5 != EncriptionHelper.CalculateMd5(localFilePath)) {
                        throw new Exception("文件已损坏，请重新下载！");
                    }
                    return;
                }
            } while (retry > 0);

            throw new Exception("网络超时");
        }
        #endregion

        #region 私有成员函数
        // 查询所有项目
        public List<ProjectJson> QueryAllProjects() {
            // Loads every project with the default page size of GetRestDataOfAllPages.
            return GetRestDataOfAllPages<ProjectJson>(EnumExtensions.GetStringValue(ResUriEnum.Project),
                new RestParameter());
        }

        // 查询设备列表
        public PagingEntityJson<DevJson> QueryDevices(long projectId, long? devTypeId, int onlineStatus, string keywords, int pageNum, int pageSize) {
            // 参数的请求
            RestParameter queryParameter = new RestParameter();
            // projectCategoryId is always sent; typeId only when devTypeId has a value, online
            // status only for 0 or 1, and keywords whenever not null, so an empty string is still
            // sent.
            queryParameter.Add("projectCategoryId", projectId.ToString());
            if (devTypeId != null)
                queryParameter.Add("typeId", devTypeId.Value.ToString());
            if (onlineStatus == 0 || onlineStatus == 1)
                queryParameter.Add(RestParamName.OnlineStatus, onlineStatus.ToString());
            if (keywords != null)
                queryParameter.Add(RestParamName.Keyword, keywords);

            return GetRestDataByPage<DevJson>(EnumExtensions.GetStringValue(ResUriEnum.Devices), queryParameter, pageNum,
                 pageSize);
        }

        // 查询设备类型
        public List<DevTypeJson> QueryAllDeviceTypes() {
            // One request without page parameters; only the data list is returned and the page
            // info is dropped.
            var devTypeJson = GetRestData<PagingEntityJson<DevTypeJson>>(EnumExtensions.GetStringValue(ResUriEnum.DeviceTypes),
                new RestParameter());
            return devTypeJson.data;
        }

        // 上传文件，返回文件id
        public long UploadFile(String filePath) {
            // Same try counting as UploadDriverFile, against the TransferFile path.
            int retry = 3;
            do {
                var request = new RestRequest(EnumExtensions.GetStringValue(ResUriEnum.TransferFile), Method.PUT);
                request.AddHeader(RestCode.Authorization, _loginToken.accessToken);
                request.AddFile(RestParamName.File, filePath);
                // The check code is upper-cased with the invariant culture, e.g. an MD5 of
                // "9e10..." is sent as "9E10...".
                request.AddParameter(RestParamName.FileCheckCode, EncriptionHelper.CalculateMd5(filePath).ToUpperInvariant());
                var response = _client.Execute<WebServiceResponse<UploadFileReponseJson>>(request);
                if (response.Data == null) {
                    retry--;
                    continue;
                }
                if (response.Data.Meta.Code == 0) {
                    // Only the numeric fileId of the response payload is returned.
                    return response.Data.Data.fileId;
                }
                if (response.Data.Meta.Code == RestCode.HttpCode.Http_701) {
                    LoginTokenJson newLoginToken = this.RefreshPlatformToken();
                    this.UpdateToken(newLoginToken);
                } else if (response.Data.Meta.Code == RestCode.LoginErrCode.Login_702) {
                    _userName = String.Empty;
                    throw new Exception("当前账号已失效或在异地登录，请重新登录!");
                } else {
                    throw new Exception(response.Data.Meta.Message);
                }
            } while (retry > 0);

            throw new Exception("网络超时");
        }

        // 提交配置
        public ConfigurationInfoJson CommitConfiguration(CommitConfigurationInfoJson info) {
            // Posts the revision with the shared retry loop of PostRestData.
            return PostRestData<CommitConfigurationInfoJson, ConfigurationInfoJson>(EnumExtensions.GetStringValue(ResUriEnum.ConfigurationRevisions), info);
        }

        // 主查询修改记录
        public PagingEntityJson<RevisionJson> QueryRevisions(long deviceId, int pageNum, int pageSize) {
            // 参数的请求
            RestParameter queryParameter = new RestParameter();
            // Filters revisions by device id; page parameters are added in GetRestDataByPage.
            queryParameter.Add(RestParamName.DeviceId, deviceId.ToString());

            return GetRestDataByPage<RevisionJson>(EnumExtensions.GetStringValue(ResUriEnum.ConfigurationRevisions), queryParameter, pageNum,
                 pageSize);
        }

        // 下载文件
        public void DownloadFile(String id, String localFilePath, String md5 = null) {
            int retry = 3;
            do {
                // Same flow as DownloadDriverFile against the TransferFile path, including saving
                // any body that is not a platform envelope.
                var request = new RestRequest(EnumExtensions.GetStringValue(ResUriEnum.TransferFile), Method.GET);
                request.AddHeader(RestCode.Authorization, _loginToken.accessToken);
                request.AddParameter(RestParamName.FileId, id);
                var response = _client.DownloadData(request);
                if (response == null) {
                    retry--;
                    continue;
                }
                var jsonContent = Encoding.UTF8.GetString(response);
                WebServiceResponse<object> respContent = null;
                try {
                    respContent = JsonConvert.DeserializeObject<WebServiceResponse<Object>>(jsonContent);
                } catch (Exception) {
                    // 返回值会被Newtonsoft序列化失败，也写成文件。
                    response.SaveAs(localFilePath);
                    if (md5 != null) {
                        if (md5 == EncriptionHelper.CalculateMd5(localFilePath)) {
                            return;
                        }
                        throw new Exception("文件已损坏，请重新下载！");
                    }
                    return;

                }
                if (respContent != null && respContent.Meta != null) {
                    if (respContent.Meta.Code != 0) {
                        if (respContent.Meta.Code == RestException.REST_ERR_RESP_TIMEOUT) {
                            retry--;
                        } else if (respContent.Meta.Code == RestCode.HttpCode.Http_701) {
                            LoginTokenJson newLoginToken = this.RefreshPlatformToken();
                            this.UpdateToken(newLoginToken);
                        } else if (respContent.Meta.Code == RestCode.LoginErrCode.Login_702) {
                            _userName = String.Empty;
                            throw new Exception("当前账号已失效或在异地登录，请重新登录!");
                        } else {
                            throw new Exception(respContent.Meta.Message);
                        }
                    } else {
                        retry--;
                    }
                } else {
                    // 返回值不是平台应答（空内容、null或没有meta的JSON），也写成文件。
                    response.SaveAs(localFilePath);
                    if (md5 != null && md5 != EncriptionHelper.CalculateMd5(localFilePath)) {
                        throw new Exception("文件已损坏，请重新下载！");
                    }
                    return;
                }
            } while (retry > 0);

            throw new Exception("网络超时");
        }

        // 主查询协议列表
        public PagingEntityJson<ProtocolJson> QueryProtocols(String devType, String devVersion, String keywords, int pageNum, int pageSize) {
            // 参数的请求
            RestParameter queryParameter = new RestParameter();
            // The compatible-device filter is always added, even when devType is null; keywords go
            // into the Name parameter only when not null.
            queryParameter.Add(RestParamName.CompatilbeDevice, devType);
            if (keywords != null)
                queryParameter.Add(RestParamName.Name, keywords);

            return GetRestDataByPage<ProtocolJson>(EnumExtensions.GetStringValue(ResUriEnum.Protocols), queryParameter, pageNum,
                 pageSize);
        }

        public MqttServerJson QueryMqttServerInfo() {
            // No query parameters; the reply data is deserialized straight into MqttServerJson.
            RestParameter queryParameter = new RestParameter();
            return GetRestData<MqttServerJson>(EnumExtensions.GetStringValue(ResUriEnum.MqttServer), queryParameter);
        }

        // 获取MqttClientId
        public MqttClientIdJson QueryMqttClientId(String devClientId) {
            RestParameter queryParameter = new RestParameter();
            // The device's own client id is sent as the lookup key.
            queryParameter.Add(RestParamName.DevclientId, devClientId);
            return GetRestData<MqttClientIdJson>(EnumExtensions.GetStringValue(ResUriEnum.MqttClientId), queryParameter);
        }

        // 续费clientId
        public void RenewMqttClientId(String clientId) {
            RestParameter queryParameter = new RestParameter();
            // The connection duration is always sent as "1".
            queryParameter.Add(RestParamName.ConnectDuration, "1");
            // With clientId "abc" the request goes to "api/sec/v1/connections/abc".
            var url = string.Format("{0}/{1}", EnumExtensions.GetStringValue(ResUriEnum.MqttClientIdRenewal), clientId);
            Put(url, queryParameter);
        }

        // 释放MqttClientId
        public void FreeMqttClientId(String clientId) {
            RestParameter queryParameter = new RestParameter();
            // Deletes under the same path that QueryMqttClientId reads from, with the client id
            // appended.
            var url = string.Format("{0}/{1}", EnumExtensions.GetStringValue(ResUriEnum.MqttClientId), clientId);
            Delete(url, queryParameter);
        }

        // 无数据库 HTTP执行公共函数集

        private PagingEntityJson<T> GetRestDataByPage<T>(String url, RestParameter parameter, int pageNum, int pageSize, int retryTimes = 3) where T : new() {
            // 分页查询
            parameter.Add(RestParamName.PageNo, pageNum.ToString());
            // Page number and page size are added after the caller's filters, then the request
            // shares GetRestData's retry loop.
            parameter.Add(RestParamName.PageSize, pageSize.ToString());
            return GetRestData<PagingEntityJson<T>>(url, parameter, retryTimes);
        }

        /// <summary>
        /// Reads page 1 to learn totalCount, then requests pages 2 through pageCount with the same
        /// size and appends each data list in order.
        /// </summary>
        private List<T> GetRestDataOfAllPages<T>(String url, RestParameter parameter, int queryPageSize = RestCode.ListSize.Size_30,
            int retryTimes = 3) where T : new() {
            // 分页查询
            PagingEntityJson<T> queryResult = GetRestDataByPage<T>(url, parameter, RestCode.StartPageNum.Num_1, queryPageSize, retryTimes);

            // 计算页码
            int pageCount = (queryResult.pageInfo.totalCount % queryPageSize == 0)
                ? queryResult.pageInfo.totalCount / queryPageSize
                : (queryResult.pageInfo.totalCount / queryPageSize + 1);

            // Starts from page 1's data so the loop begins at page 2.
            List<T> allData = new List<T>(queryResult.data);
            for (var i = 2; i <= pageCount; i++) {
                var list = GetRestDataByPage<T>(url, parameter, i, queryPageSize, retryTimes);
                allData.AddRange(list.data);
            }

            return allData;
        }

        /// <summary>
        /// retryTimes counts only timeouts; an Http_701 refresh repeats the request without
        /// lowering it, and every other failure throws at once.
        /// </summary>
        private T GetRestData<T>(String url, RestParameter parameter, int retryTimes = 3) where T : new() {
            do {
                // Reads the access token on each pass, so a refresh made in the previous pass is
                // used here.
                var response = RestHelper.Get<T>(_client, _loginToken.accessToken, url, parameter);
                if (response.IsResponseOk()) {
                    return response.Data;
                }
                if (response.Meta.Code == RestException.REST_ERR_RESP_TIMEOUT) {
                    retryTimes--;
                } else if (response.Meta.Code == RestCode.HttpCode.Http_701) {
                    LoginTokenJson newLoginToken = this.RefreshPlatformToken();
                    this.UpdateToken(newLoginToken);
                } else if (response.Meta.Code == RestCode.LoginErrCode.Login_702) {
                    _userName = String.Empty;
                    throw new Exception("当前账号已失效或在异地登录，请重新登录!");
                } else {
                    throw new Exception(response.Meta.Message);
                }
            } while (retryTimes > 0);

            throw new Exception("网络超时");
        }

        /// <summary>
        /// Same branches as GetRestData for a POST with data as the JSON body and T2 as the reply
        /// type.
        /// </summary>
        private T2 PostRestData<T1, T2>(String url, T1 data) where T2 : new() {
            int retry = 3;
            do {
                var response = RestHelper.Post<T2, T1>(_client, _loginToken.accessToken, url, data);
                if (response.IsResponseOk()) {
                    return response.Data;
                }
                if (response.Meta.Code == RestException.REST_ERR_RESP_TIMEOUT) {
                    retry--;
                } else if (response.Meta.Code == RestCode.HttpCode.Http_701) {
                    LoginTokenJson newLoginToken = RefreshPlatformToken();
                    UpdateToken(newLoginToken);
                } else if (response.Meta.Code == RestCode.LoginErrCode.Login_702) {
                    _userName = String.Empty;
                    throw new Exception("当前账号已失效或在异地登录，请重新登录!");
                } else {
                    throw new Exception(response.Meta.Message);
                }

            } while (retry > 0);

            throw new Exception("网络超时");
        }
        /// <summary>
        /// Success returns nothing and the reply body is discarded; failures follow GetRestData's
        /// branches.
        /// </summary>
        private void Delete(String url, RestParameter parameter, int retryTimes = 3) {
            do {
                var response = RestHelper.Delete<Object>(_client, _loginToken.accessToken, url, parameter);
                if (response.IsResponseOk()) {
                    return;
                }
                if (response.Meta.Code == RestException.REST_ERR_RESP_TIMEOUT) {
                    retryTimes--;
                } else if (response.Meta.Code == RestCode.HttpCode.Http_701) {
                    LoginTokenJson newLoginToken = this.RefreshPlatformToken();
                    this.UpdateToken(newLoginToken);
                } else if (response.Meta.Code == RestCode.LoginErrCode.Login_702) {
                    _userName = String.Empty;
                    throw new Exception("当前账号已失效或在异地登录，请重新登录!");
                } else {
                    throw new Exception(response.Meta.Message);
                }
            } while (retryTimes > 0);

            throw new Exception("网络超时");
        }

        /// <summary>
        /// Same as Delete but sends PUT, with the parameters passed through to RestHelper.Put.
        /// </summary>
        private void Put(String url, RestParameter parameter, int retryTimes = 3) {
            do {
                var response = RestHelper.Put<Object>(_client, _loginToken.accessToken, url, parameter);
                if (response.IsResponseOk()) {
                    return;
                }
                if (response.Meta.Code == RestException.REST_ERR_RESP_TIMEOUT) {
                    retryTimes--;
                } else if (response.Meta.Code == RestCode.HttpCode.Http_701) {
                    LoginTokenJson newLoginToken = this.RefreshPlatformToken();
                    this.UpdateToken(newLoginToken);
                } else if (response.Meta.Code == RestCode.LoginErrCode.Login_702) {
                    _userName = String.Empty;
                    throw new Exception("当前账号已失效或在异地登录，请重新登录!");
                } else {
                    throw new Exception(response.Meta.Message);
                }
            } while (retryTimes > 0);

            throw new Exception("网络超时");
        }

        /// <summary>
        /// Copies both fields into the existing token object instead of storing loginToken itself.
        /// </summary>
        private void UpdateToken(LoginTokenJson loginToken) {
            _loginToken.accessToken = loginToken.accessToken;
            _loginToken.refreshToken = loginToken.refreshToken;
        }
        /// <summary>
        /// Sends the stored refresh token by PUT with an empty access token; only Login_701 becomes
        /// an exception, and any other reply returns its Data, which callers copy into the stored
        /// token.
        /// </summary>
        private LoginTokenJson RefreshPlatformToken() {
            var restRefreshToken = new RefreshTokenJson();
            restRefreshToken.refreshToken = _loginToken.refreshToken;
            WebServiceResponse<LoginTokenJson> refreshResponse = RestHelper.Put<LoginTokenJson, RefreshTokenJson>(_client, "", EnumExtensions.GetStringValue(ResUriEnum.RefreshToken), restRefreshToken);
            if (refreshResponse.Meta.Code == RestCode.LoginErrCode.Login_701) {
                throw new Exception("当前登录认证已过期，请退出并重新登录");
            }
            return refreshResponse.Data;
        }

        private T Execute<T>(RestRequest request) where T : new() {
            var response = _client.Execute<T>(request);
            if (response.ErrorException != null) {
                // 返回500后再次尝试时进入，显示“请求被取消”
                throw response.ErrorException;
            }
            if (response.StatusCode != HttpStatusCode.OK) {
                throw new Exception(response.StatusDescription);
            }
            return response.Data;
        }
        #endregion
    }
}
