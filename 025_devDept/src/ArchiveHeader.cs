/*
 * Groups an archive header's counts, entry and record arrays, flags and title into one class.
 */
using System.Runtime.InteropServices;

/// <summary>
/// Sequential layout keeps marshaled fields in declaration order, so reordering them changes the
/// layout.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal sealed class ArchiveHeader
{
    public uint HeaderCount;

    public HeaderEntry[] Headers;

    public uint RecordCount;

    public PackedEntryHeader[] Records;

    public uint Flags;

    public string Title;
}
