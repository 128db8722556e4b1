// Stand-in for the extension update server (the real one cannot be had): an HttpListener on
// 127.0.0.1 that serves the files of one folder (Config.xml and the .ext packages it lists) under
// /Extensions/, to requests carrying the Basic authentication that ExtensionService's PhysicalIO sends.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace ExtensionServer
{
    public class UpdateServer : IDisposable
    {
        private readonly string _folder;
        private readonly string _credentials;
        private HttpListener _listener;
        private Thread _thread;

        /// <param name="folder">the folder whose files are served</param>
        /// <param name="userName">the Basic authentication user name a request must carry</param>
        /// <param name="password">its password</param>
        public UpdateServer(string folder, string userName, string password)
        {
            _folder = folder;
            _credentials = userName + ":" + password;
        }

        public int Port { get; private set; }

        /// <summary>The URL the client's server-path settings name: "http://127.0.0.1:port/Extensions/".</summary>
        public string BaseUrl
        {
            get { return string.Format("http://127.0.0.1:{0}/Extensions/", Port); }
        }

        public void Start(int port)
        {
            Port = port;
            _listener = new HttpListener();
            _listener.Prefixes.Add(BaseUrl);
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
            HttpListener listener = _listener;
            while (listener != null && listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                try
                {
                    Answer(context);
                }
                catch (Exception)
                {
                }
                finally
                {
                    context.Response.Close();
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            if (!IsAuthorized(context.Request.Headers["Authorization"]))
            {
                response.StatusCode = 401;
                response.AddHeader("WWW-Authenticate", "Basic realm=\"Extensions\"");
                return;
            }

            // Only files directly in the folder are served, whatever the request path names.
            string name = Path.GetFileName(Uri.UnescapeDataString(context.Request.Url.AbsolutePath));
            string file = Path.Combine(_folder, name);
            if (string.IsNullOrEmpty(name) || !File.Exists(file))
            {
                response.StatusCode = 404;
                return;
            }

            byte[] content = File.ReadAllBytes(file);
            response.StatusCode = 200;
            response.ContentType = name.EndsWith(".xml", StringComparison.OrdinalIgnoreCase) ? "text/xml" : "application/octet-stream";
            response.ContentLength64 = content.Length;
            response.OutputStream.Write(content, 0, content.Length);
        }

        private bool IsAuthorized(string header)
        {
            const string scheme = "Basic ";
            if (header == null || !header.StartsWith(scheme, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            try
            {
                string decoded = Encoding.Default.GetString(Convert.FromBase64String(header.Substring(scheme.Length).Trim()));
                return decoded == _credentials;
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }
}
