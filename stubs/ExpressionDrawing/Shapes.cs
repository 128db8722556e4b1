// Stand-in for the Blend SDK shapes in Microsoft.Expression.Shapes (Microsoft.Expression.Drawing.dll):
// Arc and RegularPolygon, drawn inside the shape's box from their properties.
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Expression.Media;

namespace Microsoft.Expression.Shapes
{
    /// <summary>The box the stand-in shapes draw in: the shape's size less half the stroke on each side.</summary>
    internal static class ShapeBox
    {
        internal static Rect Of(Shape shape)
        {
            double width = double.IsNaN(shape.Width) ? shape.ActualWidth : shape.Width;
            double height = double.IsNaN(shape.Height) ? shape.ActualHeight : shape.Height;
            double inset = shape.StrokeThickness / 2;
            return new Rect(inset, inset, Math.Max(0, width - shape.StrokeThickness), Math.Max(0, height - shape.StrokeThickness));
        }

        /// <summary>The point at <paramref name="angle"/> degrees (0 at the top, clockwise) on the ellipse of the given radii.</summary>
        internal static Point PointAt(Point center, double radiusX, double radiusY, double angle)
        {
            double radians = angle * Math.PI / 180;
            return new Point(center.X + radiusX * Math.Sin(radians), center.Y - radiusY * Math.Cos(radians));
        }
    }

    /// <summary>A ring segment from StartAngle to EndAngle (degrees, 0 at the top, clockwise), ArcThickness wide.</summary>
    public class Arc : Shape
    {
        public static readonly DependencyProperty StartAngleProperty = DependencyProperty.Register(
            "StartAngle", typeof(double), typeof(Arc), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty EndAngleProperty = DependencyProperty.Register(
            "EndAngle", typeof(double), typeof(Arc), new FrameworkPropertyMetadata(90.0, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty ArcThicknessProperty = DependencyProperty.Register(
            "ArcThickness", typeof(double), typeof(Arc), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty ArcThicknessUnitProperty = DependencyProperty.Register(
            "ArcThicknessUnit", typeof(UnitType), typeof(Arc), new FrameworkPropertyMetadata(UnitType.Pixel, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure));

        public double StartAngle
        {
            get { return (double)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }

        public double EndAngle
        {
            get { return (double)GetValue(EndAngleProperty); }
            set { SetValue(EndAngleProperty, value); }
        }

        public double ArcThickness
        {
            get { return (double)GetValue(ArcThicknessProperty); }
            set { SetValue(ArcThicknessProperty, value); }
        }

        public UnitType ArcThicknessUnit
        {
            get { return (UnitType)GetValue(ArcThicknessUnitProperty); }
            set { SetValue(ArcThicknessUnitProperty, value); }
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                Rect box = ShapeBox.Of(this);
                Point center = new Point(box.X + box.Width / 2, box.Y + box.Height / 2);
                double radiusX = box.Width / 2;
                double radiusY = box.Height / 2;
                // Percent gives the thickness as a fraction of the radius.
                double thickness = ArcThicknessUnit == UnitType.Percent ? ArcThickness * Math.Min(radiusX, radiusY) : ArcThickness;
                thickness = Math.Max(0, Math.Min(thickness, Math.Min(radiusX, radiusY)));
                double sweep = Math.Min(Math.Abs(EndAngle - StartAngle), 359.999);
                double start = Math.Min(StartAngle, EndAngle);
                double end = start + sweep;
                bool large = sweep > 180;

                PathFigure figure = new PathFigure { StartPoint = ShapeBox.PointAt(center, radiusX, radiusY, start) };
                figure.Segments.Add(new ArcSegment(ShapeBox.PointAt(center, radiusX, radiusY, end), new Size(radiusX, radiusY), 0, large, SweepDirection.Clockwise, true));
                if (thickness > 0)
                {
                    double innerX = radiusX - thickness;
                    double innerY = radiusY - thickness;
                    figure.Segments.Add(new LineSegment(ShapeBox.PointAt(center, innerX, innerY, end), true));
                    figure.Segments.Add(new ArcSegment(ShapeBox.PointAt(center, innerX, innerY, start), new Size(innerX, innerY), 0, large, SweepDirection.Counterclockwise, true));
                    figure.IsClosed = true;
                }
                else
                {
                    figure.IsFilled = false;
                }
                PathGeometry geometry = new PathGeometry();
                geometry.Figures.Add(figure);
                return geometry;
            }
        }
    }

    /// <summary>A polygon of PointCount corners on the ellipse of the shape's box, the first corner at the top.</summary>
    public class RegularPolygon : Shape
    {
        /// <summary>
        /// This stub has no InnerRadius, so it always draws a plain polygon. The Blend SDK
        /// RegularPolygon also takes InnerRadius, which pulls alternate corners inward to form a
        /// star.
        /// </summary>
        public static readonly DependencyProperty PointCountProperty = DependencyProperty.Register(
            "PointCount", typeof(double), typeof(RegularPolygon), new FrameworkPropertyMetadata(6.0, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure));

        public double PointCount
        {
            get { return (double)GetValue(PointCountProperty); }
            set { SetValue(PointCountProperty, value); }
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                Rect box = ShapeBox.Of(this);
                Point center = new Point(box.X + box.Width / 2, box.Y + box.Height / 2);
                int count = Math.Max(3, (int)Math.Round(PointCount));
                PathFigure figure = new PathFigure { StartPoint = ShapeBox.PointAt(center, box.Width / 2, box.Height / 2, 0), IsClosed = true };
                for (int i = 1; i < count; i++)
                {
                    figure.Segments.Add(new LineSegment(ShapeBox.PointAt(center, box.Width / 2, box.Height / 2, 360.0 * i / count), true));
                }
                PathGeometry geometry = new PathGeometry();
                geometry.Figures.Add(figure);
                return geometry;
            }
        }
    }
}
