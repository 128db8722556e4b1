namespace GARDERA.DRALAVIA.DLT645Config {
    /// <summary>
    /// 端口类型数据
    /// </summary>
    public enum CommTypeEnum {
        /// <summary>
        /// 串口
        /// </summary>
        Serial,
        /// <summary>
        /// TcpClient
        /// </summary>
        TcpClient
    }
}
