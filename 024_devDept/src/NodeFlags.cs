/// <summary>
/// Flags of a RenderSettings snapshot; IncludeBackup turns on the last flag of its FormatSpec.
/// </summary>
[System.Flags]
internal enum NodeFlags
{
    None = 0,
    IncludeBackup = 1
}
