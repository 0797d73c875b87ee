/*
 * Holds fixed byte codes and two switched-off flags read through getters. It also holds one
 * prebuilt Command whose action moves a single number from the canvas's PostScriptStack onto its
 * other stack.
 */
using System;

internal static class ProcessingConstants
{
    public static readonly byte FormFeedCode = 12;

    public static readonly byte? ControlCode = 17;

    /// <summary>
    /// Readonly and false, so GetEnableTracing always returns false; enableVerbose follows the same
    /// rule.
    /// </summary>
    private static readonly bool enableTracing = false;

    private static readonly bool enableVerbose = false;

    private static readonly Command valueProcessor = new Command(StringTable.GetString(873876703), new Action<CharStringCanvas>(CopyMeasure));

    public static bool GetEnableTracing()
    {
        return enableTracing;
    }

    public static bool GetEnableVerbose()
    {
        return enableVerbose;
    }

    public static Command GetValueProcessor()
    {
        return valueProcessor;
    }

    public static void CopyMeasure(CharStringCanvas canvas)
    {
        // The popped top value is pushed onto GetStack(), so one value moves from one stack to the
        // other.
        double value = canvas.PostScriptStack().PopTop();
        canvas.GetStack().Push(value);
    }
}
