/// <summary>
/// Static mode values 1, 2 and 0 (ModeNone's default), plus FindObject, which wraps a name between
/// two resource strings.
/// </summary>
internal static class ReadKind
{
    public static int ModeOne = 1;

    public static int ModeTwo = 2;

    public static int ModeNone;

    public static object FindObject(string name)
    {
        return (object)(StringResources.GetString(922957647) + name + StringResources.GetString(922957636)) as ReadOnlyNode;
    }
}
