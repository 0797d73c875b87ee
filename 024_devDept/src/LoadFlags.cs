/// <summary>
/// Load state of the string table; Initialized is set once its static constructor has run.
/// </summary>
[System.Flags]
internal enum LoadFlags
{
    Initialized = 1
}
