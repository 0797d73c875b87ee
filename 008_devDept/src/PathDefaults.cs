using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

internal static class PathDefaults
{
    public static readonly byte Precision = 8;
    public static readonly byte? FallbackTag = null;
    private static readonly bool enabled = true;
    private static readonly bool visible = true;
    private static readonly NamedHandler descriptor = new NamedHandler(ResourceStrings.GetString(984688240), new Action<ItemIndex>(ApplyRelativeCurve));
    public static bool IsEnabled()
    {
        return enabled;
    }

    public static bool IsVisible()
    {
        return visible;
    }

    public static NamedHandler GetDescriptor()
    {
        return descriptor;
    }

    /// <summary>
    /// Appends a curve whose points are each relative to the previous point, not all to the current
    /// point. From current point (10, 20) with operands 1 2 3 4 5 6, the points are (11, 22), (14,
    /// 26) and (19, 32), and (19, 32) becomes the current point.
    /// </summary>
    public static void ApplyRelativeCurve(ItemIndex engine)
    {
        // The six reads must keep this order: x1, y1, x2, y2, x3, y3.
        var x1 = engine.GetCurrentItem().GetX() + engine.GetPrimaryBuffer().ReadDouble();
        var y1 = engine.GetCurrentItem().GetY() + engine.GetPrimaryBuffer().ReadDouble();
        var x2 = x1 + engine.GetPrimaryBuffer().ReadDouble();
        var y2 = y1 + engine.GetPrimaryBuffer().ReadDouble();
        var x3 = x2 + engine.GetPrimaryBuffer().ReadDouble();
        var y3 = y2 + engine.GetPrimaryBuffer().ReadDouble();
        // Extends the last item, so at least one item must already exist.
        engine.GetItems()[engine.GetItems().Count - 1].CurveTo(x1, y1, x2, y2, x3, y3);
        engine.SetCurrentItem(new Point2D2(x3, y3));
        // Clears the operands so they do not carry into the next step.
        engine.GetPrimaryBuffer().Clear();
    }
}
