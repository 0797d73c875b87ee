internal sealed partial class SpectralSearch
{
    /// <summary>
    /// Column count, copied from the owner's zzq once at construction; it sets how many values are
    /// copied per row in candidate scoring, and the array length in PassesSelector and
    /// PassesSelectorForScheme.
    /// </summary>
    uint dimension;
    double tolerance;
    double scale;

    DimensionTag owner;
    /// <summary>
    /// Scratch list of index hits shared by CollectCandidates and the range-search checks; each of
    /// them clears it before its query, so its contents only hold until the next such call.
    /// </summary>
    UIntVector hits = new();
    /// <summary>
    /// Reused output buffer for the index-based CollectCandidates overload.
    /// </summary>
    SegmentView candidates = new();

    public SpectralSearch(DimensionTag owner)
    {
        tolerance = 0.7071067811865476;
        scale = 1;
        hits.Reserve(512, 1);
        this.owner = owner;
        dimension = this.owner.zzq;
    }

    public SpectralSearch(double ac, double atol, DimensionTag owner)
    {
        // The first argument becomes the acceptance tolerance and the second becomes the box scale
        // used by ComputeSearchBox.
        tolerance = ac;
        scale = atol;
        hits.Reserve(512, 1);
        this.owner = owner;
        dimension = this.owner.zzq;
    }

    public void SetParameters(double ac, double atol)
    {
        tolerance = ac;
        scale = atol;
    }

    public void CollectCandidates(double[] point, Sample ax, BoundedWork faceIn, NearestNeighborIndex mshIn, SegmentView res)
    {
        uint i1;
        uint j;
        uint k;
        Sample ay;
        Geometry2 stripper;
        double deviation;
        double[] other = new double[(int)DimensionTag.zzr];
        double[] ints = new double[(int)DimensionTag.zzr];
        double[] outs = new double[(int)DimensionTag.zzr];

        ay = new Sample();

        i1 = j = k = 0;
        stripper = mshIn.GetSpace();
        // The result is reset before the empty check, so an empty index yields an empty result
        // rather than stale entries.
        res.Reset();
        if (mshIn.IsEmpty())
        {
            return;
        }

        ComputeSearchBox(point, ax, ints, outs);
        hits.Clear();
        mshIn.Reindex(ints, outs, uint.MaxValue, hits);
        for (i1 = hits.GetBaseOffset(); i1 != hits.GetEndOffset(); i1++)
        {
            // Each hit starts with deviation 0; the real deviation is filled in only for entries
            // that survive the filter below.
            res.Append(new CandidateEntry(new(0d, hits.GetValueAt(i1))));
        }

        // Entries from the start index up to the end index are scanned, and qualifying ones are
        // moved down to position j; j counts the kept entries from the start index.
        for (i1 = j = res.GetStartIndex(); i1 != res.GetEndIndex(); i1++)
        {
            k = res[i1].Candidate.Item2;
            faceIn.wyz(k, ay);
            // Entries whose sample reports wjv are dropped without being scored.
            if (!ay.wjv())
            {
                VectorKernels.CopyStrided(stripper.rif(k), (IDoubleVector)stripper, 0u, other, dimension);

                deviation = DimensionTag.zzs(point, other, ax, ay, false);
                if (deviation <= tolerance)
                {
                    // Because j never exceeds i1, writing at j only overwrites entries that were
                    // already read.
                    res[j].Candidate = new(deviation, k);
                    j++;
                }
            }
        }
        // Resize takes a count, not an end index: with start 0 and deviations 0.2, 0.9, 0.5
        // against tolerance 0.7071, j ends at 2 and two entries remain.
        res.Resize(j - res.GetStartIndex());
    }

    public void CollectCandidates(uint vs, BoundedWork faceIn, NearestNeighborIndex mshIn, UIntVector faces, IDoubleVector ds)
    {
        double[] x;
        Sample p;
        Geometry2 xArr;

        xArr = mshIn.GetSpace();
        x = new double[(int)DimensionTag.zzr];
        ArrayOps.zzb(x, xArr.rif(vs));
        p = new Sample();
        // Both outputs are cleared and then filled in step, so ds[n] is the deviation for
        // faces[n].
        faces.Clear();
        ds.Clear();
        faceIn.wyz(vs, p);

        CollectCandidates(x, p, faceIn, mshIn, candidates);
        ArrayFiller.Sort(candidates.GetStartIndex(), candidates.GetEndIndex(), candidates);
        for (var i = candidates.GetStartIndex(); i != candidates.GetEndIndex(); i++)
        {
            // The query index vs is skipped whenever the search returns it.
            if (candidates[i].Candidate.Item2 != vs)
            {
                ds.__n607235384b93e35e0e296f46(candidates[i].Candidate.Item1);
                faces.__n607235384b93e35e0e296f46(candidates[i].Candidate.Item2);
            }
        }
    }

    public bool AllBeyondTolerance(double[] x, Sample b, Geometry2 xs, BoundedWork faceIn, UIntVector strips)
    {
        uint i;
        double[] x1;
        Sample ay;
        bool result;

        x1 = new double[(int)DimensionTag.zzr];
        ay = new Sample();
        result = true;
        // The loop stops at the first entry that fails; an empty list returns true.
        for (i = strips.GetBaseOffset(); result && i != strips.GetEndOffset(); i++)
        {
            uint j = strips.GetValueAt(i);
            faceIn.wyz(j, ay);
            if (!ay.wjv())
            {
                VectorKernels.CopyStrided(xs.rif(j), (IDoubleVector)xs, 0u, x1, dimension);
                // Strictly greater than tolerance, the complement of the <= test CollectCandidates
                // uses to keep a candidate.
                result = DimensionTag.zzs(x, x1, b, ay, false) > tolerance;
            }
        }

        return result;
    }

    public bool PassesSelector(double[] p, Sample ax, Geometry2 xs, BoundedWork faceIn, BoundedSearcher dynBvt1, UIntVector triangles)
    {
        uint i;
        Sample ay;
        bool result;
        double[] tri;

        tri = new double[dimension];
        ay = new Sample();
        // Both identifiers are passed as uint.MaxValue on every call.
        uint whatVs = uint.MaxValue;
        uint triCode = uint.MaxValue;

        result = true;
        for (i = triangles.GetBaseOffset(); result && i != triangles.GetEndOffset(); i++)
        {
            uint j = triangles.GetValueAt(i);
            faceIn.wyz(j, ay);
            if (!ay.wjv())
            {
                VectorKernels.CopyStrided(xs.rif(j), (IDoubleVector)xs, 0u, tri, dimension);
                // As in AllBeyondTolerance, the first false result ends the scan.
                result = dynBvt1.ExceedsThreshold(p, whatVs, ax, tri, triCode, ay, tolerance);
            }
        }

        return result;
    }

    public bool CheckBeyondTolerance(double[] pt, Sample ax, BoundedWork faceIn, BloomFilterSet tree)
    {
        Geometry2 xs;
        double[] poi, pi;

        xs = tree.GetDatabase();
        poi = new double[(int)faceIn.wyu];
        pi = new double[(int)faceIn.wyu];
        // When the tree reports IsIndexed, the check passes at once without a range search.
        if (tree.IsIndexed())
        {
            return true;
        }
        ComputeSearchBox(pt, ax, poi, pi);
        hits.Clear();
        // The collected indices are passed straight to AllBeyondTolerance.
        tree.CollectInRange(poi, pi, hits.GetBaseOffset(), hits);

        return AllBeyondTolerance(pt, ax, xs, faceIn, hits);
    }

    public bool CheckBeyondTolerance(uint vs, BoundedWork faceIn, BloomFilterSet tree)
    {
        var xs = new double[(int)DimensionTag.zzr];
        // The point is row vs of the tree's database, paired with the sample faceIn gives for vs.
        ArrayOps.zzb(xs, tree.GetDatabase().rif(vs));

        var pt = new Sample();
        faceIn.wyz(vs, pt);
        return CheckBeyondTolerance(xs, pt, faceIn, tree);
    }

    public bool PassesSelectorForScheme(double[] xu, Sample ax, BoundedWork faceIn, SelectionIndex tree, BoundedSearcher dynBvt1)
    {
        Geometry2 xs;
        double[] poi, pi;

        xs = tree.GetDatabase();
        poi = new double[(int)dimension];
        pi = new double[(int)dimension];
        if (tree.IsIndexed())
        {
            return true;
        }
        ComputeSearchBox(xu, ax, poi, pi);
        hits.Clear();
        // Same flow as CheckBeyondTolerance, but hits are tested with the searcher's
        // ExceedsThreshold instead of the zzs deviation.
        tree.CollectInRange(poi, pi, 0, hits);

        return PassesSelector(xu, ax, xs, faceIn, dynBvt1, hits);
    }

    void ComputeSearchBox(double[] x, Sample ax, double[] p1, double[] p2)
    {
        // The half-extent buffer takes its length from p1, so p1 and p2 must be the same length.
        var vet = new double[p1.Length];
        ax.wjz(vet);
        VectorMath.Max(vet);
        // The scale set through the constructor or SetParameters is applied here; with the default
        // of 1 the vector is left as Max produced it.
        VectorMath.Scale(scale, vet);

        // p2 comes from LerpAll and p1 from DiffAll of x with the same vector; callers pass p1
        // then p2 as the two bounds of their range queries.
        VectorKernels.LerpAll(x, vet, p2);
        VectorKernels.DiffAll(x, vet, p1);
    }

}

