using System;
using System.ComponentModel;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 通知进度接口
    /// 该接口的实现类应提供一种机制，能够通过ProgressChanged事件将任务进度和辅助状态的更改传达给调用代码
    /// </summary>
    public interface INotifyProgress
    {
        /// <summary>
        /// 提供与任务进度和辅助状态更改相关的通知
        /// </summary>
        event EventHandler<ProgressChangedEventArgs> ProgressChanged;
    }
}
