/*
 * Writes a new communication address to the device over DLT645. The base class runs the link
 * check, then Broadcast opens a comm service from the parameter's settings and sends
 * param.CommAddress, stopping the service in finally even when the write throws.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 设置通讯地址
    /// </summary>
    public class WriteCommAddress645Service : DLT645BroadcatingServiceBase<DLT645CommAddressParam>
    {
        #region override methods

        /// <summary>
        /// 设置通讯地址
        /// </summary>
        /// <param name="param">广播参数</param>
        protected override void Broadcast(DLT645CommAddressParam param)
        {
            #pragma warning disable
            CommService comService = CommService.BuildCommService(param.CommSettings, "DLT645"); 
            #pragma warning restore 0618
            try
            {
                comService.Start(2000);
                comService.DLT645CommService.WriteCommAddress(param.CommAddress);
            }
            finally
            {
                comService.Stop();
            }
        }
        #endregion
    }

}
