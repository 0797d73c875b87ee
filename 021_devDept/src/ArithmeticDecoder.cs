/*
 * Holds several pieces of model handling that share the Element2, ControlPoint and StringResolver
 * helpers. Two Element2 records take fields from comma-separated Data text through an Initial,
 * Parsed and Complete state machine. A grouping step turns the ControlPoint children of each
 * Assembly2 into named point lists, which are then written out as index-list records. CurveSource
 * lets ModelBase callers read a Segment's length and points. ArithmeticDecoder reads 32-bit words
 * from a BitStreamReader and narrows a 16-bit interval for each symbol, using counts from a
 * LayerIndex chosen by a context that each decoded symbol updates; escape symbols in context 0 are
 * replaced by values from a separate list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Record whose Data carries at least three comma-separated fields; the second becomes
/// referenceIndex and the third becomes referenceText.
/// </summary>
internal sealed class ValueRecord2 : Element2
{
    private int referenceIndex;
    private string referenceText;

    internal ValueRecord2(int code, string name, string data, Hashtable bList) : base(code, name, data, bList)
    {
        this.referenceIndex = -1;
        this.referenceText = null;
        // Runs one step of the state machine at once; when State starts at Initial, that step
        // parses Data, and a later call is needed to reach Complete.
        this.ResolveState();
    }

    internal override void ResolveState()
    {
        this.IsResolved = false;
        switch (this.State)
        {
            case ParseState.Initial:
                {
                    string input = this.Data;
                    string field = string.Empty;
                    int result = -1;
                    // Each SplitTopLevelComma call takes the next field off the front of input.
                    // Every field is trimmed and loses its first character, so an empty field
                    // makes Remove throw. The first field is read only to be skipped.
                    ValueTextHelper.SplitTopLevelComma(ref input, ref field);
                    field = field.Trim();
                    field = field.Remove(0, 1);
                    ValueTextHelper.SplitTopLevelComma(ref input, ref field);
                    field = field.Trim();
                    field = field.Remove(0, 1);
                    // TryParse sets result to 0 on failure, so a field "x" (left as "" after
                    // Remove) gives referenceIndex 0, not -1.
                    int.TryParse(field, out result);
                    this.referenceIndex = result;
                    ValueTextHelper.SplitTopLevelComma(ref input, ref field);
                    field = field.Trim();
                    field = field.Remove(0, 1);
                    this.referenceText = field;
                    this.IsResolved = false;
                    this.State = ParseState.Parsed;
                    break;
                }
            case ParseState.Parsed:
                {
                    // Only null blocks completion; an empty referenceText still moves the record
                    // to Complete.
                    if (this.referenceText != null)
                    {
                        this.IsResolved = true;
                        this.State = ParseState.Complete;
                    }
                    break;
                }
            case ParseState.Complete:
                {
                    this.IsResolved = true;
                    break;
                }
        }
    }
}

internal sealed class PathGroup
{
    private string name;
    private List<HomogeneousPoint> points;

    internal PathGroup()
    {
        this.points = new List<HomogeneousPoint>();
    }

    private void SetName(string value)
    {
        this.name = value;
    }

    /// <summary>
    /// Hands back the group's own list rather than a new one, so changes made through result also
    /// change the group.
    /// </summary>
    public void GetSegments(ref List<HomogeneousPoint> result)
    {
        result = this.points;
    }

    /// <summary>
    /// Hashtable gives its keys in no defined order, so groups are added in no fixed order. Every
    /// key must be an int or the foreach cast throws. An assembly with children but no ControlPoint
    /// among them still yields a group, just with no points.
    /// </summary>
    internal static void CollectGroups(Hashtable elements, ref List<PathGroup> groups)
    {
        foreach (int key in elements.Keys)
        {
            Assembly2 assembly;
            PathGroup group;
            Element2 element = elements[key] as Element2;
            if (element is Assembly2)
            {
                assembly = element as Assembly2;
                if (assembly == null)
                {
                    continue;
                }
                List<Element2> children = assembly.Elements;
                if (children.Count <= 0)
                {
                    continue;
                }
                group = new PathGroup();
                foreach (Element2 child in children)
                {
                    if (child is ControlPoint)
                    {
                        HomogeneousPoint point = new HomogeneousPoint((ControlPoint)child);
                        group.AddPoint(point);
                    }
                }
                group.SetName(assembly.Name);
                groups.Add(group);
            }
        }
    }

    private void AddPoint(HomogeneousPoint point)
    {
        this.points.Add(point);
    }

    /// <summary>
    /// Returns 0 and writes nothing for an empty group; otherwise it writes one line and returns
    /// the id that BeginRecord handed out.
    /// </summary>
    internal int WriteSummary()
    {
        int recordId = 0;
        if ((this.points != null) && (this.points.Count > 0))
        {
            List<int> indices = new List<int>();
            foreach (HomogeneousPoint point in this.points)
            {
                // Each point is mapped back to an index through its coordinates, so the record
                // lists indices in the group's point order.
                int index = ControlPoint.GetIndex(point.GetCoordinates());
                indices.Add(index);
            }
            string data = string.Empty;
            ValueTextHelper.AppendPrefixedIntList(indices, ref data);
            string record = string.Empty;
            // BeginRecord fills record with the line's opening text and returns its id; the id
            // text and the index list are then formatted onto the end of that text.
            recordId = ModelExporter.BeginRecord(StringResolver.Lookup(966216592), ref record);
            string idText = StringResolver.Lookup(966216571) + Convert.ToString(recordId);
            string body = string.Format(StringResolver.Lookup(966216526), idText, data);
            record = record + body;
            ModelExporter.GetOutput().WriteLine(record);
        }
        return recordId;
    }
}

internal sealed class CurveSource : ModelBase
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Segment Parameters = new Segment();

    public CurveSource(Segment segment)
    {
        // Replaces the field's default Segment with one built from the argument.
        this.Parameters = new Segment(segment);
    }

    public override Transform2 GetTransform()
    {
        return Transform2.None;
    }

    public override double GetTolerance()
    {
        // The tolerance is simply the segment's length, so a segment of length 4 reports 4.
        double length = this.Parameters.Length();
        return length;
    }

    public override Coord3 CreateMatrix(double x)
    {
        Coord3 point = new Coord3(this.Parameters.PointAt(x));
        return point;
    }
}

internal sealed class MaskedIndexTable
{
    public MaskedIndexTable(int id, IList<int> indices)
    {
    }

    public static MaskedIndexTable FromSource(EntitySnapshot snapshot)
    {
        return new MaskedIndexTable(snapshot.GetSource().GetId(), IndexReader.ReadMasked16Indices(snapshot, ElementKind2.GA));
    }
}

internal sealed class ArithmeticDecoder
{
    public static IList<int> DecodeSymbols(BitStreamReader reader)
    {
        int low;
        int high;
        int code;
        int buffer;
        int[] word;
        int bitsLeft;
        int[] bounds;
        SymbolRange symbol;
        int context;
        int escapeIndex;
        IList<int> escapeValues;
        int i;
        List<int> result = new List<int>();
        LayerIndex index = new LayerIndex(reader.GetContext());
        code = 0;
        low = 0;
        high = 0xffff;
        buffer = 0;
        bitsLeft = 0;
        // Sets how many symbols are decoded. The result can be shorter, because an escape symbol
        // in a nonzero context adds nothing.
        int count = reader.ChooseValue();
        context = 0;
        bounds = new int[3];
        escapeIndex = 0;
        escapeValues = reader.GetIndexList();
        word = reader.ReadWord();
        if (word == null)
        {
            throw new ArgumentException(StringResolver.Lookup(966225153));
        }
        // The top 16 bits of the first word fill code at once. The rest stays in buffer, shifted
        // up, so bitsLeft is set to 16 whatever word[1] held.
        buffer = word[0];
        bitsLeft = word[1];
        code = (buffer >> 0x10) & 0xffff;
        buffer = buffer << 0x10;
        bitsLeft = 0x10;
        for (i = 0; i < count; i++)
        {
            // Scales code's position in [low, high] to the context's total count. With low 0, high
            // 0xffff, code 0x8000 and a total of 10, target is (32769*10-1)/65536 = 4, which
            // FindSymbol maps to a symbol and its cumulative bounds.
            int target = ((((code - low) + 1) * index.GetCount(context)) - 1) / ((high - low) + 1);
            symbol = index.FindSymbol(context, target, bounds);
            int range = (high - low) + 1;
            // bounds holds the symbol's start, end and total counts. For bounds {2,5,10} on the
            // full range of 65536, high becomes 32767 and low becomes 13107.
            high = low + (((range * bounds[1]) / bounds[2]) - 1);
            low = low + ((range * bounds[0]) / bounds[2]);
            while (true)
            {
                // Shifting continues while the top bits of low and high agree. When they differ,
                // it continues only in the near-underflow case, where low is 01... and high is
                // 10...; otherwise the loop ends. In the example above, low 0x3333 and high 0x7FFF
                // share a top bit, shift to 0x6666 and 0xFFFF, and then stop.
                if ((~(high ^ low) & 0x8000) <= 0)
                {
                    if (((low & 0x4000) <= 0) || ((high & 0x4000) != 0))
                    {
                        break;
                    }
                    // Underflow step: flips bit 14 of code, clears it in low and sets it in high,
                    // so the next shift widens the interval around its middle.
                    code ^= 0x4000;
                    code &= 0xffff;
                    low &= 0x3fff;
                    low &= 0xffff;
                    high |= 0x4000;
                    high &= 0xffff;
                }
                low = (low << 1) & 0xffff;
                high = (high << 1) & 0xffff;
                high |= 1;
                high &= 0xffff;
                code = (code << 1) & 0xffff;
                // A fresh word is read only when buffer is empty; a null word means the stream ran
                // out and throws.
                if (bitsLeft == 0)
                {
                    word = reader.ReadWord();
                    if (word == null)
                    {
                        throw new ArgumentException(StringResolver.Lookup(966225153));
                    }
                    buffer = word[0];
                    bitsLeft = word[1];
                }
                // The top bit of buffer is fed into the lowest bit of code.
                code |= (buffer >> 0x1f) & 1;
                buffer = buffer << 1;
                bitsLeft--;
            }
            // Kind -2 marks an escape. In a nonzero context it only changes the context; in
            // context 0 it takes the next value from escapeValues and throws when that list is
            // used up.
            if (!((symbol.GetKind() == -2) && (context > 0)))
            {
                if ((symbol.GetKind() == -2) && (escapeIndex >= escapeValues.Count))
                {
                    throw new ArgumentException(StringResolver.Lookup(966225148) + i.ToString() + StringResolver.Lookup(966179966) + count.ToString());
                }
                result.Add((symbol.GetKind() == -2) && (escapeIndex < escapeValues.Count) ? escapeValues[escapeIndex++] : symbol.GetValue());
            }
            // The decoded symbol chooses the context that the next symbol is read in.
            context = symbol.GetNextContext();
        }
        return result;
    }
}

internal sealed class PatternRecord : Element2
{
    private int referenceIndex;

    internal PatternRecord(int code, string name, string data, Hashtable bList) : base(code, name, data, bList)
    {
        this.referenceIndex = -1;
        this.ResolveState();
    }

    /// <summary>
    /// Counts matches that do not overlap, scanning left to right. "aaaa" with "aa" gives 2,
    /// because the index jumps past each match. An empty pattern gives 0.
    /// </summary>
    public static int CountOccurrences(string text, string pattern)
    {
        int count = 0;
        if (pattern.Length > 0 && text.Contains(pattern))
        {
            for (int i = 0; i < text.Length; i++)
            {
                if ((text.Substring(i).Length >= pattern.Length) && text.Substring(i, pattern.Length).Equals(pattern))
                {
                    count++;
                    i += pattern.Length - 1;
                }
            }
        }
        return count;
    }

    internal override void ResolveState()
    {
        this.IsResolved = false;
        switch (this.State)
        {
            case ParseState.Initial:
                {
                    // Skips the first two fields and parses the third as referenceIndex; like
                    // ValueRecord2, each field loses its first character, and an unparsable field
                    // gives 0.
                    string input = this.Data;
                    string field = string.Empty;
                    int result = -1;
                    ValueTextHelper.SplitTopLevelComma(ref input, ref field);
                    field = field.Trim();
                    field = field.Remove(0, 1);
                    ValueTextHelper.SplitTopLevelComma(ref input, ref field);
                    field = field.Trim();
                    field = field.Remove(0, 1);
                    ValueTextHelper.SplitTopLevelComma(ref input, ref field);
                    field = field.Trim();
                    field = field.Remove(0, 1);
                    int.TryParse(field, out result);
                    this.referenceIndex = result;
                    this.IsResolved = false;
                    this.State = ParseState.Parsed;
                    return;
                }
            case ParseState.Parsed:
                {
                    // Parsed leaves the state unchanged, so IsResolved stays false here; only a
                    // record already in Complete reports true.
                    return;
                }
            case ParseState.Complete:
                {
                    this.IsResolved = true;
                    return;
                }
        }
    }
}
