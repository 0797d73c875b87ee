/*
 * Holds fixed flags and levels plus one command that draws a relative cubic curve on a
 * CharStringCanvas.
 */
using System;

internal static class TransformOps
{
    public static readonly byte DefaultLevel = 8;
    public static readonly byte? OptionalLevel = null;

    private static readonly bool supported = true;

    private static readonly bool available = true;

    private static readonly Command defaultShape = new Command(StringTable.GetString(873862697), new Action<CharStringCanvas>(AppendCurveSegment));

    public static bool IsSupported()
    {
        return supported;
    }

    public static bool IsAvailable()
    {
        return available;
    }

    public static Command GetDefaultShape()
    {
        return defaultShape;
    }

    /// <summary>
    /// Takes six operands from the bottom of the stack as three deltas, each relative to the
    /// previous point. Starting at (10,10) with operands 1 to 6, the points are (11,12), (14,16)
    /// and (19,22). At least one path must exist, since the curve goes onto the last one. The end
    /// point becomes current and the stack is cleared.
    /// </summary>
    public static void AppendCurveSegment(CharStringCanvas canvas)
    {
        double x1, y1, x2, y2, x3, y3;
        double dx1 = canvas.GetStack().PopBottom();
        double dy1 = canvas.GetStack().PopBottom();
        double dx2 = canvas.GetStack().PopBottom();
        double dy2 = canvas.GetStack().PopBottom();
        double dx3 = canvas.GetStack().PopBottom();
        double dy3 = canvas.GetStack().PopBottom();
        x1 = canvas.GetCurrentPoint().GetX() + dx1;
        y1 = canvas.GetCurrentPoint().GetY() + dy1;
        x2 = x1 + dx2;
        y2 = y1 + dy2;
        x3 = x2 + dx3;
        y3 = y2 + dy3;
        canvas.GetPaths()[canvas.GetPaths().Count - 1].CurveTo(x1, y1, x2, y2, x3, y3);
        canvas.SetCurrentPoint(new DoublePoint(x3, y3));
        canvas.GetStack().Clear();
    }
}
