/*
 * Checks that each stored object offset really points at that object by seeking there and matching
 * text built from the key's number and generation. If any offset fails, the offsets from
 * XrefReader.ReadXrefTable are used instead, along with the document's negative entries. The
 * reader's position is restored after every probe.
 */
using System;
using System.Collections.Generic;

#nullable disable
internal static class FeasibilityChecker
{
  public static bool TryGetFeasibleCounts(
    ByteReader reader,
    cen document,
    ILogSink log,
    out IReadOnlyDictionary<NodeKey, long> offsets)
  {
    // offsets is replaced only when the re-read table is non-empty, and true is returned only when
    // the stored offsets pass.
    offsets = document.aqiq;
    if (FeasibilityChecker.ValidateOffsets(reader, document.aqiq, log))
      return true;
    IReadOnlyDictionary<NodeKey, long> xrefOffsets = XrefReader.ReadXrefTable(reader);
    if (xrefOffsets.Count > 0)
    {
      Dictionary<NodeKey, long> dictionary = new Dictionary<NodeKey, long>();
      foreach (KeyValuePair<NodeKey, long> keyValuePair in document.aqiq)
      {
        // Negative document entries are kept, and entries from the re-read table take precedence
        // for any key.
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
    if (offsets == null)
      return true;
    foreach (KeyValuePair<NodeKey, long> entry in (IEnumerable<KeyValuePair<NodeKey, long>>) offsets)
    {
      NodeKey key = entry.Key;
      long offset = entry.Value;
      // Negative offsets are not probed; the first failing one is logged and stops the check.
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
    // Offsets below 6 are rejected without seeking.
    if (offset < 6L)
      return false;
    long number = key.fxm();
    long generation = key.fxn();
    long originalPosition = reader.GetPosition();
    string expected = ValueConversions.FormatRange(number, generation);
    try
    {
      if (offset >= reader.GetLength())
      {
        reader.Seek(originalPosition);
        return false;
      }
      reader.Seek(offset);
      // One whitespace byte before the expected text is skipped.
      if (TokenReader.IsWhitespace(reader.GetCurrentByte()))
        reader.Advance();
      if (TokenReader.MatchesAhead(reader, expected))
      {
        reader.Seek(originalPosition);
        return true;
      }
    }
    catch (Exception)
    {
    }
    finally
    {
      // Restores the position on every path, including exceptions, which count as an invalid
      // offset.
      reader.Seek(originalPosition);
    }
    return false;
  }
}
