/// <summary>
/// Represents an IGES type 508 loop as an array of boundary edges. To write it, the first
/// constructor is used and BuildParameterString emits the edge count followed by five integers per
/// edge. To read it, the second constructor creates an empty shell and ReadParameterData rebuilds
/// the edges from split parameter text. While reading, it also passes each referenced curve pointer
/// to MarkDependent.
/// </summary>
internal sealed class LoopEntity : devDept.Eyeshot.Iges.Entity {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public BoundaryEdge[] Edges;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal bool IsOuter;
    /// <summary>
    /// Keeps the given array itself, not a copy, as the loop's edges.
    /// </summary>
    public LoopEntity(BoundaryEdge[] edges, bool isOuter, string name) : base(StringResolver.GetString(-436470304), false, name, System.Drawing.Color.Black) {
        Edges = edges;
        IsOuter = isOuter;
        entityTypeNumber = 508;
        entityLabel = StringResolver.GetString(-436304458);
    }
    /// <summary>
    /// Edges stays null until ReadParameterData fills it.
    /// </summary>
    public LoopEntity(int pointer, int sequenceNumber) : base(pointer, 0, 0, 0, true, false, sequenceNumber) {
    }
    /// <summary>
    /// Gives the rtr field of every edge the same value.
    /// </summary>
    internal void SetAllEdgeValues(int value) {
        for (int i = 0; i < Edges.Length; i++) {
            Edges[i].rtr = value;
        }
    }
    public override void BuildParameterString(System.Collections.Generic.Dictionary<string, int> map) {
        base.BuildParameterString(map);
        int count = Edges.Length;
        AddIntegerParameter(count, ',');
        int i;
        BoundaryEdge edge;
        // Every edge but the last writes rtq, rtr, rts, rtt and a fixed 0, each followed by a
        // comma.
        for (i = 0; i < count - 1; i++) {
            edge = Edges[i];
            AddIntegerParameter(edge.rtq, ',');
            AddIntegerParameter(edge.rtr, ',');
            AddIntegerParameter(edge.rts, ',');
            AddIntegerParameter(edge.rtt, ',');
            AddIntegerParameter(0, ',');
        }
        edge = Edges[count - 1];
        AddIntegerParameter(edge.rtq, ',');
        AddIntegerParameter(edge.rtr, ',');
        AddIntegerParameter(edge.rts, ',');
        AddIntegerParameter(edge.rtt, ',');
        // The final value ends with ';' rather than ',', which closes the parameter record.
        AddIntegerParameter(0, ';');
    }
    public override void ReadParameterData(string data, System.Collections.Generic.List<devDept.Eyeshot.Iges.Entity> entities) {
        int index;
        string[] parts = devDept.Eyeshot.Iges.Entity.ajnm(data);
        int i, j;
        int count = IntParser.jif(parts[1]);
        // Each edge needs at least five values after the first two parts. With 12 parts the limit
        // is (12 - 2) / 5 = 2 edges, and a negative count also throws.
        if (count < 0 || count > (parts.Length - 2) / 5) {
            throw new System.IO.InvalidDataException();
        }
        Edges = new BoundaryEdge[count];
        index = 2;
        for (i = 0; i < count; i++) {
            int curveCount, curvePointer;
            // Reads four values in order. The third is stored minus one, so 1 becomes 0, and the
            // fourth becomes true only when it equals 1.
            BoundaryEdge edge = new BoundaryEdge(IntParser.jif(parts[index++]), IntParser.jif(parts[index++]), IntParser.jif(parts[index++]) - 1, IntParser.jif(parts[index++]) == 1);
            curveCount = IntParser.jif(parts[index++]);
            // Each curve takes two values, so the curve count may not exceed half of the remaining
            // parts. A zero or negative count reads no curves.
            if (curveCount > (parts.Length - index) / 2) {
                throw new System.IO.InvalidDataException();
            }
            if (curveCount > 0) {
                for (j = 0; j < curveCount; j++) {
                    // The first value of each pair is parsed and discarded; only the second value,
                    // a pointer, is passed to MarkDependent.
                    IntParser.jif(parts[index++]);
                    curvePointer = IntParser.jif(parts[index++]);
                    MarkDependent(curvePointer, entities);
                }
            }
            Edges[i] = edge;
        }
    }
}
