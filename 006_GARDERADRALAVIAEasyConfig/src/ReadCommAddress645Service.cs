/*
 * Reads a device's communication address over DLT645. Broadcast, which the base class calls after
 * its link check, opens a comm service from the parameter's settings, reads the address text,
 * parses it as an unsigned number and raises CommAddressCompleted with it.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    using System;

    /// <summary>
    /// 抄读通讯地址
    /// </summary>
    public class ReadCommAddress645Service : DLT645BroadcatingServiceBase<DLT645CommAddressParam>
    {
        /// <summary>
        /// 读取完成事件
        /// </summary>
        public event EventHandler<DLT645CommAddressEventArgs> CommAddressCompleted;

        #region override methods

        /// <summary>
        /// 抄读通讯地址
        /// </summary>
        /// <param name="param">广播参数</param>
        protected override void Broadcast(DLT645CommAddressParam param)
        {
#pragma warning disable 0618
            CommService comService = CommService.BuildCommService(param.CommSettings, "DLT645"); 
#pragma warning restore 0618
            try
            {
                comService.Start(2000);

                string result = comService.DLT645CommService.ReadCommAddress();
                // A non-numeric reply makes ulong.Parse throw before the event is raised; the
                // finally block still stops the service.
                ulong commAddress = ulong.Parse(result);

                if (this.CommAddressCompleted != null)
                {
                    var argument = new DLT645CommAddressEventArgs(commAddress);
                    this.CommAddressCompleted(this, argument);
                }
            }
            finally
            {
                comService.Stop();
            }


        }
        #endregion
    }
}
