/// <summary>
/// The hidden-string lookup under the names 002's callers use for it.
/// </summary>
internal static partial class StringTable
{
    internal static string Get(int id) => GetString(id);

    internal static string plg(int id) => GetString(id);
}
