using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;

internal static class PathOperators
{
    public static readonly byte DefaultDepth = 30;

    public static readonly byte? DefaultLimit = null;

    private static readonly bool hasFirstFlag = true;

    private static readonly bool hasSecondFlag = true;

    private static readonly NamedHandler handler = new NamedHandler(ResourceStrings.GetString(984688466), HandleCurve);

    public static bool GetHasFirstFlag()
    {
        return hasFirstFlag;
    }

    public static bool GetHasSecondFlag()
    {
        return hasSecondFlag;
    }

    public static NamedHandler GetHandler()
    {
        return handler;
    }

    /// <summary>
    /// This curve starts vertically and ends horizontally. The first control point sits straight
    /// above or below the current point, and the end point shares the second control point's y.
    /// From (10, 20) with operands 5, 3, 4, 6 the points are (10, 25), (13, 29) and (19, 29).
    /// </summary>
    public static void HandleCurve(ItemIndex context)
    {
        double dy1 = context.GetPrimaryBuffer().Shift();
        double dx2 = context.GetPrimaryBuffer().Shift();
        double dy2 = context.GetPrimaryBuffer().Shift();
        double dx3 = context.GetPrimaryBuffer().Shift();

        double x1 = context.GetCurrentItem().GetX();
        double y1 = context.GetCurrentItem().GetY() + dy1;
        double x2 = x1 + dx2;
        double y2 = y1 + dy2;
        double x3 = x2 + dx3;
        double y3 = y2;

        // The curve is added to the last path, so at least one path must already exist.
        context.GetItems()[context.GetItems().Count - 1].CurveTo(x1, y1, x2, y2, x3, y3);
        context.SetCurrentItem(new Point2D2(x3, y3));
        // The operands are consumed, so the buffer is emptied for the next operator.
        context.GetPrimaryBuffer().Clear();
    }
}
