using System.Threading;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 基于取消源的取消操作
    /// </summary>
    public class Cancellation:ICancellationToken,ICancel
    {
        /// <summary>
        /// 取消源
        /// </summary>
        private CancellationTokenSource _tokenSource;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="tokenSource">取消源</param>
        public Cancellation(CancellationTokenSource tokenSource)
        {
            _tokenSource = tokenSource;
        }

        /// <summary>
        /// 获取取消源的Token
        /// </summary>
        public CancellationToken Token
        {
            get
            {
                // Each read returns the token of the one shared source given to the constructor.
                return _tokenSource.Token;
           }
        }

        /// <summary>
        /// 取消监测
        /// </summary>
        public void Cancel()
        {
            // Every holder of the same source is cancelled together, because the source is shared
            // rather than copied.
            _tokenSource.Cancel();
        }
    }
}
