using System.Threading;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 取消状态接口
    /// 该接口只应该由CancellationTokenSource的使用者消除接口实现
    /// </summary>
    public interface ICancellationToken
    {
        /// <summary>
        /// 获取取消状态Token
        /// </summary>
        CancellationToken Token { get; }
    }
}
