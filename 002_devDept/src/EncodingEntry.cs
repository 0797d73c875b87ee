/*
 * Parses an entry's text body into a numeric id and a symbolic flag, then looks up a wq object by
 * that id in the Registry. Each call to Resolve advances at most one state. An entry whose lookup
 * fails stays Parsed, so a later call can retry once the target is registered.
 */
using System.Collections;

/// <summary>
/// Moves from Pending to Parsed to Resolved, at most one step per call to
/// Resolve. IsActive is true only once Resolved.
/// </summary>
internal sealed class EncodingEntry : CachedNode
{
  internal int position;
  internal int length;
  internal bool IsSymbolic;
  internal wq glyph;

  /// <summary>
  /// One Resolve step runs right away, so a newly parsed entry can leave the constructor already
  /// past its initial state.
  /// </summary>
  public EncodingEntry(int type, string value, string fulltext, Hashtable mappedText) : base(type, value, fulltext, mappedText)
  {
    length = -1;
    IsSymbolic = false;
    glyph = null;

    Resolve();
  }

  /// <summary>
  /// Fills the fields directly without parsing; the first argument goes into position.
  /// </summary>
  public EncodingEntry(int type, int entryLength, bool symbolic)
  {
    this.position = type;
    this.length = entryLength;
    this.IsSymbolic = symbolic;
  }

  internal override void Resolve()
  {
    // Cleared first, so only the Resolved paths leave the entry active.
    IsActive = false;

    switch (Kind)
    {
      default:
        return;

      case ParseState2.Unparsed:
        string t = Body;
        // Characters are dropped from the front until this marker no longer occurs anywhere,
        // trimming the text through its last occurrence.
        int idx = t.IndexOf(StringTable.plg(-908939393));
        while (idx > -1)
        {
          t = t.Remove(0, 1);
          idx = t.IndexOf(StringTable.plg(-908939393));
        }

        // Every occurrence of the second marker is removed, wherever it is.
        idx = t.IndexOf(StringTable.plg(-908939401));
        while (idx > -1)
        {
          t = t.Remove(idx, 1);
          idx = t.IndexOf(StringTable.plg(-908939401));
        }

        string dummy = string.Empty;

        // The first three fields are split off and only the third is kept. Its first character is
        // dropped before parsing, and a failed parse leaves length at 0.
        ArgumentText.SplitFirstField(ref t, ref dummy);
        ArgumentText.SplitFirstField(ref t, ref dummy);
        ArgumentText.SplitFirstField(ref t, ref dummy);
        dummy = dummy.Trim();
        dummy = dummy.Remove(0, 1);

        int.TryParse(dummy, out length);

        ArgumentText.SplitFirstField(ref t, ref dummy);
        dummy = dummy.Trim();

        // The fourth field alone decides IsSymbolic.
        if (dummy == StringTable.plg(-908953456))
        {
          IsSymbolic = true;
        }
        else
        {
          IsSymbolic = false;
        }

        IsActive = false;
        Kind = ParseState2.Parsed;
        return;

      case ParseState2.Parsed:
        // The parsed length serves as the id to look up.
        glyph = FindById(length, Registry) as wq;

        if (glyph != null)
        {
          IsActive = true;
          Kind = ParseState2.Resolved;
          return;
        }

        break;

      case ParseState2.Resolved:
        IsActive = true;

        break;
    }
  }
}
