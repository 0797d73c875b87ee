/*
 * Static defaults: a default level of 9, a null optional level, fixed true and false flags, and
 * one shared Command that pairs a StringTable text with ApplyRule.
 */
using System;

internal static class SharedDefaults
{
    public static readonly byte DefaultLevel = 9;
    public static readonly byte? OptionalLevel = null;

    private static readonly bool disabled = false;
    private static readonly bool enabled = true;
    private static readonly Command defaultRule = new Command(StringTable.lha(873876849), new Action<CharStringCanvas>(ApplyRule));

    public static bool IsDisabled()
    {
        return disabled;
    }

    public static bool IsEnabled()
    {
        return enabled;
    }

    public static Command GetDefaultRule()
    {
        return defaultRule;
    }

    /// <summary>
    /// Closes the last path on the canvas and clears its stack; the canvas must hold at least one
    /// path.
    /// </summary>
    public static void ApplyRule(CharStringCanvas canvas)
    {
        canvas.GetPaths()[canvas.GetPaths().Count - 1].Close();
        canvas.GetStack().Clear();
    }
}
