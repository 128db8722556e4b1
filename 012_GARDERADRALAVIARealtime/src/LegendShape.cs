/*
 * Lists the four mark shapes a legend entry can draw.
 */
namespace GARDERA.DRALAVIA.Realtime
{
    /// <summary>
    /// 图例标记形状
    /// </summary>
    public enum LegendShape
    {
        Line = 0,
        Triangle = 1,
        RecTangle = 2,
        Ellipse = 3,
    }
}
