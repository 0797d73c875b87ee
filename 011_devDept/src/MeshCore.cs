/// <summary>
/// The layer a mesher run is called from (DomainGraph, PathSolver and MeshBuilder2 take it as
/// their calling layer).
/// </summary>
internal static class MeshCore
{
    internal sealed class MeshContext
    {
        public MeshContext()
        {
        }

        /// <summary>
        /// Whether the calling layer hands its own edges to the run (then the front is polished
        /// and the smallest score recomputed at once). A context built here is the top layer of
        /// the run and hands no edges.
        /// </summary>
        public bool aalu()
        {
            return false;
        }

        /// <summary>
        /// Puts the per-node values in the new node order: entry k takes the value of old node
        /// order[k], or 0 when that node had none (as DomainGraph.TryAddPoints does for samples).
        /// Empty values stay empty. Returns false when the values cannot be resized.
        /// </summary>
        public static bool aalw(IDoubleVector values, UIntVector order)
        {
            if (values.IsEmpty())
                return true;

            // The copy constructor shares the buffer, so the old values are read out first.
            uint oldCount = values.GetLength();
            double[] old = new double[oldCount];
            for (uint k = 0u; k < oldCount; k++)
                old[k] = values.GetAt(k);
            uint count = order.GetLength();

            if (!values.Resize(count))
                return false;

            for (uint k = 0u; k < count; k++)
            {
                uint node = order.GetValueAt(k);
                values.SetAt(k, (node < oldCount) ? old[node] : 0.0);
            }
            return true;
        }
    }
}
