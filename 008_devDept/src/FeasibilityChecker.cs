using System;
using System.Collections.Generic;

#nullable disable
internal static class FeasibilityChecker
{
  /// <summary>
  /// Returns true when every non-negative stored offset points at its object header. On false,
  /// offsets is replaced by a merged map only if the xref table yields entries; otherwise it keeps
  /// the original map.
  /// </summary>
  public static bool TryGetFeasibleCounts(
    ByteReader reader,
    cen document,
    ILogSink log,
    out IReadOnlyDictionary<NodeKey, long> offsets)
  {
    offsets = document.aqiq;
    if (FeasibilityChecker.ValidateOffsets(reader, document.aqiq, log))
      return true;
    IReadOnlyDictionary<NodeKey, long> xrefOffsets = XrefReader.ReadXrefTable(reader);
    if (xrefOffsets.Count > 0)
    {
      Dictionary<NodeKey, long> dictionary = new Dictionary<NodeKey, long>();
      // Xref entries override the stored ones. Negative stored entries survive only for keys the
      // xref table lacks. An empty stored map gives an empty result.
      foreach (KeyValuePair<NodeKey, long> keyValuePair in document.aqiq)
      {
        if (keyValuePair.Value < 0L)
          dictionary[keyValuePair.Key] = keyValuePair.Value;
        foreach (KeyValuePair<NodeKey, long> xrefEntry in (IEnumerable<KeyValuePair<NodeKey, long>>) xrefOffsets)
          dictionary[xrefEntry.Key] = xrefEntry.Value;
      }
      offsets = (IReadOnlyDictionary<NodeKey, long>) dictionary;
    }
    return false;
  }

  private static bool ValidateOffsets(ByteReader reader, IReadOnlyDictionary<NodeKey, long> offsets, ILogSink log)
  {
    // A null map counts as valid.
    if (offsets == null)
      return true;
    foreach (KeyValuePair<NodeKey, long> entry in (IEnumerable<KeyValuePair<NodeKey, long>>) offsets)
    {
      NodeKey key = entry.Key;
      long offset = entry.Value;
      // Negative offsets are not file positions and are skipped.
      if (offset >= 0L && !FeasibilityChecker.IsOffsetValid(reader, key, offset))
      {
        log.__n34f0d28fe476fe6d0a6f71f4(string.Format(ResourceStrings.GetString(984655080), (object) key, (object) offset) + ResourceStrings.GetString(984655187));
        return false;
      }
    }
    return true;
  }

  private static bool IsOffsetValid(ByteReader reader, NodeKey key, long offset)
  {
    // Offsets below 6 are rejected without reading.
    if (offset < 6L)
      return false;
    long number = key.fxm();
    long generation = key.fxn();
    long originalPosition = reader.__n576a631556cfa12bf0209923();
    string expected = ValueConversions.FormatRange(number, generation);
    try
    {
      if (offset >= reader.__n0ab2ad11a942f7aa7889d9fc())
      {
        reader.__nd9c77b4e71b964c749dccddc(originalPosition);
        return false;
      }
      reader.__nd9c77b4e71b964c749dccddc(offset);
      if (TokenReader.IsWhitespace(reader.__ne3e9f8be262b810e4f675d29()))
        reader.__n3f42ecfc3a24a7eebc0100bf();
      if (TokenReader.MatchesAhead(reader, expected))
      {
        reader.__nd9c77b4e71b964c749dccddc(originalPosition);
        return true;
      }
    }
    catch (Exception)
    {
    }
    finally
    {
      // The reader position is always restored here, and any exception while probing counts as an
      // invalid offset.
      reader.__nd9c77b4e71b964c749dccddc(originalPosition);
    }
    return false;
  }
}
