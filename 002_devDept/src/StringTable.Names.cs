/// <summary>
/// The hidden-string lookup under the other name 002's callers use for it (Get is in 024's StringTable.cs).
/// </summary>
internal static partial class StringTable
{
    internal static string plg(int id) => GetString(id);
}
