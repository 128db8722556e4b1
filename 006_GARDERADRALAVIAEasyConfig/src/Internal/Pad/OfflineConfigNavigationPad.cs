namespace GARDERA.DRALAVIA.EasyConfig.Src.Internal.Pad
{
    /// <summary>
    /// Navigation pad for offline configuration; its control is the project tree view, built once.
    /// </summary>
    public class OfflineConfigNavigationPad : AbstractPadContent
    {
        private OfflineView _view;

        public override object Control
        {
            get { return _view ?? (_view = new OfflineView()); }
        }
    }
}
