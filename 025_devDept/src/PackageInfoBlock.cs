/*
 * Describes a package by its version, flags, two BlockInfo names and three sizes, plus arrays of
 * sections, entries and extras.
 */
using System.Diagnostics;

internal struct PackageInfoBlock
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public ushort Version;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Flags;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public BlockInfo FirstName;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public BlockInfo SecondName;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint FirstSize;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint SecondSize;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint ThirdSize;
  /// <summary>
  /// Arrays are references, so copying this struct shares them rather than duplicating them, and a
  /// default instance leaves them null.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public MaterialEntry[] Sections;
  /// <summary>
  /// Sections and Entries each have a separate count field, while Extras has none.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint SectionCount;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public BlockInfo[] Entries;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint EntryCount;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public BlockInfo[] Extras;
}
