/*
 * Static defaults for a style: a width byte, an empty optional marker, grid and axis flags that
 * are always true, and a named action that runs ApplyStyle.
 */
using System;

internal static class DefaultStyle
{
    public static readonly byte DefaultWidth = 13;

    public static readonly byte? OptionalMarker = default;

    private static readonly bool gridVisible = true;

    private static readonly bool axisVisible = true;

    private static readonly NamedAction defaultConfig = new NamedAction(StringTable.Get(-908896050), new System.Action<OperationContext>(ApplyStyle));

    public static bool IsGridVisible() => gridVisible;

    public static bool IsAxisVisible() => axisVisible;

    public static NamedAction GetDefaultConfig() => defaultConfig;

    /// <summary>
    /// Pops two numbers. The first one popped sets the horizontal value and the advance (first, 0),
    /// and the second sets the vertical value. Clear then drops any operands that are left.
    /// </summary>
    public static void ApplyStyle(OperationContext context)
    {
        double first = context.GetOperands().PopNumber();
        double second = context.GetOperands().PopNumber();
        context.SetHorizontalValue(first);
        context.SetVerticalValue(second);
        context.SetAdvance(new Point2(first, 0));
        context.GetOperands().Clear();
    }
}
