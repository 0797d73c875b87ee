/*
 * Static helpers that edit a block of vertex coordinates and the index grids that point into it.
 * The offset, project and scale edits turn each selected index into a storage position: start
 * index plus index times stride. They rewrite three coordinates there, after padding the block to
 * three rows if needed. Grid inputs are flattened into first-seen unique index lists by UnionInto,
 * which drops the uint.MaxValue padding value. Clustering, vertex compaction and row filtering
 * return negative codes for bad input. They rewrite the referencing grids through a label or map
 * vector so the grids keep naming the right vertices.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Contains list of mesh manipulation methods.
/// </summary>
internal static class MeshOperations {

    /// <summary>
    /// Offset every vertex referenced by the grid along the direction passed.
    /// </summary>
    /// <param name="inputMesh"></param>
    /// <param name="direction"></param>
    /// <param name="maskUnmask"></param>
    public static int MarkBelowThreshold(Geometry2 inputMesh, double[] direction, PixelGrid maskUnmask) {
        UIntVector indices = new UIntVector();
        UIntVector ignoreVertices = new UIntVector();
        // Flattens the grid into a list of unique vertex indices, with padding excluded, and hands
        // it to the list overload.
        UnionInto(indices, maskUnmask, ignoreVertices);
        return MarkBelowThreshold(inputMesh, direction, indices);
    }

    /// <summary>
    /// Offset masked vertices along the direction passed.
    /// </summary>
    /// <param name="inputMesh"></param>
    /// <param name="direction"></param>
    /// <param name="maskUnmask"></param>
    /// <returns>Number of vertices changed</returns>
    public static int MarkBelowThreshold(Geometry2 inputMesh, double[] direction, UIntVector maskUnmask) {
        uint m;
        int offsetVertices;
        uint nVert = inputMesh.GetCount();
        offsetVertices = 0;

        // Returns 0 without touching the mesh when it is empty, when VectorMath.Contains finds 0.0
        // in direction, or when the mask is empty.
        if (inputMesh.IsEmpty())
            return 0;

        if (VectorMath.Contains(direction, 0.0))
            return 0;

        if (maskUnmask.IsEmpty())
            return 0;

        // Pads the block to three rows, filled with 0.0, so the three-coordinate write below stays
        // inside each vertex.
        if (inputMesh.GetRows() < 3)
            inputMesh.ReshapeFill(3, inputMesh.GetCount(), 0.0);

        uint vertDim = inputMesh.GetStride();
        uint chan = inputMesh.GetStartIndex();

        for (m = maskUnmask.GetBaseOffset(); m != maskUnmask.GetEndOffset(); m++) {
            // Indices at or past the vertex count are skipped and not counted. For example, with
            // start index 0 and stride 3, index 4 maps to storage position 12.
            if (maskUnmask.GetValueAt(m) < nVert) {
                uint v = chan + Convert.ToUInt32(maskUnmask.GetValueAt(m) * vertDim);

                // An index listed twice here is offset and counted twice; the grid overload avoids
                // this by deduplicating first.
                VectorKernels.AccumulateTriple(0, direction, v, inputMesh);
                offsetVertices++;
            }
        }

        return offsetVertices;
    }

    /// <summary>
    /// Return number of vertices changed
    /// </summary>
    /// <param name="inputMesh"></param>
    /// <param name="base"></param>
    /// <param name="target"></param>
    /// <param name="maskUnmask"></param>
    /// <returns></returns>
    public static int ApplyStepDelta(Geometry2 inputMesh, double[] @base, double[] target, UIntVector maskUnmask) {
        uint m;
        uint v;
        int translateVertices;
        // The frame is built from target; its RotationPlusIdentity matrix is what moves each
        // vertex below.
        Frame dragPlane = new Frame(target);
        uint nVert = inputMesh.GetCount();
        translateVertices = 0;
        double[] vect = new double[3];
        double[] projected = new double[3];

        if (inputMesh.IsEmpty())
            return 0;

        // Returns 0 for an empty mesh or when target contains 0.0; an empty mask just leaves the
        // loop with nothing to do.
        if (VectorMath.Contains(target, 0.0))
            return 0;

        if (inputMesh.GetRows() < 3)
            inputMesh.ReshapeFill(3, inputMesh.GetCount(), 0.0);

        uint vertDim = inputMesh.GetStride();
        uint chan = inputMesh.GetStartIndex();

        for (m = maskUnmask.GetBaseOffset(); m != maskUnmask.GetEndOffset(); m++) {
            if (maskUnmask.GetValueAt(m) < nVert) {
                v = chan + Convert.ToUInt32(maskUnmask.GetValueAt(m) * vertDim);

                // The vertex is taken relative to base into vect. projected is cleared so the
                // product starts from zero, and the matrix times vect is accumulated into it. base
                // and projected then pass through CopyWhole, and the three components are written
                // back over the vertex.
                VectorKernels.DiffTriple(v, inputMesh, 0, @base, 0, vect);
                VectorMath.Fill(0.0, projected);
                ArrayMath.AccumulateUnitProduct(dragPlane.RotationPlusIdentity, vect, projected, 1);
                VectorKernels.CopyWhole(@base, projected);
                VectorKernels.CopyThree(0, projected, v, inputMesh);
                translateVertices++;
            }
        }

        return translateVertices;
    }

    /// <summary>
    /// Grid form: deduplicates the grid's indices, without padding, so each vertex is moved once,
    /// then applies the list overload.
    /// </summary>
    public static int ApplyStepDelta(Geometry2 inputMesh, double[] @base, double[] target, PixelGrid maskUnmask) {
        UIntVector indices = new UIntVector();
        PixelGrid ignoreVertices = new PixelGrid();
        UnionInto(indices, maskUnmask, ignoreVertices);
        return ApplyStepDelta(inputMesh, @base, target, indices);
    }

    /// <summary>
    /// Scale masked vertices about the anchor point.
    /// </summary>
    /// <param name="inputMesh"></param>
    /// <param name="anchor"></param>
    /// <param name="scale"></param>
    /// <param name="maskUnmask"></param>
    /// <returns></returns>
    public static int ApplyScaledUpdate(Geometry2 inputMesh, double[] anchor, double scale, UIntVector maskUnmask) {
        uint m;
        uint v = 0;
        uint vertDim = 0;
        uint chan = 0;
        double[] src = new double[3];

        if (inputMesh.IsEmpty())
            return 0;
        // A scale of 1 would leave every vertex where it is, so it returns before any work.
        if (scale == 1)
            return 0;
        if (maskUnmask.IsEmpty())
            return 0;

        if (inputMesh.GetRows() < 3)
            inputMesh.ReshapeFill(3, inputMesh.GetCount(), 0.0);

        vertDim = inputMesh.GetStride();
        chan = inputMesh.GetStartIndex();

        for (m = maskUnmask.GetBaseOffset(); m != maskUnmask.GetEndOffset(); m++) {
            v = chan + maskUnmask.GetValueAt(m) * vertDim;
            VectorKernels.DiffTriple(v, inputMesh, 0, anchor, 0, src);
            // Adds (scale - 1) times (vertex - anchor), giving anchor + scale × (vertex - anchor).
            // With the anchor at the origin, vertex (2,0,0) and scale 3, the result is (6,0,0).
            VectorKernels.AxpyTriple(scale - 1.0, 0, src, v, (IDoubleVector)inputMesh);
        }

        return 0;
    }

    /// <summary>
    /// Grid form: deduplicates the grid's indices so a vertex shared by several rows is scaled
    /// once.
    /// </summary>
    public static int ApplyScaledUpdate(Geometry2 inputMesh, double[] anchor, double scale, PixelGrid maskUnmask) {
        UIntVector indices = new UIntVector();
        PixelGrid ignoreVertices = new PixelGrid();
        UnionInto(indices, maskUnmask, ignoreVertices);
        return ApplyScaledUpdate(inputMesh, anchor, scale, indices);
    }

    /// <summary>
    /// Gives target its own copies of the vertices used by source. Source's unique indices are
    /// gathered and MultiplyIndexed runs with geometry as both input and output. Source is then
    /// copied into target, and target's entries are renumbered to the new vertex numbers. Returns
    /// 0, a negative UnionInto code, or -199 when a call fails.
    /// </summary>
    public static int MergeIndexSets(Geometry2 geometry, PixelGrid target, PixelGrid source) {
        uint f, g;
        uint count = geometry.GetCount();
        UIntVector indices = new UIntVector();
        UIntVector remap = new UIntVector();
        PixelGrid ignoreVertices = new PixelGrid();

        int result = UnionInto(indices, source, ignoreVertices);
        if (result < 0)
            return result;

        if (!MatrixKernels.MultiplyIndexed(geometry, indices, geometry))
            return -199;

        if (!target.AssignAndResize(source))
            return -199;

        if (!remap.Resize(count))
            return -199;

        // Each unique index takes the number count + f, f being its first-seen position. With
        // count 10 and indices [7, 2], 7 becomes 10 and 2 becomes 11.
        uint total = indices.GetLength();
        uint remapBase = remap.GetBaseOffset();
        g = indices.GetBaseOffset();
        for (f = 0; f < total; f++, g++) {
            uint newIndex = count + f;
            remap.SetAt(remapBase + indices.GetValueAt(g), newIndex);
        }

        // Only target is renumbered; source keeps naming the original vertices.
        MeshUtilities2.Remap(target, remap);
        return 0;
    }

    /// <summary>
    /// Uses the same grid for both row arguments.
    /// </summary>
    public static int ComputeComponents(Geometry2 geometry, PixelGrid rows, UIntVector labels, double tolerance, uint mode) {
        return ComputeComponents(geometry, rows, rows, labels, tolerance, mode);
    }

    /// <summary>
    /// Discards the labels, returning only the count or error code.
    /// </summary>
    public static int ComputeComponents(Geometry2 geometry, PixelGrid rows, double tolerance, uint mode) {
        UIntVector labels = new UIntVector();
        return ComputeComponents(geometry, rows, labels, tolerance, mode);
    }

    public static int ComputeComponents(Geometry2 geometry, PixelGrid rows, PixelGrid otherRows, UIntVector labels, double tolerance, uint mode) {
        uint count = geometry.GetCount();
        uint dim = geometry.GetRows();

        // Labels are cleared before any check, so an empty geometry or any error return leaves
        // them empty.
        labels.Clear();

        if (count == 0)
            return 0;
        // Error codes: -1 when the coordinate rows are not 2 or 3, -5 for a negative tolerance, -6
        // for a mode above 2.
        if (dim != 2 && dim != 3)
            return -1;
        if (tolerance < 0)
            return -5;
        if (mode > 2)
            return -6;

        // The scratch point's length carries the dimension into RunMatching, which reads it back
        // as point.Length.
        if (dim == 2) {
            double[] point2 = new double[2];
            return RunMatching(geometry, rows, otherRows, labels, tolerance, mode, point2);
        }

        double[] point3 = new double[3];
        return RunMatching(geometry, rows, otherRows, labels, tolerance, mode, point3);
    }

    /// <summary>
    /// Deduplicates both index lists and hands them to PathSearch.BuildClusters, together with a
    /// spatial index of the geometry and a BoundedRandom built from 1. Its result is returned as
    /// the merge count.
    /// </summary>
    public static int RunMatching(Geometry2 geometry, UIntVector first, UIntVector second, UIntVector labels, double tolerance, double[] point) {
        uint dim = (uint)point.Length;
        NearestNeighborIndex index = new NearestNeighborIndex(geometry, dim);
        BoundedRandom random = new BoundedRandom(1);
        UIntVector firstUnique = new UIntVector();
        UIntVector secondUnique = new UIntVector();

        // If either list is empty nothing can pair, so labels are left as given and 0 is returned.
        if (first.IsEmpty() || second.IsEmpty())
            return 0;

        UnionInto(firstUnique, first, firstUnique);
        // When both arguments are the same vector, the deduplicated first list is copied instead
        // of being built twice.
        if (ReferenceEquals(second, first))
            secondUnique.AssignFrom(firstUnique);
        else
            UnionInto(secondUnique, second, secondUnique);

        return PathSearch.BuildClusters(geometry, firstUnique, secondUnique, labels, tolerance, index, random, point);
    }

    /// <summary>
    /// Clusters vertices that lie within tolerance of each other and rewrites rows to use one
    /// representative per cluster. labels ends as a map from every vertex number to its
    /// representative. Mode 0 delegates to the list form, mode 1 does one merge pass, and mode 2
    /// repeats passes until nothing more merges. Returns the number of merges, or -2 when the
    /// indices fail CheckIndices.
    /// </summary>
    public static int RunMatching(Geometry2 geometry, PixelGrid rows, PixelGrid otherRows, UIntVector labels, double tolerance, uint mode, double[] point) {
        uint first, second;
        uint k, m, p, t, w, x;
        uint merged;
        uint total;
        uint next;
        uint rowStart, rowEnd;
        double distance;
        UIntVector roots;
        NearestNeighborIndex index;
        List<Tuple<double, uint, uint>> pairs;
        uint dim = (uint)point.Length;
        uint count = geometry.GetCount();
        BoundedRandom random = new BoundedRandom(1);
        double[] position = new double[point.Length];
        UIntVector unique = new UIntVector();
        UIntVector neighbours = new UIntVector();
        first = 0;
        second = 0;
        total = 0;

        // Labels start as the identity 0..count-1, so a vertex that never merges maps to itself,
        // which is also what an early return leaves.
        labels.Clear();
        labels.Resize(count);
        ArrayFiller.FillSequential(labels, 0, count);
        UnionInto(unique, rows, otherRows);

        if (unique.IsEmpty())
            return 0;

        if (!MeshElementUtils.CheckIndices(unique, count))
            return -2;

        if (mode == 0) {
            // Rows are remapped only when at least one merge happened.
            total = (uint)RunMatching(geometry, unique, unique, labels, tolerance, point);
            if (total > 0)
                MeshElementUtils.Remap(rows, labels);
        } else {
            // Distances are compared squared to avoid square roots: tolerance 0.1 keeps pairs with
            // squared distance up to 0.01.
            double squaredTolerance = tolerance * tolerance;
            index = new NearestNeighborIndex(geometry, dim);
            pairs = new List<Tuple<double, uint, uint>>();
            roots = new UIntVector(count);
            merged = 0;

            index.IsVisited(unique.GetLength());

            // insert the points in random order
            labels.Clear();
            // Labels temporarily holds positions 0..n-1 into unique, which Shuffle permutes to
            // pick the insertion order.
            labels.Reserve(count, 1);
            labels.Resize(unique.GetLength());
            ArrayFiller.FillSequential(labels, 0, labels.GetEndOffset());
            MeshElementUtils.Shuffle(labels, random);
            for (k = labels.GetBaseOffset(); k != labels.GetEndOffset(); k++) {
                second = unique.GetValueAt(labels.GetValueAt(k));
                index.InsertPoint(second);
            }

            // Reset to the identity over all vertices before merging begins, discarding the
            // permutation.
            labels.Clear();
            labels.Resize(count);
            ArrayFiller.FillSequential(labels, 0, labels.GetEndOffset());

            do {
                pairs.Clear();

                for (m = rows.GetBaseOffset(); m != otherRows.GetEndOffset(); m++) {
                    for (t = 0; t < rows.GetHeight(); t++) {
                        rowStart = rows.RowOffset(t);
                        rowEnd = rowStart + rows.GetWidth();
                        for (w = 0; w < rows.GetWidth(); w++) {
                            first = rows.ElementIndex(w, t);
                            if (first != uint.MaxValue) {
                                VectorKernels.CopyStrided(geometry.ToOffset(first), (IDoubleVector)geometry, 0, position, dim);
                                neighbours.Clear();
                                // ApplyRangeLimits gathers candidate neighbours of first near its
                                // position; the exact squared distance is checked below.
                                MeshHelpers.ApplyRangeLimits(index, position, tolerance, first, neighbours);
                                for (x = 0; x < neighbours.GetLength(); x++) {
                                    second = neighbours.GetValueAt(x);
                                    // Candidates that appear in the same row as first are skipped,
                                    // so vertices of one row never merge with each other.
                                    if (ArrayFiller.Find(rows, (int)rowStart, (int)rowEnd, second) == rowEnd) {
                                        distance = VectorKernels.DistSquaredAll(position, geometry.GetCursorAt(second));
                                        if (distance <= squaredTolerance)
                                            pairs.Add(new Tuple<double, uint, uint>(distance, first, second));
                                    }
                                }
                            }
                        }
                    }
                }

                if (pairs.Count == 0)
                    break;

                // Roots return to identity each pass, so the test below only sees merges made in
                // this pass.
                ArrayFiller.FillSequential(roots, 0, roots.GetEndOffset());
                merged = 0;
                for (p = 0; p < (uint)pairs.Count; p++) {
                    first = pairs[(int)p].Item2;
                    second = pairs[(int)p].Item3;
                    // A pair merges only if both ends are still their own roots in this pass, in
                    // the order pairs were found. A vertex is absorbed at most once, and an
                    // absorbed vertex absorbs nothing. With pairs (4,9) then (9,12), 9 joins 4 and
                    // (9,12) waits for a later pass.
                    if (roots.GetValueAt(first) == first && roots.GetValueAt(second) == second) {
                        roots.SetAt(second, first);
                        labels.SetAt(second, first);
                        merged++;
                    }
                }

                // No merge means the clustering is stable, so the loop ends even in mode 2.
                if (merged == 0)
                    break;

                // resolve every label to its root and compress the path
                for (k = unique.GetBaseOffset(); k != unique.GetEndOffset(); k++) {
                    uint item = unique.GetValueAt(k);
                    uint cursor = item;
                    uint root = item;

                    if (labels.GetValueAt(item) == item)
                        continue;

                    // Example: labels 5→3, 3→1, 1→1 give root 1, and the second walk sets both 5
                    // and 3 to 1.
                    while ((next = labels.GetValueAt(root)) != root)
                        root = next;

                    while ((next = labels.GetValueAt(cursor)) != cursor) {
                        labels.SetAt(cursor, root);
                        cursor = next;
                    }
                }

                // Rows are rewritten through the compressed labels so each entry names its
                // cluster's representative.
                for (m = rows.GetBaseOffset(); m != otherRows.GetEndOffset(); m++)
                    MeshElementUtils.Remap(rows, labels);

                // total counts merges across all passes, not clusters.
                total += merged;
            } while (mode > 1 && merged > 0);
        }

        return (int)total;
    }

    /// <summary>
    /// Unmask input index lists
    /// </summary>
    /// <param name="dest"></param>
    /// <param name="InputVertices"></param>
    /// <param name="ignoreVertices"></param>
    /// <returns></returns>
    public static int UnionInto(UIntVector dest, UIntVector InputVertices, UIntVector ignoreVertices) {
        HashSet<uint> hashMap = new HashSet<uint>();
        uint m;
        // An empty input returns 0 and leaves dest untouched.
        if (InputVertices.IsEmpty())
            return 0;

        // Reserves room for every input value up front; the set, not dest, decides what gets
        // appended.
        dest.Reserve(dest.GetLength() + InputVertices.GetLength(), 1);

        // Seeding the set with uint.MaxValue means the padding value is never appended.
        hashMap.Add(uint.MaxValue);

        for (m = InputVertices.GetBaseOffset(); m != InputVertices.GetEndOffset(); m++) {
            uint fetchVal = InputVertices.GetValueAt(m);

            // Only the first occurrence of each value is appended, in input order. Values already
            // in dest before the call are not looked at, so they can appear again.
            if (hashMap.Add(fetchVal))
                dest.Append(fetchVal);
        }

        return 0;
    } // UnionInto

    /// <summary>
    /// Reads the same grid as both source arguments.
    /// </summary>
    public static int UnionInto(UIntVector dest, PixelGrid src, UIntVector ignoreVertices) {
        return UnionInto(dest, src, src, ignoreVertices);
    }

    /// <summary>
    /// Walks the grid with a cursor and reads width values at each cursor position. Each new value
    /// is appended once in the order met, uint.MaxValue is skipped, and 0 is returned.
    /// </summary>
    public static int UnionInto(UIntVector dest, PixelGrid src, PixelGrid curTri, UIntVector ignoreVertices) {
        uint n;
        HashSet<uint> hashMap = new HashSet<uint>();
        PixelGrid.PixelCursor curPair;

        hashMap.Add(uint.MaxValue);
        uint floatCurTotal = src.GetWidth();

        for (curPair = src.CreateCursor(); curPair.IsBefore(src.CreateEndCursor()); curPair.MoveNext()) {
            for (n = 0; n < floatCurTotal; n++) {
                if (hashMap.Add(curPair.ReadRelative(n)))
                    dest.Append(curPair.ReadRelative(n));
            }
        }
        return 0;
    } // UnionInto

    /// <summary>
    /// Removes vertices at or after start that no row references, shifting the kept ones down in
    /// order, and renumbers rows to match. map ends with each old number's new number, or
    /// uint.MaxValue for a removed vertex. Returns the number removed, 0 for empty geometry or a
    /// start at or past the count, -2 for bad indices, and -199 if the working vectors cannot reach
    /// the vertex count.
    /// </summary>
    public static int ExtractRemaining(Geometry2 geometry, PixelGrid rows, PixelGrid otherRows, UIntVector map, uint start) {
        uint k, r, o;
        uint kept, position;
        uint sourceOffset, targetOffset;
        uint count = geometry.GetCount();
        uint dim = geometry.GetRows();
        uint pitch = geometry.GetStride();
        List<bool> used = new List<bool>();

        map.Clear();

        if (!MeshElementUtils.CheckIndices(rows, count))
            return -2;
        if (geometry.IsEmpty())
            return 0;
        if (start >= count)
            return 0;

        // map starts full of uint.MaxValue and used all false, one slot per vertex.
        map.ResizeFill(count, uint.MaxValue);
        for (int q = used.Count; q < count; q++)
            used.Add(false);

        if (map.GetLength() != count || used.Count != count)
            return -199;

        // mark the vertices referenced by the rows
        uint height = rows.GetHeight();
        uint width = rows.GetWidth();
        uint rowPitch = rows.GetPitch();
        o = rows.GetBaseOffset();
        for (r = 0; r < height; r++, o += rowPitch) {
            for (k = 0; k < width; k++) {
                if (rows.GetValueAt(o + k) != uint.MaxValue)
                    used[(int)rows.GetValueAt(o + k)] = true;
            }
        }

        // map becomes the identity, so vertices before start and vertices that stay in place keep
        // their numbers without further writes.
        ArrayFiller.FillSequential(map, 0, map.GetEndOffset());

        // kept is the next free slot and position the vertex being read; both offsets start at
        // start's storage position and advance by the stride. Example: count 5, start 0 and
        // referenced {0, 2, 4} give map [0, Max, 1, Max, 2], 3 kept and a return of 2.
        kept = position = start;
        sourceOffset = targetOffset = geometry.ToOffset(start);
        while (position < count) {
            if (used[(int)position]) {
                // A copy is needed only once a gap has opened; before that the vertex already sits
                // in its slot.
                if (position > kept) {
                    VectorKernels.CopyStrided(sourceOffset, geometry, targetOffset, geometry, dim);
                    map.SetAt(position, kept);
                }
                kept++;
                targetOffset += pitch;
            } else {
                map.SetAt(position, uint.MaxValue);
            }
            position++;
            sourceOffset += pitch;
        }

        // Truncates the block to the kept vertices.
        geometry.Reshape(dim, kept);

        // Rows are rewritten only when something was removed. A removed vertex is never referenced
        // by rows, so its uint.MaxValue entry is never looked up.
        if (kept < count)
            MeshElementUtils.Remap(rows, map);

        return (int)(count - kept);
    }

    /// <summary>
    /// Uses rows for both row arguments.
    /// </summary>
    public static int ExtractRemaining(Geometry2 geometry, PixelGrid rows, UIntVector map, uint start) {
        return ExtractRemaining(geometry, rows, rows, map, start);
    }

    /// <summary>
    /// Uses rows for both row arguments and discards the map.
    /// </summary>
    public static int ExtractRemaining(Geometry2 geometry, PixelGrid rows, uint start) {
        UIntVector map = new UIntVector();
        return ExtractRemaining(geometry, rows, rows, map, start);
    }

    /// <summary>
    /// Drops grid rows that name the same vertex twice, moves the rest up in order and resizes the
    /// grid to the kept count. map gives each old row its new row, or uint.MaxValue when dropped.
    /// Returns the number of rows dropped, or -199 when map cannot be sized.
    /// </summary>
    public static int CompactRows(PixelGrid grid, UIntVector map, bool rejectPadding) {
        uint f;
        uint kept;
        uint duplicate;
        uint height = grid.GetHeight();
        UIntVector row = new UIntVector(grid.GetWidth());
        uint first = row.GetBaseOffset();
        uint last = row.GetEndOffset();
        kept = 0;

        map.Clear();
        if (!map.ResizeFill(height, uint.MaxValue))
            return -199;

        for (f = 0; f < height; f++) {
            // Each row is copied into a scratch vector and sorted there, so equal values become
            // adjacent while the grid's own vertex order is untouched.
            VectorKernels.CopyStrided(grid.RowOffset(f), (UIntVector)grid, first, row, grid.GetWidth());
            ArrayFiller.Sort(first, last, row);
            duplicate = ArrayFiller.FindAdjacent(first, last, row);

            bool keep = true;
            // A repeated value drops the row unless it is uint.MaxValue padding and rejectPadding
            // is false; padding sorts last, so a real duplicate is found first. Example: {3, 7, 3}
            // sorts to {3, 3, 7} and is dropped, while {3, Max, Max} is kept unless rejectPadding
            // is set.
            if (duplicate < last)
                keep = row.GetValueAt(duplicate) == uint.MaxValue && !rejectPadding;

            if (keep) {
                // Rows are moved only after an earlier row was dropped.
                if (kept < f)
                    VectorKernels.CopyStrided(grid.RowOffset(f), (UIntVector)grid, grid.RowOffset(kept), (UIntVector)grid, grid.GetWidth());
                map.SetAt(f, kept);
                kept++;
            }
        }

        grid.Resize(grid.GetWidth(), kept);
        return (int)(height - kept);
    }

    /// <summary>
    /// Collects into result the rows whose vertices all lie strictly on the side of the plane
    /// (origin, normal) that normal points to; trailing padding ends the scan. Returns 0, -2 for
    /// out-of-range indices, -4 for a normal shorter than 1e-12, -5 when a non-empty result has
    /// another width, and -199 if MultiplyIndexed fails.
    /// </summary>
    public static int ScreenFeasibleSet(Geometry2 geometry, PixelGrid rows, double[] origin, double[] normal, PixelGrid result) {
        uint f, g, j, n;
        uint offset;
        bool inside;
        uint count = geometry.GetCount();
        // At most three coordinates enter the plane test.
        uint dim = Math.Min(geometry.GetRows(), 3u);
        uint width = rows.GetWidth();
        uint pitch = rows.GetPitch();
        uint height = rows.GetHeight();
        double length = VectorMath.Length(normal);
        UIntVector row = new UIntVector(width);
        // Per-vertex side cache: 0 means not yet tested, 1 the normal's side, -1 otherwise, so a
        // vertex shared by many rows is tested once.
        IIntVector sides = new IIntVector(count, 0);
        UIntVector selected = new UIntVector();
        double[] diff = new double[3];

        if (rows.IsEmpty())
            return 0;
        if (!MeshElementUtils.CheckIndices(rows, count))
            return -2;
        if (length < 1e-12)
            return -4;
        if (!result.IsEmpty() && result.GetWidth() != width)
            return -5;

        offset = rows.GetBaseOffset();
        for (j = 0; j < height; j++, offset += pitch) {
            inside = true;
            g = row.GetBaseOffset();
            VectorKernels.CopyStrided(offset, (UIntVector)rows, g, row, width);

            // The loop stops at the first vertex off the normal's side; a row made only of padding
            // stays selected.
            for (n = 0; n < width && inside; n++, g++) {
                f = row.GetValueAt(g);
                if (f == uint.MaxValue)
                    break;

                if (sides[f] == 0) {
                    VectorKernels.DiffBlock(geometry.GetCursorAt(f).GetOffset(), geometry.GetCursorAt(f), 0, origin, 0, diff, dim);
                    double side = VectorKernels.DotAll(diff, normal);
                    // A vertex exactly on the plane (dot product 0) counts as outside. With origin
                    // 0 and normal (0,0,1), z = 2 stores 1 and z = 0 stores -1.
                    sides.SetAt(f, side > 0 ? 1 : -1);
                }
                inside = sides[f] == 1;
            }

            if (inside)
                selected.Append(j);
        }

        // Selected row numbers are in ascending order, and MultiplyIndexed uses them with rows to
        // fill result.
        if (!MatrixKernels.MultiplyIndexed(rows, selected, result))
            return -199;

        return 0;
    }
}
