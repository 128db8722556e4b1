/*
 * Selects which image a popup message shows, including None.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 弹出式消息的图片类型
    /// </summary>
    public enum MessageImage
    {
        None,
        Information,
        Ask,
        Warn,
        Success,
        Failed
    }
}
