// Stand-in for the Xceed AvalonDock docking library (Xceed.Wpf.AvalonDock.dll), which no registry serves.
// Only the types and members the program calls are here: a layout model (panels, panes, anchorables,
// documents) with hide/show/close, an XML layout serializer, and a DockingManager control that shows the
// docked part of the layout as grids and tab controls. Floating windows and auto-hide are not rendered.
using System.Runtime.CompilerServices;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/avalondock", "Xceed.Wpf.AvalonDock")]
[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/avalondock", "Xceed.Wpf.AvalonDock.Layout")]
[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/avalondock", "Xceed.Wpf.AvalonDock.Controls")]
[assembly: XmlnsPrefix("http://schemas.xceed.com/wpf/xaml/avalondock", "xcad")]
[assembly: InternalsVisibleTo("Docking.Tests")]
