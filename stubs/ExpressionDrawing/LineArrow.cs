// Stand-in for the Blend SDK LineArrow in Microsoft.Expression.Controls (Microsoft.Expression.Drawing.dll):
// a horizontal line across the middle of its box, from the left edge to the right edge, with an end chosen by EndArrow.
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Expression.Media;

namespace Microsoft.Expression.Controls
{
    public class LineArrow : Shape
    {
        public static readonly DependencyProperty ArrowSizeProperty = DependencyProperty.Register(
            "ArrowSize", typeof(double), typeof(LineArrow), new FrameworkPropertyMetadata(10.0, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty EndArrowProperty = DependencyProperty.Register(
            "EndArrow", typeof(ArrowType), typeof(LineArrow), new FrameworkPropertyMetadata(ArrowType.Triangle, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>Length of the arrow head along the line; its width is the same.</summary>
        public double ArrowSize
        {
            get { return (double)GetValue(ArrowSizeProperty); }
            set { SetValue(ArrowSizeProperty, value); }
        }

        public ArrowType EndArrow
        {
            get { return (ArrowType)GetValue(EndArrowProperty); }
            set { SetValue(EndArrowProperty, value); }
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                double width = double.IsNaN(Width) ? ActualWidth : Width;
                double height = double.IsNaN(Height) ? ActualHeight : Height;
                double y = height / 2;
                Point end = new Point(width, y);
                GeometryGroup geometry = new GeometryGroup();
                if (EndArrow == ArrowType.Triangle && width > 0)
                {
                    // The line stops where the head begins, so the stroke does not poke through its tip.
                    double size = Math.Min(ArrowSize, width);
                    double baseX = width - size;
                    geometry.Children.Add(new LineGeometry(new Point(0, y), new Point(baseX, y)));
                    PathFigure head = new PathFigure { StartPoint = end, IsClosed = true, IsFilled = true };
                    head.Segments.Add(new LineSegment(new Point(baseX, y - size / 2), true));
                    head.Segments.Add(new LineSegment(new Point(baseX, y + size / 2), true));
                    PathGeometry headGeometry = new PathGeometry();
                    headGeometry.Figures.Add(head);
                    geometry.Children.Add(headGeometry);
                }
                else
                {
                    geometry.Children.Add(new LineGeometry(new Point(0, y), end));
                }
                return geometry;
            }
        }

        /// <summary>The head is filled with Fill, or with the stroke's brush when no Fill is set.</summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            Pen pen = Stroke == null ? null : new Pen(Stroke, StrokeThickness) { StartLineCap = StrokeStartLineCap, EndLineCap = StrokeEndLineCap };
            drawingContext.DrawGeometry(Fill ?? Stroke, pen, DefiningGeometry);
        }
    }
}
