using System.Windows;
using GARDERA.ZENRIREX.Framework.Presentation;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 抽象化pad的内容
    /// </summary>
    public abstract class AbstractPadContent : IPadContent  
    {
        #region abstract member

        /// <summary>
        /// 为具体的pad内容提供的控件引用
        /// </summary>
        public abstract object Control
        { get; }

        #endregion 
    }
}
