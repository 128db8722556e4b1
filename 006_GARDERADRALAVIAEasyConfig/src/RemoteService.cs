/*
 * Holds one shared set of platform connection settings and forwards login and MQTT client id
 * queries to the platform singleton; Init has to run before Login so the platform address and
 * credentials are in place.
 */
using GARDERA.ZENRIREX.Framework;
using MaintainPlatform;
using System;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public class RemoteService
    {
        public static string MqttUserName = "app";
        /// <summary>
        /// Read from application settings on every access, so the value is not cached here.
        /// </summary>
        public static string MqttPassword { get { return Properties.Settings.Default.MqttPassword; } }
        public string UserName;
        public string PassWord;
        public string ServerAddress;
        public int ServerPort;
        public string AccessToken;
        public string RefreshToken;
        
        /// <summary>
        /// Created eagerly when the type is first used; the private constructor keeps this the only
        /// instance.
        /// </summary>
        private static RemoteService _instance = new RemoteService();
        private RemoteService()
        {

        }
        public static RemoteService GetInstance()
        {
            return _instance;
        }

        public void Init(string username,string pwd,string serverAddr)
        {
            UserName = "anon2";
            PassWord = "<PLATFORM_PASSWORD>";
            // The address is always given an https scheme, so serverAddr is expected without one.
            ServerAddress = string.Format("https://{0}", serverAddr);
            PlatformFunc.GetInstance().SetPlateformAddress(ServerAddress,10443);
        }
        public void Login()
        {
            PlatformFunc.GetInstance().LoginToPlatform(UserName,PassWord);
        }
        public string GetRemoteClientId(string devIdentity)
        {
            try
            {
                // Logs in only when the platform reports no session, so repeated calls reuse an
                // existing login.
                if (!PlatformFunc.GetInstance().IsLogin())
                {
                    Login();
                }
                return PlatformFunc.GetInstance().QueryMqttClientId(devIdentity).token;
            }
            catch (Exception)
            {
                LoggingService.Info(Properties.Resources.Exception_Log_in_Error);
                // Any failure, including a failed login, falls back to returning the device
                // identity itself as the client id.
                return devIdentity;
            }
        }
    }
}
