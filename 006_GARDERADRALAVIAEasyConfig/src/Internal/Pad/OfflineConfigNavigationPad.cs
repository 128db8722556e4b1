namespace GARDERA.DRALAVIA.EasyConfig.Src.Internal.Pad
{
    /// <summary>
    /// Navigation pad for offline configuration; all behaviour comes from AbstractPadContent.
    /// </summary>
    public class OfflineConfigNavigationPad : AbstractPadContent
    {
    }
}
