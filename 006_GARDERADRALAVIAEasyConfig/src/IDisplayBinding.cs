using GARDERA.ZENRIREX.Framework.Presentation;
using System;
namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 屏显更改命令观察者接口
    /// </summary>
    public interface IDisplayBinding
    {
        /// <summary>
        /// 判断当前控制器下是否可以为URI创建显示
        /// </summary>
        /// <param name="uri">指定的URIs。</param>
        /// <returns> 如果调用方想要为给定的URI获得ViewContent实例返回 true，否则为false。</returns>
        bool CanCreateViewContent(Uri uri);

        /// <summary>
        /// 为URI创建显示
        /// </summary>
        /// <param name="uri">指定的URIs。</param>
        /// <returns> </returns>
        IViewContent CreateViewContent(Uri uri);
    }
}
