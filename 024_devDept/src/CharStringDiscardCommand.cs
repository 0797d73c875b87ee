/// <summary>
/// Defines a command that discards a canvas's stack contents, registered as one shared Command
/// pairing a name from StringTable with ApplyDefinition; both enable flags are fixed true.
/// </summary>
internal sealed class CharStringDiscardCommand
{
    public CharStringDiscardCommand()
    {
    }

    public static readonly byte DefaultWeight = 0x0C;
    public static readonly byte? DefaultPriority = 0x01;

    private static readonly bool PrimaryEnabled = true;
    private static readonly bool SecondaryEnabled = true;
    /// <summary>
    /// Built once, and GetDefinition returns this same instance every call.
    /// </summary>
    private static readonly Command definition = new Command(StringTable.lha(873876761), new System.Action<CharStringCanvas>(ApplyDefinition));

    public static bool IsPrimaryEnabled()
    {
        return PrimaryEnabled;
    }

    public static bool IsSecondaryEnabled()
    {
        return SecondaryEnabled;
    }

    public static Command GetDefinition()
    {
        return definition;
    }

    public static void ApplyDefinition(CharStringCanvas canvas)
    {
        // Six bottom pops run first, then Clear drops whatever remains, so the stack ends empty if
        // the pops succeed.
        canvas.GetStack().PopBottom();
        canvas.GetStack().PopBottom();
        canvas.GetStack().PopBottom();
        canvas.GetStack().PopBottom();
        canvas.GetStack().PopBottom();
        canvas.GetStack().PopBottom();
        canvas.GetStack().Clear();
    }
}
