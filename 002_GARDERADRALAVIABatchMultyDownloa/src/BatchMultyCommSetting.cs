/*
 * Holds the settings for a batch download: retry, wait and parallelism limits for writing
 * parameters, plus what an MQTT client needs to reach its broker (address, topic prefix, client
 * ID, credentials, SSL and timeouts). The constructor gives defaults to everything except Ip, Port
 * and DevType, which stay null or zero until the caller sets them.
 */
using System;

namespace GARDERA.DRALAVIA.BatchMultyDownload
{
    public class BatchMultyCommSetting
    {
        #region Batch Download Access
        public int SingleParamMaxRetryNum { get; set; }
        /// <summary>
        /// 毫秒
        /// </summary>
        public int IntervalAfterParamFailed { get; set; }
        public int MaxDegreeOfParallelism { get; set; }

        #endregion 

        #region Mqtt350 Communication Client

        public string Ip { get; set; }

        public ushort Port { get; set; }
        public string DevType { get; set; }

        /// <summary>
        /// Topic前缀
        /// </summary>
        public string TopicPrefix { get; set; }

        /// <summary>
        /// MQTT软件客户端ID
        /// </summary>
        public string SoftwareClientId { get; set; }

        /// <summary>
        /// MQTT代理(Borker)用户名
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// MQTT代理(Borker)用户密码
        /// </summary>
        public string Password { get; set; }

        public bool SslEnabled { get; set; }
        /// <summary>
        /// 毫秒
        /// </summary>
        public int ConnectionTimeout { get; set; }

        public int PublishTimeout { get; set; }

        public int ReceiveTimeout { get; set; }

        public int KeepAlivePeriod { get; set; }
        #endregion
        public BatchMultyCommSetting()
        {
            SingleParamMaxRetryNum = 4;
            // 10000 ms, so a failed parameter waits 10 seconds before its next try; up to 4 tries
            // are allowed by the line above.
            IntervalAfterParamFailed = 10000;
            TopicPrefix = "PMC-EasyConfig";
            // Each new instance gets a fresh random GUID as its client ID unless one is assigned
            // later.
            SoftwareClientId = Guid.NewGuid().ToString();
            UserName = "EasyConfig";
            Password = "<mqtt-password>";
            SslEnabled = true;
            // ConnectionTimeout is documented in milliseconds, so this default is 30 seconds.
            ConnectionTimeout = 30000;
            PublishTimeout = 10000;
            ReceiveTimeout = 10000;
            // Default upper bound of 50 concurrent operations.
            MaxDegreeOfParallelism = 50;
            KeepAlivePeriod = 30000;
        }

    }
}
