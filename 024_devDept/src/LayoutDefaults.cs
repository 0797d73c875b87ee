/*
 * Exposes fixed defaults and a Command that ties a string-table name to ApplyPathCommand, a
 * handler for an indexed operator on a CharStringCanvas. The handler pops an index and an argument
 * count from the canvas stack, then that many arguments, and branches on the index. Index 0 ends a
 * flex sequence by turning the seven collected flex points into two curve segments. Index 1 starts
 * a flex sequence and index 2 records the current point. Index 3 and any other index reload the
 * PostScript stack with the popped arguments.
 */
using System;
using System.Collections.Generic;

internal static class LayoutDefaults
{
    public static readonly byte DefaultCode = 12;
    public static readonly byte? OptionalCode = 16;

    private static readonly bool _legacyMode = false;
    private static readonly bool _strictMode = false;
    /// <summary>
    /// Built during type initialization; the Command holds a delegate to ApplyPathCommand.
    /// </summary>
    private static readonly Command _command = new Command(StringTable.Get(873876600), ApplyPathCommand);

    public static bool IsLegacyMode()
    {
        return _legacyMode;
    }

    public static bool IsStrictMode()
    {
        return _strictMode;
    }

    public static Command CommandDescriptor()
    {
        return _command;
    }

    public static void ApplyPathCommand(CharStringCanvas canvas)
    {
        // The index is popped first, then the count, then count arguments, so the arguments are
        // listed top of stack first.
        var index = (int)canvas.GetStack().PopTop();
        var count = (int)canvas.GetStack().PopTop();
        // A negative count makes the List constructor throw ArgumentOutOfRangeException.
        var arguments = new List<double>(count);
        for (var k = 0; k < count; k++)
        {
            arguments.Add(canvas.GetStack().PopTop());
        }

        switch (index)
        {
            case 0:
            {
                // Flexing is switched off before the point count is checked, so flex mode is off
                // even when a short sequence throws.
                canvas.SetFlexing(false);
                if (canvas.FlexPoints().Count < 7)
                {
                    throw new NotSupportedException(StringTable.Get(873876588));
                }

                var current = canvas.GetCurrentPoint();
                // Point 0 is made absolute from the current point, and point 1 is added to it and
                // made relative again. The first delta is therefore points 0 and 1 summed: current
                // (10,10), p0 (2,0) and p1 (3,1) give (5,1).
                var reference = canvas.FlexPoints()[0].Offset(current.GetX(), current.GetY());
                var first = canvas.FlexPoints()[1].Offset(reference.GetX(), reference.GetY());
                first = first.Offset(-current.GetX(), -current.GetY());

                canvas.GetStack().Push(first.GetX());
                canvas.GetStack().Push(first.GetY());
                // Points 2 and 3 are pushed as stored, unlike point 1, so they stay relative
                // deltas for the first curve.
                canvas.GetStack().Push(canvas.FlexPoints()[2].GetX());
                canvas.GetStack().Push(canvas.FlexPoints()[2].GetY());
                canvas.GetStack().Push(canvas.FlexPoints()[3].GetX());
                canvas.GetStack().Push(canvas.FlexPoints()[3].GetY());
                TransformOps.AppendCurveSegment(canvas);

                // Points 4 to 6 feed the second curve, which starts where the first one ended.
                canvas.GetStack().Push(canvas.FlexPoints()[4].GetX());
                canvas.GetStack().Push(canvas.FlexPoints()[4].GetY());
                canvas.GetStack().Push(canvas.FlexPoints()[5].GetX());
                canvas.GetStack().Push(canvas.FlexPoints()[5].GetY());
                canvas.GetStack().Push(canvas.FlexPoints()[6].GetX());
                canvas.GetStack().Push(canvas.FlexPoints()[6].GetY());
                TransformOps.AppendCurveSegment(canvas);

                // Flex points are cleared only after both curves have been appended.
                canvas.ClearFlexPoints();
                return;
            }
            case 1:
                // Starting flex clears the PostScript stack and seeds it with the current point
                // before flexing is enabled.
                canvas.PostScriptStack().Clear();
                canvas.PostScriptStack().Push(canvas.GetCurrentPoint().GetX());
                canvas.PostScriptStack().Push(canvas.GetCurrentPoint().GetY());
                canvas.SetFlexing(true);
                return;
            case 2:
                canvas.PostScriptStack().Push(canvas.GetCurrentPoint().GetX());
                canvas.PostScriptStack().Push(canvas.GetCurrentPoint().GetY());
                return;
            case 3:
                // Exactly one argument is required; any other count throws before the PostScript
                // stack is touched.
                if (arguments.Count != 1)
                {
                    throw new InvalidOperationException(StringTable.Get(873876635));
                }

                canvas.PostScriptStack().Clear();
                canvas.PostScriptStack().Push(arguments[0]);
                return;
            default:
                // Any other index replaces the PostScript stack with the arguments in the order
                // they were popped.
                canvas.PostScriptStack().Clear();
                for (var k = 0; k < arguments.Count; k++)
                {
                    canvas.PostScriptStack().Push(arguments[k]);
                }
                return;
        }
    }
}
