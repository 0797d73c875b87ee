/// <summary>
/// The hidden-string lookup under the other names 002's and 014's callers use for it (Get is in 024's StringTable.cs).
/// </summary>
internal static partial class StringTable
{
    internal static string plg(int id) => GetString(id);
    internal static string cyu(int id) => GetString(id);
}
