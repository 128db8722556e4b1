/*
 * Downloads a named file over HTTP with Basic authentication into a local temp folder. It tries a
 * primary server, an optional backup of it, and a second server. The paths live in static fields
 * set by the constructors, so constructing any instance changes the servers that every later
 * Download call uses. When a download succeeds from the backup or the second server, Download
 * swaps that path into the primary slot, so the next call tries the server that last worked first.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Windows;
using ExtensionService.ExtensionsException;

namespace ExtensionService.Physical
{
    public class PhysicalIO
    {
        private const string _username = "<username>";
        private const string _password = "<password>";
        /// <summary>
        /// This is the number of rounds. Each round makes up to three requests, so a file that
        /// keeps failing costs at most six requests of up to 6000 ms each.
        /// </summary>
        private const int _tryDownloadTimes = 2; 
        private const int _timeOut = 6000;

		private static string _firstSeverPath;
        private static string _firstSeverPathBak;
		private static string _secondSeverPath;
        private static string _tmpLocalPath;

		private static void SwapSeverPath()
		{
			string temp = _firstSeverPath;
			_firstSeverPath = _secondSeverPath;
			_secondSeverPath = temp;
		}
        private static void SwapWanSeverPath()
        {
            string temp = _firstSeverPath;
            _firstSeverPath = _firstSeverPathBak;
            _firstSeverPathBak = temp;
        }
        public PhysicalIO(string severPath1, string severPath2, string tmpLocalPath)
		{
			_firstSeverPath = severPath1;
			_secondSeverPath = severPath2;
			_tmpLocalPath = tmpLocalPath;
        }
        public PhysicalIO(string severPath1, string serverPath1Bak,string severPath2, string tmpLocalPath)
        {
            _firstSeverPath = severPath1;
            _firstSeverPathBak = serverPath1Bak;
            _secondSeverPath = severPath2;
            _tmpLocalPath = tmpLocalPath;
        }
		/// <summary>
		/// Returns false instead of throwing on any failure, including a timeout or an HTTP error
		/// status, which lets Download move on to the next server. FileMode.Create overwrites an
		/// earlier file of the same name.
		/// </summary>
		public static bool HttpDownloadFile(string url, string fullFileName,int timeOut)
		{
			try
			{
				HttpWebRequest req = WebRequest.Create(url) as HttpWebRequest;
				string Authorization = _username + ":" + _password;
				byte[] bytes = Encoding.Default.GetBytes(Authorization);
				String credentials = "Basic " + Convert.ToBase64String(bytes);
				req.Headers.Add(HttpRequestHeader.Authorization, credentials);
				req.Timeout = timeOut;
				using (HttpWebResponse resp = req.GetResponse() as HttpWebResponse)
				using (Stream st = resp.GetResponseStream())
				using (Stream so = new FileStream(fullFileName, FileMode.Create))
				{
					byte[] by = new byte[1024];
					// Copies in 1024-byte chunks until Read returns 0 at the end of the response
					// stream.
					int osize = st.Read(by, 0, (int)by.Length);
					while (osize > 0)
					{
						so.Write(by, 0, osize);
						osize = st.Read(by, 0, (int)by.Length);
					}
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

        public static string Download(string remotefileName)
        {
            if (_firstSeverPath == string.Empty || _secondSeverPath == string.Empty || remotefileName == string.Empty)
            {
                throw new ExtensionException(ExceptionType.kServerPathFileEmpty, "");
            }
            string firstDownloadPath = System.IO.Path.Combine(_firstSeverPath, remotefileName);
            string secondDownloadPath = System.IO.Path.Combine(_secondSeverPath, remotefileName);
            string firstServerWanPath = string.IsNullOrEmpty(_firstSeverPathBak) ? string.Empty : System.IO.Path.Combine(_firstSeverPathBak,remotefileName);
            string localname = System.IO.Path.GetFileName(firstDownloadPath);
            string localFilename = System.IO.Path.Combine(_tmpLocalPath, localname);
            int i;
            for (i = 0; i < _tryDownloadTimes; i++)
            {
                if (HttpDownloadFile(firstDownloadPath, localFilename,_timeOut))
                {
                    break;
                }             
                if (firstServerWanPath != string.Empty && HttpDownloadFile(firstServerWanPath, localFilename, _timeOut))
                {
                    SwapWanSeverPath();
                    break;
                }
                if (HttpDownloadFile(secondDownloadPath, localFilename, _timeOut))
                {
                    SwapSeverPath();
                    break;
                }
            }
            // i stays below _tryDownloadTimes only if a break ran, meaning one of the requests
            // succeeded.
            if (i < _tryDownloadTimes)
            {
                return localFilename;
            }
            else
            {
                throw new ExtensionException(ExceptionType.kDownloadFileFail, "");
            }
        }
    }
}
