/*
 * Registers a character-string command, named by a StringTable.lha string, whose handler sets
 * glyph metrics; the flags and constants are fixed values returned by accessors.
 */
using System;

internal static class SideBearingWidthCommand
{
    public static readonly byte MaxDepth = 13;
    public static readonly byte? OptionalValue = null;
    private static readonly bool _isActive = true;
    private static readonly bool _isReady = true;
    private static readonly Command _registration = new Command(StringTable.lha(873876833), new Action<CharStringCanvas>(ApplyCameraState));

    public static bool IsActive()
    {
        return _isActive;
    }

    public static bool IsReady()
    {
        return _isReady;
    }

    public static Command GetRegistration()
    {
        return _registration;
    }

    /// <summary>
    /// Takes the two oldest stack values: the first is the left side bearing, the second is the
    /// width, and the current point moves to (bearing, 0). Example: a stack of 50 600 gives bearing
    /// 50, width 600 and point (50, 0). The rest of the stack is then cleared.
    /// </summary>
    public static void ApplyCameraState(CharStringCanvas canvas)
    {
        double first = canvas.GetStack().PopBottom();
        double second = canvas.GetStack().PopBottom();
        canvas.SetLeftSideBearing(first);
        canvas.SetWidth(second);
        canvas.SetCurrentPoint(new DoublePoint(first, 0d));
        canvas.GetStack().Clear();
    }
}
