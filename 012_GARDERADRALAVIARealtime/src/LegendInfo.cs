/*
 * Plain data holders describing one legend row of the vector diagram. LegendParam groups a mark
 * (LegendLineParam), a channel-name text cell and a list of further text cells, each a
 * LegendContentParam. Every constructor fills readable defaults, so a new row can be shown before
 * any field is set.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace GARDERA.DRALAVIA.Realtime
{
    public class LegendContentParam
    {
        public string Content { get; set; }

        public SolidColorBrush FontColor { get; set; }

        public int ContentFontSize { get; set; }

        public FontWeight ContentFontWeight { get; set; }

        public float ContentWidth { get; set; }

        public LegendContentParam()
        {
            Content = string.Empty;
            // Each instance makes its own brush, so changing FontColor.Color in place, as
            // VectorGraphView does, recolors only this cell.
            FontColor = new SolidColorBrush(Colors.Black);
            ContentFontSize = 12;
            ContentFontWeight = FontWeights.Normal;
            ContentWidth = 30.0f;
        }
    }

    public class LegendLineParam
    {
        public double MarkWidth { get; set; }

        public double MarkHeight { get; set; }

        public SolidColorBrush MarkColor { get; set; }

        public LegendShape MarkShape { get; set; }

        public int BorderThickness { get; set; }

        public SolidColorBrush BorderColor { get; set; }

        public LegendLineParam()
        {
            MarkWidth = 10;
            MarkHeight = 1;
            MarkColor = new SolidColorBrush(Colors.Black);
            MarkShape = LegendShape.Line;
            BorderThickness = 10;
            // Also a fresh brush per instance; VectorGraphView sets BorderColor.Color directly on
            // it for each legend.
            BorderColor = new SolidColorBrush(Colors.Black);
        }
    }

    public class LegendParam
    {
        public LegendLineParam Mark { get; set; }

        public LegendContentParam Channel { get; set; }

        /// <summary>
        /// VectorGraphView clears and refills this list on every refresh with a value cell followed
        /// by an angle cell.
        /// </summary>
        public List<LegendContentParam> Propertys { get; set; }

        public LegendParam()
        {
            Mark = new LegendLineParam();
            Channel = new LegendContentParam();
            Propertys = new List<LegendContentParam>();
        }
    }
}
