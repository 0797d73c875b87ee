/*
 * Points at one MatrixRecord by id in a shared registry. A record built from text resolves in
 * stages: one Resolve call parses the id from Body, a later call looks it up, and after that
 * Resolve only marks the record active. The array constructors build the MatrixRecord directly and
 * pass null when no extra array is given. LogTransformCount has the matrix emit itself and writes
 * a labelled line holding the result.
 */
using System.Collections;

internal sealed class TransformRecord : CachedNode
{
    internal MatrixRecord Transform;
    private int transformId;

    internal TransformRecord(int id, string name, string body, Hashtable registry)
        : base(id, name, body, registry)
    {
        this.transformId = -1;
        Resolve();
    }

    public TransformRecord(double[] matrix, double[] offset)
    {
        this.Transform = new MatrixRecord(matrix, offset, null);
    }

    public TransformRecord(double[] matrix, double[] offset, double[] extra)
    {
        this.Transform = new MatrixRecord(matrix, offset, extra);
    }

    internal override void Resolve()
    {
        this.IsActive = false;
        switch (this.Kind)
        {
            default:
                return;
            case ParseState2.Unparsed:
                string list = this.Body;
                // Drops leading characters until the first marker no longer occurs, then deletes
                // one character wherever the second marker is found.
                int num = list.IndexOf(StringTable.Get(-908939393));
                while (num > -1)
                {
                    list = list.Remove(0, 1);
                    num = list.IndexOf(StringTable.Get(-908939393));
                }
                num = list.IndexOf(StringTable.Get(-908939401));
                while (num > -1)
                {
                    list = list.Remove(num, 1);
                    num = list.IndexOf(StringTable.Get(-908939401));
                }
                string word = string.Empty;
                ArgumentText.SplitFirstField(ref list, ref word);
                word = word.Trim();
                // The field's first character is dropped before parsing; TryParse leaves 0 on
                // failure, so -1 is restored.
                word = word.Remove(0, 1);
                if (!int.TryParse(word, out this.transformId))
                    this.transformId = -1;
                this.IsActive = false;
                this.Kind = ParseState2.Parsed;
                return;
            case ParseState2.Parsed:
                // Only a MatrixRecord under the id resolves the record; otherwise Kind stays
                // Parsed and the next Resolve retries.
                this.Transform = FindById(this.transformId, this.Registry) as MatrixRecord;
                if (this.Transform != null)
                {
                    this.IsActive = true;
                    this.Kind = ParseState2.Resolved;
                    return;
                }
                break;
            case ParseState2.Resolved:
                this.IsActive = true;
                break;
        }
    }

    internal int LogTransformCount()
    {
        int count = 0;
        string list2 = string.Empty;
        // Emit's result is formatted into the line, while the method returns WriteLabel's count.
        int emitted = this.Transform.Emit();
        string word = string.Format(StringTable.Get(-908857990), emitted);
        count = GeometryExporter.WriteLabel(StringTable.Get(-908858001), ref list2);
        list2 += word;
        GeometryExporter.GetWriter().WriteLine(list2);
        return count;
    }
}
