/// <summary>
/// Holds static defaults and a NamedAction that runs DrawOffsetRectangle. That method reads four
/// numbers in turn from a.iys().yqi(). It starts at the current point shifted right by the first
/// number, moves the second point by the second and third numbers, and moves the third point down y
/// by the fourth. It then passes the six coordinates to fim, makes the last point current and calls
/// yql. For example, (10,20) with 1,2,3,4 gives (11,20), (13,23) and (13,27).
/// </summary>
static class ShapeRenderer
{
    public static readonly byte DefaultMargin = 31;
    public static readonly byte? OptionalMargin = default;

    static readonly bool defaultEnabled = true;
    static readonly bool defaultVisible = true;

    static readonly NamedAction shapeRenderer = new NamedAction(StringTable.plg(-908918343), DrawOffsetRectangle);

    public static bool IsDefaultEnabled() => defaultEnabled;

    public static bool IsDefaultVisible() => defaultVisible;

    public static NamedAction GetShapeRenderer() => shapeRenderer;

    public static void DrawOffsetRectangle(OperationContext a)
    {
        double b;
        double c;
        double d;
        double e;
        double f;
        double g;

        var h = a.iys().yqi();
        var i = a.iys().yqi();
        var l = a.iys().yqi();
        var m = a.iys().yqi();

        b = a.iyq().X + h;
        c = a.iyq().Y;
        d = b + i;
        e = c + l;
        f = d;
        g = e + m;

        a.iyo().fim(b, c, d, e, f, g);
        a.iyr(new Point2(f, g));
        a.iys().yql();
    }
}
