/*
 * An IStringTable that always reports itself available, yet throws NotSupportedException from each
 * index-based lookup. GetIndexOf returns 0 for every name.
 */
using System;

internal sealed class ReadOnlyIndexMap : IStringTable
{
  private readonly int index;
  private readonly bool available = true;

  public ReadOnlyIndexMap(int mapIndex)
  {
    this.index = mapIndex;
  }

  public bool IsAvailable()
  {
    return available;
  }

  public string GetFontName(int index)
  {
    throw new NotSupportedException(StringTable.plg(-908916911));
  }

  public string GetFamilyName(int index)
  {
    throw new NotSupportedException(StringTable.plg(-908916911));
  }

  public int GetGlyphIndex(int index)
  {
    throw new NotSupportedException(StringTable.plg(-908916911));
  }

  public int GetIndexOf(string displayName)
  {
    return 0;
  }
}
