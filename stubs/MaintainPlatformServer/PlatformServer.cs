// Stand-in for the maintenance platform's REST server (the real one cannot be had): an HttpListener
// on 127.0.0.1 answering the paths MaintainPlatform.PlatformFunc uses for login, token refresh,
// logout, MQTT client ids and file transfer. Answers are computed from the requests; replies use
// the platform envelope {"meta":{"code","message"},"data"}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MaintainPlatformServer
{
    public class PlatformServer : IDisposable
    {
        public const int CodeOk = 0;
        public const int CodeTokenExpired = 701;
        public const int CodeAccountInvalid = 702;
        public const int CodeBadCredential = 703;
        public const int CodeNotFound = 704;
        public const int CodeBadRequest = 705;

        private readonly Dictionary<string, string> _accounts;
        private readonly Dictionary<string, string> _accessTokens = new Dictionary<string, string>();
        private readonly Dictionary<string, string> _refreshTokens = new Dictionary<string, string>();
        private readonly Dictionary<string, DateTime> _clientIds = new Dictionary<string, DateTime>();
        private readonly Dictionary<long, byte[]> _files = new Dictionary<long, byte[]>();
        private readonly object _locker = new object();
        private HttpListener _listener;
        private Thread _thread;
        private long _lastFileId;

        /// <param name="accounts">user name to plain password</param>
        public PlatformServer(IDictionary<string, string> accounts)
        {
            _accounts = new Dictionary<string, string>(accounts);
        }

        /// <summary>"http://127.0.0.1"; the port is <see cref="Port"/>.</summary>
        public string Address
        {
            get { return "http://127.0.0.1"; }
        }

        public int Port { get; private set; }

        /// <summary>Listens on a free port of 127.0.0.1.</summary>
        public void Start()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _listener = new HttpListener();
            _listener.Prefixes.Add(string.Format("{0}:{1}/", Address, Port));
            _listener.Start();
            _thread = new Thread(Serve) { IsBackground = true };
            _thread.Start();
        }

        public void Dispose()
        {
            if (_listener != null)
            {
                _listener.Close();
                _listener = null;
            }
        }

        private void Serve()
        {
            while (_listener != null && _listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    lock (_locker)
                    {
                        Handle(context);
                    }
                }
                catch (Exception ex)
                {
                    Reply(context, CodeBadRequest, ex.Message, null);
                }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var path = request.Url.AbsolutePath.Trim('/');
            var method = request.HttpMethod;
            if (method == "POST" && path == "api/sec/v1/login")
            {
                Login(context, ReadJson(request));
                return;
            }
            if (method == "PUT" && path == "api/sec/v1/token")
            {
                Refresh(context, ReadJson(request));
                return;
            }
            // Every other path needs a live access token in the Authorization header.
            var token = request.Headers["Authorization"];
            if (string.IsNullOrEmpty(token) || !_accessTokens.ContainsKey(token))
            {
                Reply(context, CodeTokenExpired, "token expired", null);
                return;
            }
            if (method == "POST" && path == "api/sec/v1/logout")
            {
                _refreshTokens.Remove(_refreshTokens.First(p => p.Value == _accessTokens[token]).Key);
                _accessTokens.Remove(token);
                Reply(context, CodeOk, "ok", null);
            }
            else if (method == "GET" && path == "api/sec/v1/connections/tokens")
            {
                QueryClientId(context, request.QueryString["devClientId"]);
            }
            else if (method == "PUT" && path.StartsWith("api/sec/v1/connections/"))
            {
                RenewClientId(context, path.Substring("api/sec/v1/connections/".Length), ReadForm(request));
            }
            else if (method == "DELETE" && path.StartsWith("api/sec/v1/connections/tokens/"))
            {
                var clientId = path.Substring("api/sec/v1/connections/tokens/".Length);
                if (_clientIds.Remove(clientId))
                {
                    Reply(context, CodeOk, "ok", null);
                }
                else
                {
                    Reply(context, CodeNotFound, "unknown client id " + clientId, null);
                }
            }
            else if (method == "PUT" && path == "api/misc/v1/files")
            {
                Upload(context);
            }
            else if (method == "GET" && path == "api/misc/v1/files")
            {
                Download(context, request.QueryString["fileId"]);
            }
            else
            {
                Reply(context, CodeNotFound, method + " " + path + " is not served", null);
            }
        }

        /// <summary>
        /// The client sends base64(user name) and base64(hex SHA-256 of the password).
        /// </summary>
        private void Login(HttpListenerContext context, JObject body)
        {
            var name = FromBase64((string)body["username"]);
            string password;
            if (name == null || !_accounts.TryGetValue(name, out password)
                || (string)body["password"] != Convert.ToBase64String(Encoding.UTF8.GetBytes(Sha256Hex(password))))
            {
                Reply(context, CodeBadCredential, "wrong user name or password", null);
                return;
            }
            Reply(context, CodeOk, "ok", IssueTokens(name));
        }

        private void Refresh(HttpListenerContext context, JObject body)
        {
            var refreshToken = (string)body["refreshToken"];
            string oldAccessToken;
            if (refreshToken == null || !_refreshTokens.TryGetValue(refreshToken, out oldAccessToken))
            {
                Reply(context, CodeTokenExpired, "refresh token expired", null);
                return;
            }
            var name = _accessTokens[oldAccessToken];
            _refreshTokens.Remove(refreshToken);
            _accessTokens.Remove(oldAccessToken);
            Reply(context, CodeOk, "ok", IssueTokens(name));
        }

        private object IssueTokens(string name)
        {
            var accessToken = Guid.NewGuid().ToString("N");
            var refreshToken = Guid.NewGuid().ToString("N");
            _accessTokens[accessToken] = name;
            _refreshTokens[refreshToken] = accessToken;
            return new { accessToken, refreshToken };
        }

        /// <summary>
        /// A client id is the device's id with a serial; it is leased for one hour.
        /// </summary>
        private void QueryClientId(HttpListenerContext context, string devClientId)
        {
            if (string.IsNullOrEmpty(devClientId))
            {
                Reply(context, CodeBadRequest, "devClientId is missing", null);
                return;
            }
            var serial = 1;
            while (_clientIds.ContainsKey(devClientId + "_" + serial))
            {
                serial++;
            }
            var clientId = devClientId + "_" + serial;
            _clientIds[clientId] = DateTime.UtcNow.AddHours(1);
            Reply(context, CodeOk, "ok", new { token = clientId });
        }

        private void RenewClientId(HttpListenerContext context, string clientId, IDictionary<string, string> form)
        {
            string durationText;
            int hours;
            if (!form.TryGetValue("connectDuration", out durationText) || !int.TryParse(durationText, out hours) || hours <= 0)
            {
                Reply(context, CodeBadRequest, "connectDuration is missing or invalid", null);
                return;
            }
            if (!_clientIds.ContainsKey(clientId))
            {
                Reply(context, CodeNotFound, "unknown client id " + clientId, null);
                return;
            }
            _clientIds[clientId] = _clientIds[clientId].AddHours(hours);
            Reply(context, CodeOk, "ok", null);
        }

        /// <summary>Stores the multipart "file" part when its MD5 equals the "fileCheckCode" field.</summary>
        private void Upload(HttpListenerContext context)
        {
            var parts = ReadMultipart(context.Request);
            byte[] file, checkCode;
            if (!parts.TryGetValue("file", out file) || !parts.TryGetValue("fileCheckCode", out checkCode))
            {
                Reply(context, CodeBadRequest, "file or fileCheckCode is missing", null);
                return;
            }
            string md5;
            using (var hash = MD5.Create())
            {
                md5 = BitConverter.ToString(hash.ComputeHash(file)).Replace("-", "");
            }
            if (!md5.Equals(Encoding.UTF8.GetString(checkCode), StringComparison.OrdinalIgnoreCase))
            {
                Reply(context, CodeBadRequest, "file check code does not match", null);
                return;
            }
            var fileId = ++_lastFileId;
            _files[fileId] = file;
            Reply(context, CodeOk, "ok", new { fileId });
        }

        private void Download(HttpListenerContext context, string fileIdText)
        {
            long fileId;
            byte[] file;
            if (!long.TryParse(fileIdText, out fileId) || !_files.TryGetValue(fileId, out file))
            {
                Reply(context, CodeNotFound, "unknown file " + fileIdText, null);
                return;
            }
            context.Response.ContentType = "application/octet-stream";
            context.Response.ContentLength64 = file.Length;
            context.Response.OutputStream.Write(file, 0, file.Length);
            context.Response.Close();
        }

        private static void Reply(HttpListenerContext context, int code, string message, object data)
        {
            var json = JsonConvert.SerializeObject(new { meta = new { code, message }, data });
            var bytes = Encoding.UTF8.GetBytes(json);
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static byte[] ReadBody(HttpListenerRequest request)
        {
            using (var memory = new MemoryStream())
            {
                request.InputStream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        private static JObject ReadJson(HttpListenerRequest request)
        {
            return JObject.Parse(Encoding.UTF8.GetString(ReadBody(request)));
        }

        private static IDictionary<string, string> ReadForm(HttpListenerRequest request)
        {
            var form = new Dictionary<string, string>();
            foreach (var pair in Encoding.UTF8.GetString(ReadBody(request)).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var at = pair.IndexOf('=');
                form[Uri.UnescapeDataString(at < 0 ? pair : pair.Substring(0, at))] =
                    at < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(at + 1).Replace('+', ' '));
            }
            return form;
        }

        /// <summary>Part name to content of a multipart/form-data body.</summary>
        private static IDictionary<string, byte[]> ReadMultipart(HttpListenerRequest request)
        {
            var parts = new Dictionary<string, byte[]>();
            var contentType = request.ContentType ?? string.Empty;
            var at = contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (at < 0)
            {
                return parts;
            }
            var boundary = Encoding.ASCII.GetBytes("--" + contentType.Substring(at + 9).Trim('"'));
            var body = ReadBody(request);
            var start = IndexOf(body, boundary, 0);
            while (start >= 0)
            {
                var headerStart = start + boundary.Length + 2;
                var headerEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), headerStart);
                var next = IndexOf(body, boundary, headerStart);
                if (headerEnd < 0 || next < 0)
                {
                    break;
                }
                var headers = Encoding.UTF8.GetString(body, headerStart, headerEnd - headerStart);
                var nameAt = headers.IndexOf("name=\"", StringComparison.OrdinalIgnoreCase);
                if (nameAt >= 0)
                {
                    var name = headers.Substring(nameAt + 6, headers.IndexOf('"', nameAt + 6) - nameAt - 6);
                    var contentStart = headerEnd + 4;
                    var content = new byte[next - 2 - contentStart];
                    Array.Copy(body, contentStart, content, 0, content.Length);
                    parts[name] = content;
                }
                start = next;
            }
            return parts;
        }

        private static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (var i = from; i <= data.Length - pattern.Length; i++)
            {
                var j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j])
                {
                    j++;
                }
                if (j == pattern.Length)
                {
                    return i;
                }
            }
            return -1;
        }

        private static string FromBase64(string text)
        {
            try
            {
                return Encoding.UTF8.GetString(Convert.FromBase64String(text ?? string.Empty));
            }
            catch (FormatException)
            {
                return null;
            }
        }

        private static string Sha256Hex(string text)
        {
            using (var hash = SHA256.Create())
            {
                return string.Concat(hash.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
            }
        }
    }
}
