// Stand-in for AvalonDock's floating window controls (Xceed.Wpf.AvalonDock.Controls). The stand-in docking
// manager does not float windows, so it never creates these; the types exist for the program's checks.
using System.Windows;
using Xceed.Wpf.AvalonDock.Layout;

namespace Xceed.Wpf.AvalonDock.Controls
{
    public abstract class LayoutFloatingWindowControl : Window
    {
        public abstract ILayoutElement Model { get; }
    }

    public class LayoutDocumentFloatingWindowControl : LayoutFloatingWindowControl
    {
        private readonly LayoutDocumentFloatingWindow model;

        internal LayoutDocumentFloatingWindowControl(LayoutDocumentFloatingWindow model)
        {
            this.model = model;
        }

        public override ILayoutElement Model
        {
            get { return model; }
        }
    }
}
