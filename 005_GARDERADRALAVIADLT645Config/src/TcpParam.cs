/*
 * Holds a host name and TCP port pair.
 */
namespace GARDERA.DRALAVIA.DLT645Config
{
    /// <summary>
    /// Tcp参数
    /// </summary>
    public class TcpParam
    {
        /// <summary>
        /// IP地址
        /// </summary>
        public string HostName { get; set; }

        /// <summary>
        /// 端口号
        /// </summary>
        public int TcpPort { get; set; }

        /// <summary>
        /// Leaves HostName null and TcpPort 0.
        /// </summary>
        public TcpParam()
        {
        }

        public TcpParam(string hostName, int tcpPort)
        {
            HostName = hostName;
            TcpPort = tcpPort;
        }
    }

}
