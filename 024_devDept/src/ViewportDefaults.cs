/*
 * Registers a character-string command, named by a StringTable.lha string, whose handler ResetView
 * only clears the canvas stack; the remaining flags and constants are fixed values returned by
 * accessors.
 */
using System;

internal static class ViewportDefaults
{
    public static readonly byte BaseDepth = 12;
    public static readonly byte? OptionalCode = 0;
    private static readonly bool _isDisabled = false;
    private static readonly bool _isEnabled = true;
    private static readonly Command _registration = new Command(StringTable.lha(873876799), new Action<CharStringCanvas>(ResetView));

    public static bool IsDisabled()
    {
        return _isDisabled;
    }

    public static bool IsEnabled()
    {
        return _isEnabled;
    }

    public static Command GetRegistration()
    {
        return _registration;
    }

    public static void ResetView(CharStringCanvas canvas)
    {
        canvas.GetStack().Clear();
    }
}
