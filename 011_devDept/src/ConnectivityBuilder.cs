internal sealed class ConnectivityBuilder {
    public ConnectivityBuilder() {
    }
    /// <summary>
    /// Labels the connected components of the vertices in buffer. labels is cleared first, and with
    /// no vertices nothing else is done.
    /// </summary>
    public void ComputeComponents(IndexedBuffer buffer, UIntVector labels, bool renumber) {
        uint count = buffer.GetLastIndex();
        UIntVector degrees = new UIntVector();
        uint remaining = count;
        System.Tuple<uint, uint> seed = new System.Tuple<uint, uint>(0u, 0u);
        uint traceState = 0u;
        labels.Clear();
        labels.Reserve(count, 1u);
        if (remaining == 0u) {
            return;
        }
        buffer.CopyInto(degrees);
        uint position = degrees.GetBaseOffset();
        // Vertices of degree 0 are marked with uint.MaxValue and taken off the remaining count.
        for (uint i = 0u; i < count; i++, position++) {
            if (degrees.GetValueAt(position) == 0u) {
                degrees.SetAt(position, uint.MaxValue);
                remaining--;
            }
        }
        TraversalVisitor visitor = new TraversalVisitor(buffer, degrees, labels);
        while (remaining != 0u) {
            seed = new System.Tuple<uint, uint>(ArrayFiller.MinElement(degrees.GetBaseOffset(), degrees.GetEndOffset(), degrees) - degrees.GetBaseOffset(), seed.Item2);
            ComponentTraversal.TraceComponent(buffer, degrees, ref seed, ref traceState);
            // Each pass subtracts the vertices FloodFill reports. The loop ends once every vertex
            // with edges has been counted.
            remaining -= ComponentTraversal.FloodFill(buffer, seed.Item1, visitor);
        }
        if (renumber) {
            ArrayFiller.Renumber(labels.GetBaseOffset(), labels.GetEndOffset(), labels);
        }
    }
}
