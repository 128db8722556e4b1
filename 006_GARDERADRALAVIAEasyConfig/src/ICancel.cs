namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 取消接口
    /// 该接口的实现类应提供一种让调用者停止某个操作的机制，且该操作不依赖工作线程内的止状态变量
    /// </summary>
    public interface ICancel
    {
        /// <summary>
        /// 取消一个异步任务
        /// </summary>
        void Cancel();
    }
}
