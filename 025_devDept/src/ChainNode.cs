/*
 * Holds a chain record that parses a text expression into an ordinal and a list of child indices,
 * resolves them against a record dictionary into a source record and child records, and writes
 * itself through a StepExporter. ClearDirty advances Kind one stage per call, from Unparsed to
 * Parsed to Resolved, so callers must invoke it repeatedly until Resolved. EvaluateAndLog writes
 * the children first through AppendChildCodes, then the source, then one line combining the source
 * code with the child codes.
 */
using System.Collections.Generic;

internal sealed class ChainRecord : ParsedRecord
{
  /// <summary>
  /// Position of the source record, read from the first token of the expression; stays -1 until
  /// parsing succeeds, and becomes 0 if that token does not parse.
  /// </summary>
  internal int Ordinal;
  internal ParsedRecord Source;
  /// <summary>
  /// Parsed child positions in text order; -1 marks an item that did not parse, so positions stay
  /// aligned with the text.
  /// </summary>
  internal List<int> ChildIndices;
  internal List<ParsedRecord> Children;

  /// <summary>
  /// Clears every resolved field and then runs one ClearDirty step for the current Kind, so further
  /// calls are needed to finish resolving.
  /// </summary>
  internal ChainRecord(int id, string expression, Dictionary<int, ParsedRecord> records, ref int position, bool force)
    : base(id, StringLookup.GetString(1159742809), expression, records, ref position, force)
  {
    this.Ordinal = -1;
    this.Source = (ParsedRecord) null;
    this.ChildIndices = (List<int>) null;
    this.Children = (List<ParsedRecord>) null;
    this.ClearDirty(records, force);
  }

  /// <summary>
  /// Builds a record straight from an edge: Children is copied into a new list, and ChildIndices
  /// stays null, which makes AppendChildCodes use these children directly.
  /// </summary>
  public ChainRecord(Edge2 edge, List<ParsedRecord> children)
  {
    this.Source = edge.mpn;
    this.Children = new List<ParsedRecord>();
    foreach (ParsedRecord child in children)
      this.Children.Add(child);
  }

  internal override void ClearDirty(Dictionary<int, ParsedRecord> records, bool force)
  {
    // IsDirty is cleared first, and only the step that resolves the record, or any call once it is
    // Resolved, sets it again.
    this.IsDirty = false;
    switch (this.Kind)
    {
      case ParseState.Unparsed:
        string expression = this.Expression;
        string ordinalText = string.Empty;
        // Splits off the first token; after trimming, its first character is dropped and the rest
        // is read as the ordinal, so " x7" gives 7, and an empty token makes Remove throw.
        TextScanner.yeq(ref expression, ref ordinalText);
        string trimmedOrdinal = ordinalText.Trim();
        string ordinalDigits = trimmedOrdinal.Remove(0, 1);
        int ordinal;
        int.TryParse(ordinalDigits, out ordinal);
        this.Ordinal = ordinal;
        // The child list is the text between the first open marker and the first close marker;
        // Substring needs both found, with the close marker after the open one.
        int openIndex = expression.IndexOf(StringLookup.GetString(1159768709));
        int closeIndex = expression.IndexOf(StringLookup.GetString(1159768733));
        this.ChildIndices = new List<int>();
        string childList = expression.Substring(openIndex + 1, closeIndex - openIndex - 1);
        string itemText = string.Empty;
        // Each pass takes one item off the list, and the loop ends when the list is empty; "x12"
        // becomes 12, while "xy" fails TryParse and is stored as -1.
        while (childList.Length > 0)
        {
          TextScanner.yeq(ref childList, ref itemText);
          string trimmedItem = itemText.Trim();
          string itemDigits = trimmedItem.Remove(0, 1);
          int parsed;
          int childIndex;
          if (int.TryParse(itemDigits, out parsed))
          {
            childIndex = parsed;
          }
          else
          {
            childIndex = -1;
          }
          this.ChildIndices.Add(childIndex);
        }
        this.IsDirty = false;
        this.Kind = ParseState.Parsed;
        break;
      case ParseState.Parsed:
        // Resolves the ordinal and every child index through FindByIndex, including -1 entries.
        this.Source = this.FindByIndex(this.Ordinal, records);
        this.Children = new List<ParsedRecord>();
        for (int index = 0; index < this.ChildIndices.Count; ++index)
        {
          int key = this.ChildIndices[index];
          ParsedRecord child = this.FindByIndex(key, records);
          this.Children.Add(child);
        }
        // Children was just assigned, so the record reaches Resolved only if the source lookup
        // found a record; otherwise it stays Parsed and the next call repeats the lookups.
        if (this.Source != null && this.Children != null)
        {
          this.IsDirty = true;
          this.Kind = ParseState.Resolved;
        }
        break;
      case ParseState.Resolved:
        this.IsDirty = true;
        break;
    }
  }

  internal int EvaluateAndLog(StepExporter session)
  {
    // Stays -1 when Source matches none of the types below; the first matching type decides which
    // write method supplies the code.
    int code = -1;
    string output = string.Empty;
    string text = string.Empty;
    this.AppendChildCodes(ref text, session);
    if (this.Source is LeafNodeE)
      code = (this.Source as LeafNodeE).tlz(session);
    else if (this.Source is AngleDimension)
      code = (this.Source as AngleDimension).adhu(session);
    else if (this.Source is PointDimension)
      code = (this.Source as PointDimension).nxm(session);
    else if (this.Source is LeafNodeC)
      code = (this.Source as LeafNodeC).kwg(session);
    else if (this.Source is CurveDimension)
      code = (this.Source as CurveDimension).nej(session, false);
    else if (this.Source is LeafNodeD)
      code = (this.Source as LeafNodeD).adbz(session);
    else if (this.Source is PlaneRecord)
      code = (this.Source as PlaneRecord).WriteRecord(session);
    else if (this.Source is BlockDimension)
      code = (this.Source as BlockDimension).qbv(session);
    else if (this.Source is DimensionEntry)
      code = (this.Source as DimensionEntry).WriteCommand(session);
    else if (this.Source is Binding)
      code = (this.Source as Binding).WriteEntry(session);
    // The entity is written after the children and the source, so the handle it returns comes
    // after theirs; output holds the text that precedes the formatted line.
    int handle = session.WriteEntity(StringLookup.GetString(1159838239), ref output);
    string line = string.Format(StringLookup.GetString(1159833878), (object) code, (object) text);
    string message = output + line;
    session.GetWriter().WriteLine(message);
    return handle;
  }

  /// <summary>
  /// Writes every child through the first-written matching method and appends the collected codes,
  /// formatted by TextScanner.yep, to text.
  /// </summary>
  private void AppendChildCodes(ref string text, StepExporter session)
  {
    List<int> codes = new List<int>();
    // Reading Children.Count needs Children to be set, even when ChildIndices drives the loop.
    _ = this.Children.Count;
    // Parsed records count their stored indices, and edge-built records, with null ChildIndices,
    // count their copied children.
    int childCount = this.ChildIndices != null ? this.ChildIndices.Count : this.Children.Count;
    for (int index = 0; index < childCount; ++index)
    {
      // Looks up by stored index with no dictionary, unlike ClearDirty, so the lookup depends on
      // state FindByIndex already holds. A node built from an edge has no indices and uses its
      // copied children directly.
      ParsedRecord child = this.ChildIndices != null
        ? this.FindByIndex(this.ChildIndices[index], (Dictionary<int, ParsedRecord>) null)
        : this.Children[index];
      // The checks are independent ifs, not else-ifs: a child matching two types adds two codes,
      // and a child matching none adds nothing, so codes can be shorter or longer than the child
      // count.
      int leafECode;
      if (child is LeafNodeE)
      {
        leafECode = (child as LeafNodeE).tlz(session);
        codes.Add(leafECode);
      }
      int bqzCode;
      if (child is bqz)
      {
        bqzCode = (child as bqz).yxq(session);
        codes.Add(bqzCode);
      }
      int angleCode;
      if (child is AngleDimension)
      {
        angleCode = (child as AngleDimension).adhu(session);
        codes.Add(angleCode);
      }
      int braCode;
      if (child is bra)
      {
        braCode = (child as bra).yxv(session);
        codes.Add(braCode);
      }
      int splineCode;
      if (child is SplineSegment)
      {
        splineCode = (child as SplineSegment).Describe(session);
        codes.Add(splineCode);
      }
      int bqxCode;
      if (child is bqx)
      {
        bqxCode = (child as bqx).ywd(session);
        codes.Add(bqxCode);
      }
      int lfCode;
      if (child is lf)
      {
        lfCode = (child as lf).fzm(session);
        codes.Add(lfCode);
      }
      int bpjCode;
      if (child is bpj)
      {
        bpjCode = (child as bpj).ykc(session);
        codes.Add(bpjCode);
      }
      int bhsCode;
      if (child is bhs)
      {
        bhsCode = (child as bhs).wax(session);
        codes.Add(bhsCode);
      }
      int leafCCode;
      if (child is LeafNodeC)
      {
        leafCCode = (child as LeafNodeC).kwg(session);
        codes.Add(leafCCode);
      }
      int dimensionEntryCode;
      if (child is DimensionEntry)
      {
        dimensionEntryCode = (child as DimensionEntry).WriteCommand(session);
        codes.Add(dimensionEntryCode);
      }
      int leafDCode;
      if (child is LeafNodeD)
      {
        leafDCode = (child as LeafNodeD).adbz(session);
        codes.Add(leafDCode);
      }
      int planeCode;
      if (child is PlaneRecord)
      {
        planeCode = (child as PlaneRecord).WriteRecord(session);
        codes.Add(planeCode);
      }
      int blockCode;
      if (child is BlockDimension)
      {
        blockCode = (child as BlockDimension).qbv(session);
        codes.Add(blockCode);
      }
      int curveCode;
      if (child is CurveDimension)
      {
        curveCode = (child as CurveDimension).nej(session, false);
        codes.Add(curveCode);
      }
      int rcCode;
      if (child is rc)
      {
        rcCode = (child as rc).idz(session);
        codes.Add(rcCode);
      }
      int xjCode;
      if (child is xj)
      {
        xjCode = (child as xj).jpb(session);
        codes.Add(xjCode);
      }
      int bindingCode;
      if (child is Binding)
      {
        bindingCode = (child as Binding).WriteEntry(session);
        codes.Add(bindingCode);
      }
    }
    string output = string.Empty;
    // The joined codes are appended after any text already present, and EvaluateAndLog places them
    // into the logged line.
    TextScanner.yep(codes, ref output);
    text += output;
  }
}
