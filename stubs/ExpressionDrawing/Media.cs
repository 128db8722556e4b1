// Stand-in for the Blend SDK enums in Microsoft.Expression.Media (Microsoft.Expression.Drawing.dll).
namespace Microsoft.Expression.Media
{
    /// <summary>How an arc's thickness is given: in pixels, or as a fraction of the radius.</summary>
    public enum UnitType
    {
        Pixel,
        Percent,
    }

    /// <summary>The end of a LineArrow: Flat ends the line with no head, Triangle draws a filled head.</summary>
    public enum ArrowType
    {
        Flat,
        Triangle,
    }
}
