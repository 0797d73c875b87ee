using System;
using System.Collections.Generic;
using System.Diagnostics;

internal static class RelativeLineToCommand
{
    #region Fields

    public static readonly byte DefaultPrecision = 5;
    public static readonly byte? DefaultOptionalValue = default;

    private static readonly bool isEnabled = true;
    private static readonly bool isVisible = true;
    private static readonly Command pointCommand = new Command(StringTable.GetString(873861571), new Action<CharStringCanvas>(AddOffsetPoint));

    #endregion

    #region Methods

    public static bool IsEnabled()
    {
        return isEnabled;
    }

    public static bool IsVisible()
    {
        return isVisible;
    }

    public static Command GetPointCommand()
    {
        return pointCommand;
    }

    /// <summary>
    /// The first popped number offsets X and the second offsets Y. Current point (10, 20) with pops
    /// 3 then 4 adds (13, 24). At least one subpath must exist. The new point becomes current, so
    /// the next offset chains from it. Remaining operands are discarded.
    /// </summary>
    public static void AddOffsetPoint(CharStringCanvas arg)
    {
        double x,
            y;
        double dx = arg.GetStack().PopBottom();
        double dy = arg.GetStack().PopBottom();
        x = arg.GetCurrentPoint().GetX() + dx;
        y = arg.GetCurrentPoint().GetY() + dy;
        arg.GetPaths()[arg.GetPaths().Count - 1].LineTo(x, y);
        arg.SetCurrentPoint(new DoublePoint(x, y));
        arg.GetStack().Clear();
    }

    #endregion
}
