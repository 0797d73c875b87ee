/*
 * Links a matrix and an offset that live in a shared registry, referenced by id. A record built
 * from text resolves in stages over repeated Resolve calls. One call parses both ids from Body, a
 * later call finds them in the registry, and after that Resolve only marks the record active. The
 * array constructor builds both parts directly. LogMatrixInfo exports the matrix, writes the
 * offset as its own line, then writes a labelled line referencing both ids.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

internal sealed class TransformPairRecord : CachedNode
{
    internal CoordinateSet Matrix;
    internal Offset3 Offset;
    private int matrixId;
    private int offsetId;

    internal TransformPairRecord(int id, string name, string body, Hashtable registry)
        : base(id, name, body, registry)
    {
        this.matrixId = -1;
        this.offsetId = -1;
        Resolve();
    }

    internal TransformPairRecord(double[] matrix, double[] offset)
    {
        this.Matrix = new CoordinateSet(matrix);
        if (offset != null)
        {
            this.Offset = new Offset3(offset);
        }
    }

    internal override void Resolve()
    {
        // IsActive is cleared on every call and is set again only when both parts are found or the
        // record is already resolved.
        this.IsActive = false;
        switch (this.Kind)
        {
            // A Kind other than the three handled returns with IsActive false.
            default:
                return;
            case ParseState2.Unparsed:
                string list = this.Body;
                // Drops the first character until the marker no longer occurs, discarding text up
                // to at least the start of its last occurrence.
                int num = list.IndexOf(StringTable.Get(-908939393));
                while (num > -1)
                {
                    list = list.Remove(0, 1);
                    num = list.IndexOf(StringTable.Get(-908939393));
                }
                // Deletes one character at each position where the second marker is found, until
                // none remains.
                num = list.IndexOf(StringTable.Get(-908939401));
                while (num > -1)
                {
                    list = list.Remove(num, 1);
                    num = list.IndexOf(StringTable.Get(-908939401));
                }
                string word = string.Empty;
                // The first field is trimmed and its first character dropped before parsing;
                // TryParse writes 0 on failure, so -1 is restored explicitly.
                ArgumentText.SplitFirstField(ref list, ref word);
                word = word.Trim();
                word = word.Remove(0, 1);
                if (!int.TryParse(word, out this.matrixId))
                    this.matrixId = -1;
                ArgumentText.SplitFirstField(ref list, ref word);
                word = word.Trim();
                word = word.Remove(0, 1);
                if (!int.TryParse(word, out this.offsetId))
                    this.offsetId = -1;
                this.IsActive = false;
                // Parsing only advances Kind to Parsed; the registry lookup happens on a later
                // Resolve.
                this.Kind = ParseState2.Parsed;
                return;
            case ParseState2.Parsed:
                // An entry of another type becomes null through the as casts.
                this.Matrix = FindById(this.matrixId, this.Registry) as CoordinateSet;
                this.Offset = FindById(this.offsetId, this.Registry) as Offset3;
                // A missing offset becomes zeros, so only a missing matrix leaves the record
                // Parsed and inactive.
                if (this.Offset == null)
                {
                    double[] zero = new double[3];
                    this.Offset = new Offset3(zero);
                }
                if (this.Matrix != null && this.Offset != null)
                {
                    this.IsActive = true;
                    this.Kind = ParseState2.Resolved;
                    return;
                }
                // Kind stays Parsed, so the next Resolve retries the lookup.
                break;
            case ParseState2.Resolved:
                this.IsActive = true;
                break;
        }
    }

    /// <summary>
    /// Copies only the first three values, so values needs at least three elements; any extra ones
    /// are ignored.
    /// </summary>
    internal void SetLabeledValues(double[] values, string label)
    {
        this.IsInitialized = true;
        this.Coordinates = new double[3];
        this.Coordinates[0] = values[0];
        this.Coordinates[1] = values[1];
        this.Coordinates[2] = values[2];
        this.Tag = label;
    }

    internal int LogMatrixInfo()
    {
        string t, list;
        double[] offsetValues;
        // Exporting the matrix and writing the offset each yield an id that the label line then
        // references.
        int matrixRef = CoordinateSet.Export(this.Matrix.GetValues());
        int offsetRef = 0;
        // With no Offset, zeros are written.
        offsetValues = new double[3];
        if (this.Offset != null)
        {
            offsetValues = this.Offset.Values;
        }
        WriteOffset(offsetValues, ref offsetRef);
        list = string.Empty;
        int wordCount = GeometryExporter.WriteLabel(StringTable.Get(-908858852), ref list);
        List<int> texts = new List<int>();
        texts.Add(matrixRef);
        texts.Add(offsetRef);
        t = string.Empty;
        ArgumentText.AppendPrefixedInts(texts, ref t);
        // The first and last characters produced by AppendPrefixedInts are dropped, so only the
        // inner text goes on the label line.
        t = t.Remove(0, 1);
        t = t.Remove(t.Length - 1, 1);
        list += t;
        list += StringTable.Get(-908979082);
        GeometryExporter.GetWriter().WriteLine(list);
        // Returns WriteLabel's count, not the ids written.
        return wordCount;
    }

    private void WriteOffset(double[] values, ref int id)
    {
        // Only the first two components are written; the id from NextId returns to the caller
        // through the ref parameter. The invariant culture keeps the decimal separator the same on
        // every locale.
        double x = values[0];
        double y = values[1];
        id = GeometryExporter.NextId();
        string line = string.Format(StringTable.Get(-908858879), id,
            x.ToString(StringTable.Get(-908942919), CultureInfo.InvariantCulture.NumberFormat),
            y.ToString(StringTable.Get(-908942919), CultureInfo.InvariantCulture.NumberFormat));
        GeometryExporter.GetWriter().WriteLine(line);
    }
}
