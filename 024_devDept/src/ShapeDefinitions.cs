/// <summary>
/// Defines one path command whose builder turns four stacked operands into a cubic curve added to
/// the canvas's last path, along with fixed fill, stroke and mask values. BuildPath takes dx1, dx2,
/// dy2 and dy3 from the bottom of the stack: from the current point (0,0), the operands 10, 20, 30,
/// 40 give the points (10,0), (30,30) and (30,70). It then moves the current point to the end point
/// and clears the stack.
/// </summary>
internal static class ShapeDefinitions
{
    public static readonly byte FlagMask = 31;

    public static readonly byte? OptionalMask = null;

    private static readonly bool isFilled = true;

    private static readonly bool isStroked = true;

    private static readonly Command shape = new Command(StringTable.lha(873862975), BuildPath);

    public static bool IsFilled()
    {
        return isFilled;
    }

    public static bool IsStroked()
    {
        return isStroked;
    }

    public static Command GetShape()
    {
        return shape;
    }

    public static void BuildPath(CharStringCanvas canvas)
    {
        double dx1 = canvas.GetStack().PopBottom();
        double dx2 = canvas.GetStack().PopBottom();
        double dy2 = canvas.GetStack().PopBottom();
        double dy3 = canvas.GetStack().PopBottom();

        double x1 = canvas.GetCurrentPoint().GetX() + dx1;
        double y1 = canvas.GetCurrentPoint().GetY();
        double x2 = x1 + dx2;
        double y2 = y1 + dy2;
        double x3 = x2;
        double y3 = y2 + dy3;

        canvas.GetPaths()[canvas.GetPaths().Count - 1].CurveTo(x1, y1, x2, y2, x3, y3);
        canvas.SetCurrentPoint(new DoublePoint(x3, y3));
        canvas.GetStack().Clear();
    }
}
