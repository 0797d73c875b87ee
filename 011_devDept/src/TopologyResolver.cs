/*
 * Assigns a route value to each index in a vector, using a pool of neighbouring entries gathered
 * from the builder. Indices are filtered by builder.FilterByValue, and the survivors'
 * neighbourhoods are collected into merged. An oversized pool first goes through a separate
 * MeshBuilder2 run. A RouteSolver built on the deduplicated, shuffled pool then answers one query
 * per index, storing each result through work, and the input vector is cleared afterwards.
 */
#pragma warning disable

internal sealed class TopologyResolver {

    public TopologyResolver () {
    }

    public static void Refine (UIntVector indices, MeshBuilder2 builder, Configuration.MeshSource source) {
        if (indices.IsEmpty ())
            return;

        UIntVector merged;
        uint end;
        uint index;
        Configuration.ErrorCatalog catalog;
        uint count;
        uint item;
        BoundedWork work;
        Context2 context = builder.GetPoints ();
        work = builder.GetValues ();
        merged = new UIntVector ();
        UIntVector patch = new UIntVector ();
        RouteSolver solver;
        uint previousLength;
        BoundedRandom random;
        uint route;
        bool closed = false;
        // FilterByValue with false returns the end of the kept prefix, and the vector is truncated
        // to it. If nothing remains there is no work.
        end = builder.FilterByValue (indices.GetBaseOffset (), indices.GetEndOffset (), indices, false);
        indices.Resize (end - indices.GetBaseOffset ());
        if (indices.IsEmpty ())
            return;

        count = indices.GetLength ();
        index = 0;
        for (; index < count; index++) {
            item = indices.GetValueAt (index);
            builder.ComputeNeighborhood (item, patch, ref closed, uint.MaxValue);
            previousLength = merged.GetLength ();
            // Entries from previousLength onward are treated as just added: they are sorted,
            // deduplicated and filtered only among themselves. Duplicates across different items
            // remain until the global pass further down.
            builder.CopyNeighbors (patch, merged.GetBaseOffset (), merged);
            end = merged.GetBaseOffset () + previousLength;
            ArrayFiller.Sort(end, merged.GetEndOffset (), merged);
            merged.Resize (ArrayFiller.Unique(end, merged.GetEndOffset (), merged) - merged.GetBaseOffset ());
            end = builder.FilterByValue (end, merged.GetEndOffset (), merged, true);
            merged.Resize (end - merged.GetBaseOffset ());
        }
        // A pool larger than REFERENCE_DIM goes through the mesher run, and aalx is called only
        // when the catalog reports no error. indices is then filtered again and count recomputed,
        // which may end the method early.
        if (merged.GetLength () > System.Convert.ToUInt32 (ConfigHost.DimensionSettings.REFERENCE_DIM)) {
            MeshBuilder2 mesher = new MeshBuilder2 ();
            catalog = new Configuration.ErrorCatalog ();
            catalog.NodeData = context;
            catalog.NodeFlags = merged;
            mesher.Options.gvq = Configuration.MeshOptions.ow.cax;
            mesher.Options.gwd = 6u;
            mesher.RunLight (catalog, source);
            if (!catalog.HasError ()) {
                MeshCore.MeshContext.aalx (catalog.NodeData, catalog.gxa, catalog.PatchData, catalog.PatchFlags, work, indices);
            }
            end = builder.FilterByValue (indices.GetBaseOffset (), indices.GetEndOffset (), indices, false);
            indices.Resize (end - indices.GetBaseOffset ());
            count = indices.GetLength ();
            if (count == 0) {
                return;
            }
        }
        solver = new RouteSolver ();
        // The fixed seed 1 means the same pool is shuffled the same way on every call.
        random = new BoundedRandom (1u);
        ArrayFiller.Sort(merged.GetBaseOffset (), merged.GetEndOffset (), merged);
        merged.Resize (ArrayFiller.Unique(merged.GetBaseOffset (), merged.GetEndOffset (), merged) - merged.GetBaseOffset ());
        MeshElementUtils.Shuffle (merged, random);
        solver.Initialize (context, merged);
        index = 0;
        for (; index < count; index++) {
            item = indices.GetValueAt (index);
            route = solver.Query (item);
            // Each item's query result is written through work.
            work.SetValue (item, work, route);
        }
        // Empties the caller's vector once every index has been routed.
        indices.Clear ();
    }
}
