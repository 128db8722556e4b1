// Stand-in for the Blend SDK drawing library (Microsoft.Expression.Drawing.dll), which no registry serves.
// Only what the program uses: the Arc and RegularPolygon shapes, the LineArrow shape, and the ArrowType and
// UnitType enums, each shape building its geometry from its properties.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/drawing", "Microsoft.Expression.Shapes")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/drawing", "Microsoft.Expression.Controls")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/drawing", "Microsoft.Expression.Media")]
[assembly: XmlnsPrefix("http://schemas.microsoft.com/expression/2010/drawing", "ed")]
