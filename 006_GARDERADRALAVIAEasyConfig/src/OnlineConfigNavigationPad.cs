using GARDERA.ZENRIREX.Framework;
using GARDERA.ZENRIREX.Framework.Presentation;
using System.Windows;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// Navigation pad for online devices; its control is the online device tree view, built once.
    /// </summary>
    public class OnlineConfigNavigationPad : AbstractPadContent
    {
        private OnlineView _view;

        public override object Control
        {
            get { return _view ?? (_view = new OnlineView()); }
        }
    }
}
