/*
 * Draws a phasor diagram: twelve angle labels every 30° around a square drawing area, one arrow
 * per voltage or current channel scaled by value over rated value and rotated to the channel
 * angle, and a legend row per channel whose toggle hides or shows the matching arrow. RefreshData
 * stores the new VectorInfo, splits channels by unit, rebuilds arrows, legend data and legend
 * controls only when the channel count changes, and then sizes the arrows. SizeChanged re-places
 * the labels, which also sets the drawing area size, and then resizes the arrows. _arrows,
 * _legendInfos and _vecLegends stay index-aligned, voltage channels first and current channels
 * after.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Globalization;
using GARDERA.DRALAVIA.EasyConfig;
using Microsoft.Expression.Controls;

namespace GARDERA.DRALAVIA.Realtime
{
    /// <summary>
    /// VectorGraphView.xaml 的交互逻辑
    /// </summary>
    internal partial class VectorGraphView : UserControl
    {
        /// <summary>
        /// Twelve labels where index i stands for i*30 degrees; ResizeLabels relies on that
        /// index-to-angle mapping.
        /// </summary>
        private List<TextBlock> _labels;
        /// <summary>
        /// One arrow per split channel, voltages first; indexes match the channel order in
        /// ResizeArrows and the legend order in OnLegendStateChanged.
        /// </summary>
        private List<LineArrow> _arrows;
        /// <summary>
        /// Latest data from RefreshData; null until the first refresh, which makes ResizeArrows do
        /// nothing on early size changes.
        /// </summary>
        private VectorInfo _vectorInfo;
        private List<LegendParam> _legendInfos;
        private List<VectorLegend> _vecLegends;
        /// <summary>
        /// Seven colors; the i-th voltage channel and the i-th current channel both take
        /// _colors[i], so more than seven channels of one kind would index past the list.
        /// </summary>
        private readonly List<Color> _colors; 

        public VectorGraphView()
        {
            InitializeComponent();
            _colors = 
                new List<Color>()
                {
                    Color.FromRgb(200, 200, 0),   //Va
                    Color.FromRgb(0, 150, 0),     //Vb
                    Color.FromRgb(255, 0, 0),     //Vc
                    Color.FromRgb(200, 200, 0),   //Ia
                    Color.FromRgb(0, 150, 0),     //Ib
                    Color.FromRgb(255, 0, 0),     //Ic
                    Color.FromRgb(0, 150, 255)    //In
                   };
            CreateLabels();
            CreateArrows();
            CreateLegend();
            // Layout work waits for SizeChanged because ActualWidth and ActualHeight are only
            // known after the control has been measured.
            SizeChanged += OnSizeChanged;
        }

        /// <summary>
        /// 创建角度标签（每隔30°一个）
        /// </summary>
        private void CreateLabels()
        {
            _labels = new List<TextBlock>();
            for (int i = 0; i < 12; i++)
            {
				int angle = i*30;
                TextBlock label = new TextBlock()
                    {
                        VerticalAlignment = VerticalAlignment.Top,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        Text = angle.ToString() + "°"
                    };
                // Labels go into VectorGrid rather than VectorContainer, aligned top-left so their
                // Margin acts as absolute coordinates inside the grid.
                VectorGrid.Children.Add(label);
                _labels.Add(label);
            }
        }

        /// <summary>
        /// 创建箭头集合
        /// </summary>
        private void CreateArrows()
        {
            _arrows = new List<LineArrow>();
        }

        private void CreateLegend()
        {
            _vecLegends = new List<VectorLegend>();
            _legendInfos = new List<LegendParam>();
        }

        /// <summary>
        /// 计算画布大小
        /// </summary>
        private double CalcCanvasSize()
        {
            double height = VectorGrid.ActualHeight - 60;
            double width = VectorGrid.ActualWidth - 60;
            // The smaller side wins so the drawing area stays square; e.g. a 400×300 grid gives
            // 340 and 240, so 240, while a 100×100 grid gives 40, raised to the 60 floor.
            double value = height > width ? width : height;
            value = value < 60 ? 60 : value;
            // ResizeArrows depends on this side effect, since it reads VectorContainer.Width to
            // size the arrows.
            VectorContainer.Width = value;
            VectorContainer.Height = value;
            return value;
        }

        /// <summary>
        /// 当大小发生改变时触发
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs)
        {
            // Order matters: ResizeLabels calls CalcCanvasSize, which updates
            // VectorContainer.Width before ResizeArrows reads it.
            ResizeLabels();
            ResizeArrows();
            UpdateLayout();
        }

        /// <summary>
        /// 重新调整标签的大小
        /// </summary>
        private void ResizeLabels()
        {
            double len = CalcCanvasSize();
            for (int i = 0; i < _labels.Count; i++)
            {
                // A near-zero cosine or sine (at 90° and 270°, or 0° and 180°) is treated as
                // exactly zero, centering the label on that axis instead of pushing it to one
                // side.
                double coef1 = Math.Cos(i*30.0/180*Math.PI);
                // Right-half labels start 3 px past the circle point; left-half labels end at it
                // by shifting their full width left.
                double xSpace = Math.Abs(coef1) < 0.0001
                                    ? -0.5*_labels[i].ActualWidth
                                    : coef1 > 0 ? 3 : -1*_labels[i].ActualWidth;
                double coef2 = Math.Sin(i*30.0/180*Math.PI);
                // Upper-half labels sit fully above the point, lower-half labels hang below it.
                double ySpace = Math.Abs(coef2) < 0.0001
                                    ? -0.5*_labels[i].ActualHeight
                                    : coef2 > 0 ? -1*_labels[i].ActualHeight : 0;
                double left = VectorGrid.ActualWidth/2 + len/2*coef1 + xSpace;
                // Screen y grows downward, so sine is subtracted and angles run counterclockwise;
                // e.g. i=3 (90°) lands at the grid center minus half the canvas side, one label
                // height higher, centered horizontally.
                double top = VectorGrid.ActualHeight/2 - len/2*coef2 + ySpace;
                _labels[i].Margin = new Thickness(left, top, 0, 0);
            }
        }


        /// <summary>
        /// 调整箭头大小
        /// </summary>
        private void ResizeArrows()
        {
            if (_vectorInfo != null)
            {
                // A value equal to the rated value maps to five twelfths of the container width;
                // e.g. a width of 240 gives 100 px.
                double baseLen = VectorContainer.Width/12*5;
                List<ChannelInfo> volChannels = new List<ChannelInfo>();
                List<ChannelInfo> currChannels = new List<ChannelInfo>();
                // Re-splits the stored data into the same voltage-then-current order that
                // ReCreateArrows used, so channels[index] lines up with _arrows[index].
                SpliteData(volChannels, currChannels);
                List<ChannelInfo> channels = new List<ChannelInfo>(volChannels);
                channels.AddRange(currChannels);
                for (int index = 0; index < channels.Count; index++)
                {
                    double coef;
                    // Indexes past the voltage count are currents and get the thinner stroke.
                    if (index >= volChannels.Count)
                    {
                        coef = channels[index].Value/channels[index].RatedValue;
                        _arrows[index].StrokeThickness = 1;
                    }
                    else
                    {
                        coef = channels[index].Value/channels[index].RatedValue;
                        _arrows[index].StrokeThickness = 2;
                    }

                    // Any ratio with magnitude above 1.2, positive or negative, is drawn at
                    // exactly 1.2 with a smaller flat end instead of a triangle.
                    if (Math.Abs(coef) > 1.2)
                    {
                        _arrows[index].EndArrow = Microsoft.Expression.Media.ArrowType.Flat;
                        _arrows[index].ArrowSize = 4;
                        coef = 1.2;
                    }
                    else
                    {
                        _arrows[index].EndArrow = Microsoft.Expression.Media.ArrowType.Triangle;
                        _arrows[index].ArrowSize = 6;
                    }
                    // E.g. baseLen 100 with the value equal to rated gives 99 px; a value at 2% of
                    // rated gives 1, under 3, so the arrow gets zero width.
                    double res = baseLen*coef-1;
                    if (res < 3)
                    {
                        _arrows[index].Width = 0;
                    }
                    else
                    {
                       _arrows[index].Width = res;
                    }
                    // WPF rotates clockwise for positive angles, so the angle is negated to turn
                    // counterclockwise like the labels, pivoting on the left-middle origin set
                    // when the arrow was created.
                    RotateTransform rt = new RotateTransform(channels[index].Angle*-1);
                    _arrows[index].RenderTransform = rt;
                } 
            }
        }

        private void DealChannelData()
        {
            //量值通道按电压、电流还是分类
            List<ChannelInfo> volChannels = new List<ChannelInfo>();
            List<ChannelInfo> currChannels = new List<ChannelInfo>();
            SpliteData(volChannels, currChannels);
            //重新生成Arrow
            ReCreateArrows(volChannels, currChannels);
            //生成legend info
            ReCreateLegendInfo(volChannels, currChannels);
            //刷新legend显示
            ReCreateLegend(volChannels, currChannels);
        }

        private void SpliteData(List<ChannelInfo> volChannels, List<ChannelInfo> currChannels)
        {
            foreach (var channel in _vectorInfo.ChannelList)
            {
                // Units containing "V" count as voltage and are checked first, so "kV" is voltage;
                // otherwise units containing "A" are current, and channels matching neither are
                // left out of the diagram and the legend.
                if (channel.ValueUnit.Contains("V"))
                    volChannels.Add(channel);
                else if (channel.ValueUnit.Contains("A"))
                    currChannels.Add(channel);
            }
        }

        private void ReCreateArrows(List<ChannelInfo> volChannels, List<ChannelInfo> currChannels)
        {
            // Controls are rebuilt only when the channel count changes; with an equal count the
            // old arrows keep their colors and strokes, and only ResizeArrows updates them.
            if (_arrows.Count != (volChannels.Count + currChannels.Count))
            {
                foreach (LineArrow arrow in _arrows)
                {
                    VectorContainer.Children.Remove(arrow);
                }
                _arrows.Clear();

                for (int i = 0; i < volChannels.Count; i++)
                {
                    LineArrow arrow = new LineArrow
                                          {
                                              StrokeThickness = 2,
                                              Stroke = new SolidColorBrush(_colors[i]),
                                              ArrowSize = 6,
                                              Width = 10,
                                              Height = 2,
                                              VerticalAlignment = VerticalAlignment.Top,
                                              HorizontalAlignment = HorizontalAlignment.Left,
                                              RenderTransformOrigin = new Point(0, 0.5)
                                          };
                    VectorContainer.Children.Add(arrow);
                    Grid.SetRow(arrow, 6);
                    Grid.SetColumn(arrow, 6);
                    Grid.SetColumnSpan(arrow, 6);
                    _arrows.Add(arrow);
                }

                for (int i = 0; i < currChannels.Count; i++)
                {
                    LineArrow arrow = new LineArrow
                                          {
                                              StrokeThickness = 1,
                                              Stroke = new SolidColorBrush(_colors[i]),
                                              ArrowSize = 5,
                                              Width = 10,
                                              Height = 1,
                                              VerticalAlignment = VerticalAlignment.Top,
                                              HorizontalAlignment = HorizontalAlignment.Left,
                                              RenderTransformOrigin = new Point(0, 0.5)
                                          };
                    VectorContainer.Children.Add(arrow);
                    Grid.SetRow(arrow, 6);
                    Grid.SetColumn(arrow, 6);
                    Grid.SetColumnSpan(arrow, 6);
                    _arrows.Add(arrow);
                }
            }

        }

        private void ReCreateLegendInfo(List<ChannelInfo> volChannels, List<ChannelInfo> currChannels)
        {
            // Same count rule as the arrows; when the count is unchanged, the existing LegendParam
            // objects are refilled in place below.
            if (_legendInfos.Count != (volChannels.Count + currChannels.Count))
            {
                _legendInfos.Clear();

                for (int i = 0; i < volChannels.Count; i++)
                {
                    var legend = new LegendParam();
                    _legendInfos.Add(legend);
                }

                for (int i = 0; i < currChannels.Count; i++)
                {
                    var legend = new LegendParam();
                    _legendInfos.Add(legend);
                }
            }

            //整体控制通道名、量值键名宽度
            var chanallNameWidth = CalcChannelNameWidth(volChannels, currChannels);
            // One shared width per column across all rows keeps the legend columns aligned; the
            // angle column uses a fixed 50.
            var chanallValWidth = CalcChannelValueWidth(volChannels, currChannels);

            for (int i = 0; i < volChannels.Count; i++)
            {
                LegendParam legend = _legendInfos[i];
                // Changes the brush owned by this LegendParam rather than assigning a new one;
                // voltages get a 2-px mark, currents 1 px below.
                legend.Mark.BorderColor.Color = _colors[i];
                legend.Mark.BorderThickness = 2;
                legend.Channel.Content = volChannels[i].ChannelStr;
                legend.Channel.FontColor.Color = _colors[i];
                legend.Channel.ContentWidth = chanallNameWidth;
                legend.Propertys.Clear();
                LegendContentParam val = new LegendContentParam() {Content = volChannels[i].ValueStr + volChannels[i].ValueUnit, ContentWidth = chanallValWidth };
                legend.Propertys.Add(val);
                LegendContentParam angle = new LegendContentParam() {Content = volChannels[i].AngleStr + volChannels[i].AngleUnit, ContentWidth = 50};
                legend.Propertys.Add(angle);
            }

            for (int i = 0; i < currChannels.Count; i++)
            {
                // Currents follow voltages in _legendInfos, hence the offset by the voltage count.
                LegendParam legend = _legendInfos[i + volChannels.Count];
                legend.Mark.BorderColor.Color = _colors[i];
                legend.Mark.BorderThickness = 1;
                legend.Channel.Content = currChannels[i].ChannelStr;
                legend.Channel.FontColor.Color = _colors[i];
                legend.Channel.ContentWidth = chanallNameWidth;
                legend.Propertys.Clear();
                LegendContentParam val = new LegendContentParam() {Content = currChannels[i].ValueStr + currChannels[i].ValueUnit, ContentWidth = chanallValWidth };
                legend.Propertys.Add(val);
                LegendContentParam angle = new LegendContentParam() {Content = currChannels[i].AngleStr + currChannels[i].AngleUnit, ContentWidth = 50};
                legend.Propertys.Add(angle);
            }
        }

        private void ReCreateLegend(List<ChannelInfo> volChannels, List<ChannelInfo> currChannels)
        {
            // Same count rule again; each newly created legend is hooked to OnLegendStateChanged
            // so its toggle reaches the arrow at its index.
            if (_vecLegends.Count != (volChannels.Count + currChannels.Count))
            {
                foreach (VectorLegend legend in _vecLegends)
                {
                    LegendContainer.Children.Remove(legend);
                }
                _vecLegends.Clear();

                for (int i = 0; i < volChannels.Count; i++)
                {
                    VectorLegend one = new VectorLegend();
                    LegendContainer.Children.Add(one);
                    _vecLegends.Add(one);
                    one.LegendStateChanged += OnLegendStateChanged;
                }

                for (int i = 0; i < currChannels.Count; i++)
                {
                    VectorLegend one = new VectorLegend();
                    LegendContainer.Children.Add(one);
                    _vecLegends.Add(one);
                    one.LegendStateChanged += OnLegendStateChanged;
                }
            }
            //更新legend数据
            for (int i = 0; i < _vecLegends.Count; i++)
            {
                // Runs on every refresh, so values and angles update even when no controls were
                // rebuilt; _legendInfos has the same count here because both rebuilds use the same
                // rule.
                _vecLegends[i].UpdateLegendData(_legendInfos[i]);
            }
        }

        private float CalcChannelNameWidth(List<ChannelInfo> volChannels, List<ChannelInfo> currChannels)
        {
            // Widths start at a 30-px floor; e.g. names measuring 22 and 41 px give 41, while
            // names all under 30 give 30.
            float maxWidth = 30.0f; //最小宽度
            foreach (ChannelInfo channel in volChannels)
            {
                var width = StringWidth(channel.ChannelStr);
                if (width > maxWidth)
                    maxWidth = width;
            }

            foreach (ChannelInfo channel in currChannels)
            {
                var width = StringWidth(channel.ChannelStr);
                if (width > maxWidth)
                    maxWidth = width;
            }
            return maxWidth;
        }

        private float CalcChannelValueWidth(List<ChannelInfo> volChannels, List<ChannelInfo> currChannels)
        {
            float maxWidth = 30.0f; //最小宽度
            foreach (ChannelInfo channel in volChannels)
            {
                var width = StringWidth(channel.ValueStr + channel.ValueUnit);
                if (width > maxWidth)
                    maxWidth = width;
            }

            foreach (ChannelInfo channel in currChannels)
            {
                var width = StringWidth(channel.ValueStr + channel.ValueUnit);
                if (width > maxWidth)
                    maxWidth = width;
            }
            return maxWidth;
        }
        private float StringWidth(string path)
        {
            try
            {
                // Measures the text with this control's own FontFamily and FontSize, laid out left
                // to right.
                FormattedText ft = new FormattedText(path, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, new Typeface(this.FontFamily.ToString()), this.FontSize, Brushes.Black);
                return (float)ft.Width;
            }
            catch (Exception)
            {
                // Any failure is rethrown as a plain Exception carrying a resource message.
                throw new Exception(Properties.Resources.Exception_CalcStrWidth);
            }
        }

        private void OnLegendStateChanged(object sender, LegendStateChangedEventArgs arg)
        {
            VectorLegend vecLegend = sender as VectorLegend;
            if (vecLegend != null)
            {
                // A legend's position equals its arrow's position because both lists are built in
                // the same voltage-then-current order; the bounds check covers a sender no longer
                // in the list or arrows not yet created.
                int index = _vecLegends.IndexOf(vecLegend);
                if (index >= 0 && index < _arrows.Count)
                {
                    if (arg.State)
                    {
                        _arrows[index].Visibility = Visibility.Visible;
                    }
                    else
                        _arrows[index].Visibility = Visibility.Collapsed;
                }
            }    
        }

        public void RefreshData(VectorInfo info)
        {
            // Storing the data, rebuilding and resizing all run in one delegate passed to
            // ThreadTransform.BeginInvoke, so ResizeArrows always sees arrows already matched to
            // the new channel count.
            ThreadTransform.BeginInvoke(this, 
                () => 
                    { 
                        _vectorInfo = info;
                        DealChannelData();
                        ResizeArrows();
                    }, true);
        }
    }

    internal class ChannelInfo
    {
        public string ChannelStr { get; set; } //通道名称
        public double Value { get; set; }      //量值
        /// <summary>
        /// Divisor of the arrow-length ratio in ResizeArrows; the parameterless constructor leaves
        /// it at 0.
        /// </summary>
        public double RatedValue { get; set; } //保护定值
        public string ValueStr { get; set; }   //量值通道名称
        public string ValueUnit { get; set; }  //量值通道单位名称
        public double Angle { get; set; }      //角度
        public string AngleStr { get; set; }   //角度通道名称
        public string AngleUnit { get; set; }  //角度通道单位名称
        public bool IsValid { get; set; }

        public ChannelInfo(string name, double value, double rated, string valuestr,
            string unit, double angle, string anglestr, string angleunit, bool valid)
        {
            ChannelStr = name;
            Value = value;
            RatedValue = rated;
            ValueStr = valuestr;
            ValueUnit = unit;
            Angle = angle;
            AngleStr = anglestr;
            AngleUnit = angleunit;
            IsValid = valid;
        }

        public ChannelInfo()
        {
            ChannelStr = "";
            Value = 0;
            ValueStr = "";
            ValueUnit = "";
            Angle = 0;
            AngleStr = "";
            AngleUnit = "";
            IsValid = false;
        }
    }

}
