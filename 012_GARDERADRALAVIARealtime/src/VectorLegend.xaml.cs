/*
 * Draws one legend entry, a shape mark followed by a channel name and a row of measurement labels,
 * and lets a double-click switch it between an active and an inactive look. UpdateLegendData is
 * the entry point: it stores the parameters, rebuilds the mark only when its shape changes, and
 * reuses the label TextBlocks unless their count changes. The inactive look turns text and strokes
 * black and lowers opacity to 0.4, and every toggle raises LegendStateChanged with the new state.
 */
using System;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.Realtime.Properties;
using GARDERA.ZENRIREX.Framework;
using Microsoft.Expression.Shapes;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace GARDERA.DRALAVIA.Realtime
{
    /// <summary>
    /// VectorLegend.xaml 的交互逻辑
    /// </summary>
    public partial class VectorLegend
    {
        private LegendLineParam _mark;                      // 标记图形参数
        private List<TextBlock> _propertys;                 // 属性Label
        private LegendParam _legend;                        // 图例
        /// <summary>
        /// Starts true; while false, any name, label or mark that is built or reset gets black text
        /// or a black stroke instead of its configured color.
        /// </summary>
        private bool _isValidate;                           // 是否为有效显示

        /// <summary>
        /// Raised after each double-click toggle, carrying true when the entry has just become
        /// active and false when it has just become inactive.
        /// </summary>
        public event EventHandler<LegendStateChangedEventArgs> LegendStateChanged;
        /// <summary>
        /// 构造函数
        /// </summary>
        public VectorLegend()
        {
            InitializeComponent();
            _isValidate = true;
            this._propertys = new List<TextBlock>();
        }
        /// <summary>
        /// 设置图例参数
        /// </summary>
        /// <param name="legend">图例参数</param>
        public void UpdateLegendData(LegendParam legend)
        {
            // Kept so that re-activation in DoubleClicked can restore the configured colors.
            this._legend = legend;

            CreateMark(legend.Mark);
            ResetName(legend.Channel);
            
            // RecreatePropertys must run first: it makes the label list as long as
            // legend.Propertys, which ResetPropertys then indexes position by position.
            RecreatePropertys(legend.Propertys);
            ResetPropertys(legend.Propertys);
        }
        /// <summary>
        /// 创建通道标记
        /// </summary>
        /// <param name="mark"></param>
        private void CreateMark(LegendLineParam mark)
        {
            // On the first call no mark exists yet, so the parameters are stored and the mark is
            // built unconditionally.
            if (null == this._mark)
            {
                _mark = mark;
                MarkContainer.Children.Clear();
                MarkContainer.Children.Add(BuildMark(mark));
                return;
            }

            // Later calls rebuild only when the shape differs; with the same shape the existing
            // mark and the stored parameters are kept, so new colors or sizes for an unchanged
            // shape are not applied here.
            if (mark.MarkShape != this._mark.MarkShape)
            {
                _mark = mark;
                MarkContainer.Children.Clear();
                MarkContainer.Children.Add(BuildMark(mark));
            }
        }
        /// <summary>
        /// 创建标记
        /// </summary>
        /// <param name="legendMark"></param>
        /// <returns></returns>
        private Shape BuildMark(LegendLineParam legendMark)
        {
            // Stays null if construction throws or if MarkShape matches none of the four cases.
            Shape shape = null;

            try
            {
                switch (legendMark.MarkShape)
                {
                   // A line is drawn as a six-point polygon as wide as the mark but only as tall
                   // as its border thickness, and its margin moves it 10 units left and 10 units
                   // down.
                   case LegendShape.Line:
                        shape = new RegularPolygon()
                        {
                            PointCount = 6,
                            Width = legendMark.MarkWidth,
                            Height = legendMark.BorderThickness,
                            StrokeThickness = legendMark.BorderThickness,
                            Stroke = legendMark.BorderColor,
                            Fill = legendMark.MarkColor,
                            Margin = new Thickness(-10, 10, 0, 0)
                        };
                        break;
                    case LegendShape.Triangle:
                        shape = new RegularPolygon()
                        {
                            PointCount = 3,
                            Width = legendMark.MarkWidth,
                            Height = legendMark.MarkHeight,
                            StrokeThickness = legendMark.BorderThickness,
                            Stroke = legendMark.BorderColor,
                            Fill = legendMark.MarkColor
                        };
                        break;
                    case LegendShape.RecTangle:
                        shape = new Rectangle()
                        {
                            Width = legendMark.MarkWidth,
                            Height = legendMark.MarkHeight,
                            StrokeThickness = legendMark.BorderThickness,
                            Stroke = legendMark.BorderColor,
                            Fill = legendMark.MarkColor
                        };
                        break;
                    case LegendShape.Ellipse:
                        shape = new Ellipse()
                        {
                            Width = legendMark.MarkWidth,
                            Height = legendMark.MarkHeight,
                            StrokeThickness = legendMark.BorderThickness,
                            Stroke = legendMark.BorderColor,
                            Fill = legendMark.MarkColor
                        };
                        break;
                }
            }
            catch (Exception ex)
            {
                // On any error while building, a warning box shows the message and the stack trace
                // is logged; the shape may then still be null.
                PromptService.ShowExceptionMessageBox(Properties.Resources.Prompt_Warn, ex.Message, MessageBoxButton.OK, MessageImage.Warn);
                LoggingService.Warn(ex.StackTrace);
            }
            // A mark rebuilt while the entry is inactive gets the black stroke so it matches the
            // inactive look; its fill keeps the configured color.
            if (!this._isValidate && null != shape)
            {
                shape.Stroke = System.Windows.Media.Brushes.Black;
            }

            return shape;
        }
        /// <summary>
        /// 创建通道名称
        /// </summary>
        /// <param name="channel"></param>
        private void ResetName(LegendContentParam channel)
        {
            Name.Text = channel.Content;
            Name.FontSize = channel.ContentFontSize;
            // Uses the configured color only while active, so an update during the inactive state
            // keeps the name black.
            Name.Foreground = this._isValidate ? channel.FontColor : System.Windows.Media.Brushes.Black;
            Name.FontWeight = channel.ContentFontWeight;
            Name.Width = channel.ContentWidth;
        }
        /// <summary>
        /// 创建测量值标签
        /// </summary>
        /// <param name="propertys"></param>
        private void RecreatePropertys(List<LegendContentParam> propertys)
        {
            // Labels are recreated only when the count differs; with an equal count the existing
            // TextBlocks are reused and only restyled. An empty list when there are no labels yet
            // does nothing.
            if (propertys.Count != this._propertys.Count)
            {
                PropertyContainer.Children.Clear();
                this._propertys.Clear();

                for (int i = 0; i < propertys.Count; i++)
                {
                    // Width 50 is overwritten by ResetPropertys with each entry's ContentWidth.
                    TextBlock label = new TextBlock()
                    {
                        Width = 50,
                        Margin = new Thickness(0, 0, 10, 0)
                    };
                    PropertyContainer.Children.Add(label);

                    this._propertys.Add(label);
                }

            }
        }
        /// <summary>
        /// 重置测量值相关设置
        /// </summary>
        /// <param name="propertys"></param>
        private void ResetPropertys(List<LegendContentParam> propertys)
        {
            for (int i = 0; i < propertys.Count; i++)
            {
                this._propertys[i].Text = propertys[i].Content;
                // Black while inactive, as in ResetName.
                this._propertys[i].Foreground = this._isValidate ? propertys[i].FontColor : System.Windows.Media.Brushes.Black;
                this._propertys[i].FontSize = propertys[i].ContentFontSize;
                this._propertys[i].FontWeight = propertys[i].ContentFontWeight;
                this._propertys[i].Width = propertys[i].ContentWidth;
            }
        }
        
        /// <summary>
        /// 双击有效显示/无效显示转换
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DoubleClicked(object sender, MouseButtonEventArgs e)
        {
            // Going inactive changes only foregrounds, mark strokes and opacity; fills and text
            // content stay as they are.
            if (this._isValidate) // 设置为失效
            {
                Name.Foreground = System.Windows.Media.Brushes.Black;
                foreach (object item in MarkContainer.Children)
                {
                    Shape shape = (Shape)item;
                    if (null != shape)
                    {
                        shape.Stroke = System.Windows.Media.Brushes.Black;
                    }
                }

                foreach (TextBlock tb in this._propertys)
                {
                    tb.Foreground = System.Windows.Media.Brushes.Black;
                }

                this.Opacity = 0.4;

                this._isValidate = false;
            }
            else // 设置为有效
            {
                // Re-activation reads _legend, so it needs an earlier UpdateLegendData; the first
                // double-click deactivates and does not touch _legend.
                Name.Foreground = this._legend.Channel.FontColor;
                foreach (object item in MarkContainer.Children)
                {
                    Shape shape = (Shape)item;
                    if (null != shape)
                    {
                        shape.Stroke = this._legend.Mark.BorderColor;
                    }
                }

                // Relies on _propertys having the same count as _legend.Propertys, which
                // UpdateLegendData ensures.
                for (int i = 0; i < this._propertys.Count; i++)
                {
                    this._propertys[i].Foreground = this._legend.Propertys[i].FontColor;
                }
                this.Opacity = 1;

                this._isValidate = true;
            }

            // The event is raised after the flip, so State carries the new value.
            LegendStateChangedEventArgs ie = new LegendStateChangedEventArgs(this._isValidate);

            // Skipped when no handler is subscribed.
            if (null != this.LegendStateChanged)
            {
                LegendStateChanged.Invoke(this, ie);
            }
        }
    }
    /// <summary>
    /// 图例状态发生改变参数
    /// </summary>
    public class LegendStateChangedEventArgs : System.EventArgs
    {
        /// <summary>
        /// 当前状态，有效或无效
        /// </summary>
        public bool State
        {
            get;
            // Set only through the constructor.
            private set;
        }
        /// <summary>
        /// 图例状态发生改变
        /// </summary>
        /// <param name="state">状态</param>
        public LegendStateChangedEventArgs(bool state)
        {
            State = state;
        }
    }
}
