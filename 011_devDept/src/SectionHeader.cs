using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;

internal sealed class SectionHeader
{
    public SectionHeader(ExtendedHeader auaRawKnots, Packet dluRawDoubles, int nuaRawKnots, MatrixBlock dltRawChars )
    {
        luaRawDoubles = dluRawDoubles;
    }

    public Packet GetPayload()
    {
        return luaRawDoubles;
    }

    private Packet luaRawDoubles;

    public static SectionHeader Read(ParameterBlock block)
    {
        ExtendedHeader auaRawKnots = null;

        // Scale 9 and above carries an extended header before the payload. Older scales instead
        // carry a matrix block after the count, so the read order depends on the scale.
        if (block.GetScale() >= 9)
            auaRawKnots = ExtendedHeader.Read(block);

        Packet luaRawDoubles = Packet.ReadPacket(block, false, true, false);
        int nuaRawKnots = block.GetSource().ReadAlignedShort();

        // Only a count of exactly 1 is accepted.
        if (nuaRawKnots != 1)
        {
            throw new ArgumentException(StringResources.GetString(923153188) + nuaRawKnots);
        }

        MatrixBlock dltRawChars = null;

        if (block.GetScale() < 9)
            dltRawChars = MatrixBlock.Read(block);

        return new SectionHeader(auaRawKnots, luaRawDoubles, nuaRawKnots, dltRawChars);
    }
}

internal sealed class CodeLengthTables
{
    public static ushort[] CodeTable = null;
    public static ushort[] LengthTable = { 1, 1, 2, 3, 5, 8, 5, 4, 3, 2 };
    public static int CodeCount = 5;
    public static int LengthCount = 15;
    public static int BlockSize = 10;
    public static int BlockCount = -1;
}

internal sealed class GeometryRecord : Element2
{
    public PlacementEntity Segment;

    public double Weight;

    internal GeometryRecord(int id, string keyword, string text, System.Collections.Generic.Dictionary<int, Element2> elements, ref int position, bool resolve) : base(id, keyword, text, elements, ref position, resolve)
    {
        Tag = null;
        Segment = null;
        segmentId = -1;
        Weight = 0.0;
        Reset(elements, resolve);
    }

    /// <summary>
    /// The middle axis is the cross product p1 × p2. p0 serves as the placement origin and radius
    /// as Weight.
    /// </summary>
    internal GeometryRecord( double[] p0, double[] p1, double[] p2, double radius )
    {
        double[] double3 = new double[ 3 ];
        double3[ 0 ] =   p1[ 1 ] * p2[ 2 ] - p1[ 2 ] * p2[ 1 ];
        double3[ 1 ] =   p1[ 2 ] * p2[ 0 ] - p1[ 0 ] * p2[ 2 ];
        double3[ 2 ] =   p1[ 0 ] * p2[ 1 ] - p1[ 1 ] * p2[ 0 ];
        Segment = new PlacementEntity( p0, double3, p1 );
        Weight = radius;
    }

    public string GetLabel()
    {
        return label;
    }

    public void SetLabel(string value)
    {
        label = value;
    }

    internal override void Reset(System.Collections.Generic.Dictionary<int, Element2> elements, bool resolve)
    {
        Visited = false;

        switch (Kind)
        {
            case ParseState2.Unparsed:
                // Parse from the string

                string strRawData = Text;

                // Strips one leading character per occurrence of the opening delimiter, counting
                // occurrences anywhere in the text. Every occurrence of the closing delimiter is
                // then removed wherever it sits.
                int nIndex = strRawData.IndexOf(StringResources.GetString(923163388));

                while (nIndex > -1)
                {
                    strRawData = strRawData.Remove(0, 1);
                    nIndex = strRawData.IndexOf(StringResources.GetString(923163388));
                }

                nIndex = strRawData.IndexOf(StringResources.GetString(923163380));

                while (nIndex > -1)
                {
                    strRawData = strRawData.Remove(nIndex, 1);
                    nIndex = strRawData.IndexOf(StringResources.GetString(923163380));
                }

                string strPosition = string.Empty;
                StepValueHelper.SplitTopLevelComma(ref strRawData, ref strPosition);
                strPosition = strPosition.Trim();
                // Drops the reference prefix. A non-numeric id leaves segmentId at -1, so linking
                // never finds a segment.
                strPosition = strPosition.Remove(0, 1);

                if (int.TryParse(strPosition, out int nId))
                {
                    segmentId = nId;
                }
                else
                {
                    segmentId = -1;
                }

                string strRadius = string.Empty;
                StepValueHelper.SplitTopLevelComma(ref strRawData, ref strRadius);
                strRadius = strRadius.Trim();
                Weight = Utility.DoubleParse(strRadius);

                Visited = false;
                Kind = ParseState2.Parsed;
                return;

            case ParseState2.Parsed:
                // Link to other entities

                this.Segment = Element2.Find(segmentId, elements) as PlacementEntity;
                // While no segment is found the record stays Parsed, and linking is tried again on
                // the next pass.
                if (this.Segment != null)
                {
                    Visited = true;
                    Kind = ParseState2.Resolved;
                    return;
                }
                else
                {
                    return;
                }

            case ParseState2.Resolved:

                this.Visited = true;

                return;
        }
    }

    internal int WriteRecord(StepExporter exporter)
    {
        // The segment is written first so that its entity id exists before this line refers to it.
        int nLocalRef = Segment.WriteEntity(exporter);

        string strLine = String.Empty;

        int nId = exporter.WriteEntity(StringResources.GetString(923144681), ref strLine);

        string strEntity = String.Format(StringResources.GetString(923145686), nLocalRef,
                                            Weight.ToString(StringResources.GetString(923161942), System.Globalization.CultureInfo.InvariantCulture.NumberFormat));

        strLine += strEntity;

        exporter.GetWriter().WriteLine(strLine);

        return nId;
    }

    string label;

    int segmentId;
}

internal sealed class ForwardingWrapper : GraphNode
{
    private ArrayDescriptor descriptor;

    public ForwardingWrapper( ArrayDescriptor descriptor )
    {
        this.descriptor = descriptor;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override int Count()
    {
        return descriptor.Count();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override int[] GetShape()
    {
        return descriptor.GetShape();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override int[] GetStrides()
    {
        return descriptor.GetStrides();
    }

    public override GraphNode CloneWith( GraphNode parent )
    {
        ForwardingWrapper tmp = new ForwardingWrapper( descriptor.CloneWith() );
        tmp.SetDependencies(GetDependencies());
        tmp.SetMetadata(GetMetadata());
        tmp.SetParent(parent);

        foreach( var child in GetChildren() )
        {
            tmp.AddChild( child.CloneWith( tmp ) );
        }

        return tmp;
    }

    public static ForwardingWrapper Read(ParameterBlock block)
    {
        return new ForwardingWrapper(ArrayDescriptor.Read(block));
    }
}

internal sealed class MeshDataSet
{
    public MeshDataSet( System.Collections.Generic.IList<float> uvs, System.Collections.Generic.IList<float> normals, System.Collections.Generic.IList<double> extra, System.Collections.Generic.IList<double> points )
    {
        // uvs is accepted but not stored, so Read's uv list is dropped.
        singlePoints = normals;
        values = extra;
        offsets = points;
    }

    private System.Collections.Generic.IList<float> singlePoints;
    private System.Collections.Generic.IList<double> values;
    private System.Collections.Generic.IList<double> offsets;

    public System.Collections.Generic.IList<double> GetOffsets()
    {
        return offsets;
    }

    public System.Collections.Generic.IList<double> GetValues()
    {
        return values;
    }

    public System.Collections.Generic.IList<float> GetSinglePoints()
    {
        return singlePoints;
    }

    public static MeshDataSet Read(ParameterBlock block, int nUv, int nNorm, int nTexUv)
    {
        int i;

        ByteBuffer abtPointsChars = block.GetSource();
        int nC2 = abtPointsChars.ReadAlignedInt();
        int nstCount = abtPointsChars.ReadAlignedInt();

        float[] st;

        // A negative count marks raw floats of |count| bytes, while a positive one marks a
        // deflated block. For the deflated block the inflated length must equal nC2. Zero is
        // rejected.
        if (nstCount < 0)
        {
            nstCount *= -1;
            st = new float[nstCount / 4];
            for (int j = 0; j < st.Length; j++)
            {
                st[j] = abtPointsChars.ReadAlignedFloat();
            }
        }
        else if (nstCount > 0)
        {
            byte[] bytes = Codec.Inflate(abtPointsChars.ReadAlignedBytes(nstCount));

            if (bytes.Length != nC2)
            {
                throw new System.InvalidOperationException( StringResources.GetString(923153323) + nC2 + StringResources.GetString(923153260) + bytes.Length );
            }

            ByteBuffer abtST = ByteBuffer.Create(bytes.Length, abtPointsChars.owner);

            abtST.WriteBytes(bytes, 0, bytes.Length);
            abtST.Rewind();
            abtST.SetByteOrder(abtPointsChars.GetByteOrder());

            st = new float[bytes.Length / 4];
            for (int j = 0; j < st.Length; j++)
            {
                st[j] = abtST.ReadAlignedFloat();
            }
        }
        else
        {
            throw new ArgumentException( StringResources.GetString( 923153231 ) + nstCount );
        }

        System.Collections.Generic.List<float> uv = new System.Collections.Generic.List<float>();
        System.Collections.Generic.List<float> normals = new System.Collections.Generic.List<float>();
        System.Collections.Generic.List<double> ns = new System.Collections.Generic.List<double>();
        System.Collections.Generic.List<double> points = new System.Collections.Generic.List<double>();

        bool hasUV = nUv == 1;
        bool hasNormals = nNorm == 1;
        bool hasTextureUV = nTexUv == 1;

        i = 0;
        // Each vertex record is, in order: 2 uv floats if present, 3 normal floats if present, 3
        // extra floats if present, then 3 position floats. The stream length must be a whole
        // number of records, or indexing runs past the end.
        while (i < st.Length)
        {
            if (hasUV)
            {
                uv.Add(Convert.ToSingle(st[i++]));
                uv.Add(Convert.ToSingle(st[i++]));
            }

            if (hasNormals)
            {
                normals.Add(Convert.ToSingle(st[i++]));
                normals.Add(Convert.ToSingle(st[i++]));
                normals.Add(Convert.ToSingle(st[i++]));
            }

            if (hasTextureUV)
            {
                ns.Add(Convert.ToDouble(st[i++]));
                ns.Add(Convert.ToDouble(st[i++]));
                ns.Add(Convert.ToDouble(st[i++]));
            }

            points.Add(Convert.ToDouble(st[i++]));
            points.Add(Convert.ToDouble(st[i++]));
            points.Add(Convert.ToDouble(st[i++]));
        }

        return new MeshDataSet(uv, normals, ns, points);
    }
}

internal sealed class IndexedBuffer
{
    public UIntVector Primary = new UIntVector();
    public UIntVector Secondary = new UIntVector();

    public IndexedBuffer()
    {
        Reset();
    }

    public void AppendPair(UIntVector primary, UIntVector secondary)
    {
        Secondary.CopyStateFrom(secondary);
        Primary.CopyStateFrom(primary);
    }

    public void Reset()
    {
        Primary.Clear();
        Secondary.Clear();

        Primary.Add( 0 );
    }

    public uint GetLastIndex()
    {
        if (Primary.GetLength() <= 0)
            return 0;

        return Primary.GetLength() - 1;
    }

    public UIntVector Lookup(uint iCurve, ref System.Tuple<uint, uint> cPointFirstIndex)
    {
        uint offset = Secondary.GetBaseOffset();
        uint curveIndex = Primary.GetBaseOffset() + iCurve;

        // Primary holds prefix offsets into Secondary. Entry i and i+1 bound list i as a half-open
        // range, which is why Reset seeds Primary with a leading 0.
        cPointFirstIndex = new System.Tuple<uint, uint>(offset + Primary.GetValueAt(curveIndex), offset + Primary.GetValueAt(curveIndex + 1));

        return Secondary;
    }

    public uint GetRangeLength(uint iListIndex)
    {
        System.Tuple<uint, uint> cPointFirstIndex = new System.Tuple<uint, uint>(0, 0);
        UIntVector arrControlPoints = Lookup(iListIndex, ref cPointFirstIndex);
        return (cPointFirstIndex.Item2 - cPointFirstIndex.Item1);
    }

    /// <summary>
    /// Turns prefix offsets into per-list lengths. For example Primary [0,3,5] becomes differences
    /// [0,3,2], is rotated to [3,2,0] and has its last element removed, leaving [3,2].
    /// </summary>
    public void CopyInto(UIntVector arrFrom)
    {
        arrFrom.Clear();
        arrFrom.Resize(Primary.GetLength());
        ArrayFiller.AdjacentDifference(Primary.GetBaseOffset(), Primary.GetEndOffset(), Primary, arrFrom.GetBaseOffset(), arrFrom);
        ArrayFiller.Rotate(arrFrom.GetBaseOffset(), arrFrom.GetBaseOffset() + 1, arrFrom.GetEndOffset(), arrFrom);
        arrFrom.RemoveLast();
    }

    public void Extract(uint iMaster, UIntVector arrMaster)
    {
        System.Tuple<uint, uint> cPointFirstIndex = new System.Tuple<uint, uint>(0, 0);
        UIntVector arrControlPoints = Lookup(iMaster, ref cPointFirstIndex);
        ArrayFiller.Copy(cPointFirstIndex.Item1, cPointFirstIndex.Item2, arrControlPoints, arrMaster.GetBaseOffset(), arrMaster);
    }
}

internal sealed class DistributionAdapter : ValueSource
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public CircularArc Source = new CircularArc();

    public DistributionAdapter( CircularArc arc )
    {
        Source = new CircularArc(arc);
    }

    public override DistributionKind CreateModel()
    {
        return DistributionKind.Arc;
    }

    public override double GetScale()
    {
        return Source.GetArcLength();
    }

    public override Vector32 Sample( double t )
    {
        return new Vector32( Source.PointAt(t) );
    }
}

internal sealed class BoundedSearcher : SearchBase
{
    private readonly BoundedWork work;
    private readonly Geometry2 geometry;
    private readonly PixelGrid grid;
    private bool isLinear;
    private BoundedSearcher fallback;
    private DimensionTag dimensionTag;
    private Criteria criteria = new Criteria(new BoundedRandom(1u), Convert.ToUInt32(TetraElement.TetraTopology.NBR_BOUNDARIES));
    private Geometry2 samples = new Geometry2();
    private BoundedWork weights = new BoundedWork();
    private UIntVector indices = new UIntVector();
    private IDoubleVector distances = new IDoubleVector();

    public BoundedSearcher(BoundedWork work, SelectionIndex index, bool isLinear, DomainGraph.TagView tags, BoundedSearcher fallback = null) : base(work, index, tags)
    {
        this.work = work;
        geometry = index.GetDatabase();
        grid = index.GetPrimaryStore();
        this.isLinear = isLinear;
        this.fallback = fallback;
        dimensionTag = new DimensionTag(work.Dimension);
    }

    /// <summary>
    /// Tries the local search first and then the fallback searcher, starting from no cell. cell
    /// comes back as uint.MaxValue whenever the fallback was used.
    /// </summary>
    public bool TrySearch(double[] point, ref uint cell, Sample sample)
    {
        bool blnValid = this.TryFind(point, ref cell, sample);

        if (!blnValid && fallback != null)
        {
            cell = uint.MaxValue;
            blnValid = fallback.TrySearch(point, ref cell, sample);
            cell = uint.MaxValue;
        }

        // Only the local parameter is reassigned, so the caller's Sample is left unchanged.
        if (!blnValid)
            sample = new Sample(0);

        return blnValid;
    }

    public bool TrySearch(double[] point, Sample sample)
    {
        uint cell = uint.MaxValue;
        return TrySearch(point, ref cell, sample);
    }

    /// <summary>
    /// Returns whether the point lies in some cell, using a fixed 1e-12 tolerance.
    /// </summary>
    public bool TryLocate(double[] point, ref uint cell)
    {
        GetIndex().TryPickDefault(point, ref cell, 1e-12, false, criteria);

        return !(cell == uint.MaxValue);
    }

    public double Measure(double[] first, double[] second)
    {
        if (TryPointsDistance(first, second, double.MaxValue))
            return distances.GetLast();
        else
            return 0;
    }

    /// <summary>
    /// Linear mode uses the direct weighted distance. Otherwise p is located, if needed, before the
    /// mesh walk is tried. Without a cell the straight-line sweep is used instead.
    /// </summary>
    public bool TryEvaluate(double[] p, uint pCell, Sample pSample, double[] q, uint qCell, Sample qSample, ref double distance)
    {
        bool blnValid = true;
        distance           = 0;

        if (isLinear)
        {
            distance = work.Distance(p, q, (double)pSample, (double)qSample, false);
        }
        else
        {
            if( pCell == uint.MaxValue )
                blnValid = TryLocate(p, ref pCell);

            if (blnValid)
                blnValid = CurveSurfaceDistance(p, pCell, pSample, q, qCell, qSample, double.MaxValue);
            else
                blnValid = SurfaceSurfaceDistance(p, q, pCell, pSample, qSample, double.MaxValue);

            if (blnValid)
                distance =  distances.GetLast();
        }

        return blnValid;
    }

    public bool ExceedsThreshold(double[] p, uint pCell, Sample pSample, double[] q, uint qCell, Sample qSample, double threshold)
    {
        double dDistance = double.MaxValue;

        bool blnValid = true;

        if (isLinear)
        {
            dDistance = DimensionTag.Distance(p, q, (double)pSample, (double)qSample, false);
        }
        else
        {
            if (pCell == uint.MaxValue)
                blnValid = TryLocate(p, ref pCell);

            if (blnValid)
                blnValid = CurveSurfaceDistance(p, pCell, pSample, q, qCell, qSample, threshold);
            else
                blnValid = SurfaceSurfaceDistance(p, q, pCell, pSample, qSample, threshold);

            if (blnValid)
                dDistance =  distances.GetLast();
        }

        // A failed evaluation leaves dDistance at double.MaxValue, so it counts as exceeding any
        // finite threshold.
        return (dDistance > threshold);
    }

    private bool CurveVertex(double[] point, uint cell)
    {
        return GetIndex().HasIntersection(point, cell, 1e-12);
    }

    private bool TryPointsDistance(double[] p, double[] q, double threshold)
    {
        uint uTrim1 = uint.MaxValue;
        uint uTrim2 = uint.MaxValue;

        Sample p1 = new Sample();
        Sample p2 = new Sample();

        return TryPointsDistance(p, ref uTrim1, p1, q, ref uTrim2, p2, threshold);
    }

    private bool TryPointsDistance(double[] p, ref uint pCell, Sample pSample, double[] q, ref uint qCell, Sample qSample, double threshold)
    {
        return false;
    }

    private bool CurveSurfaceDistance(double[] p, uint pCell, Sample pSample, double[] q, uint qCell, Sample qSample, double gamma)
    {
        ResetBuffers();

        // Points in the same cell are joined directly, with no walk.
        if (pCell == qCell)
        {
            AppendSample( p, pSample );
            AppendSample( q, qSample );
            return true;
        }

        AppendSample(p, pSample);

        bool blnValid = IterSurfaceProjection(p, q, pCell, gamma);

        // q is appended only when the walk ended within the gamma budget. Otherwise the path ends
        // at the last crossing.
        if (blnValid && distances.GetLast() <= gamma)
        {
            AppendSample(q, qSample);
        }

        // When the walk fails, falls back to the straight-line sweep. The reset of pCell and qCell
        // only changes local copies.
        if (!blnValid)
        {
            blnValid = SurfaceSurfaceDistance(p, q, pCell, pSample, qSample, gamma);

            pCell = qCell = uint.MaxValue;
        }

        return blnValid;
    }

    private bool SurfaceSurfaceDistance(double[] dataP, double[] dataQ, uint uFieldIndex, Sample bp, Sample bq, double gamma )
    {
        bool blnValid = true;
        double[] point = new double[3];
        Sample sample = new Sample();

        uint nSteps = Convert.ToUInt32(DimensionKind.Dimension);

        ResetBuffers();
        AppendSample(dataP, bp);
        AppendSample(dataQ, bq);

        double dSqrDistance = distances.GetLast();
        // The number of sweep steps is twice the straight p-to-q distance, whole units only and at
        // least 1. A distance of 3.7 gives 6 steps of 1/6 each.
        uint swpdistmax = 2 * Math.Max(1, (uint)dSqrDistance);

        samples.Reshape(nSteps, 1);

        indices.Resize(1);
        distances.Reserve(1);
        weights.Reserve(1);

        // The buffers are kept from the direct p-q sample only to size the sweep, and are reset
        // before the loop runs.
        dSqrDistance = 0;

        double dStep = 1.0 / swpdistmax;

        uint p1trimid = uFieldIndex;

        // Samples points on the straight p-q segment and locates each one. p1trimid carries the
        // last cell found as the start for the next search. The sweep stops at the first failure
        // or once the running distance passes gamma.
        for (uint iStep = 1; blnValid && (iStep < (swpdistmax) && dSqrDistance <= gamma); iStep++)
        {
            VectorKernels.LerpBlock(iStep * dStep, 0, dataP, 0, dataQ, 0, point, nSteps);

            blnValid = TrySearch(point, ref p1trimid, sample);

            if (blnValid)
            {
                AppendSample(point, sample);
                dSqrDistance = distances.GetLast();
            }
        }

        if (blnValid && dSqrDistance <= gamma)
        {
            blnValid = TrySearch(dataQ, ref p1trimid, sample);

            if (blnValid)
            {
                AppendSample(dataQ, sample);
            }
        }

        // On failure the buffers return to the two endpoints alone, so distances.GetLast() then
        // holds the direct p-to-q distance.
        if (!blnValid)
        {
            ResetBuffers();
            AppendSample(dataP, bp);
            AppendSample(dataQ, bq);
        }

        return blnValid;
    }

    private void ResetBuffers()
    {
        samples.Clear();
        indices.Clear();
        distances.Clear();
        weights.Clear();
    }

    /// <summary>
    /// Appends one point with its sample weight. distances keeps the running path length, so its
    /// last entry is the total from the first point. The first point adds 0.
    /// </summary>
    private void AppendSample(double[] point, Sample bp)
    {
        uint nSize = indices.GetLength();

        double dDistance = 0;

        ArrayMath.TrySetVector(point, samples);

        weights.Add((double)bp);
        indices.Add(nSize);

        if (nSize > 0)
        {
            dDistance = weights.Distance( samples, nSize-1, nSize, false );

            dDistance += distances.GetLast();
        }

        distances.Add(dDistance);
    }

    private bool IterSurfaceProjection(double[] pInit, double[] qInit, uint cell, double gamma)
    {
        SelectionIndex index = GetIndex();
        PixelGrid neighbors = index.GetSecondaryStore();
        DomainGraph.TagView tags = GetGraph().GetTagView();

        double tolerance = 1e-12;
        double[] direction = new double[3];
        double[] current = new double[3];
        double[] closest = new double[3];
        double[] parameters = new double[2];
        double[] projected = new double[3];
        Triangle4 triangle = new Triangle4();
        Sample sample = new Sample();

        uint sampleCount = 1;
        uint retries = 2;
        uint boundaryCount = Convert.ToUInt32(TetraElement.TetraTopology.NBR_BOUNDARIES);
        uint skipFace;

        double dSqrDistance = 0;
        double bestProgress = 0;
        double progress = 0;
        double maxDeviation = 0;
        double totalLength = 0;

        bool pValid = false;
        bool qValid = false;
        bool onEdge = false;
        bool blnSolution = false;
        bool blnTangent = false;

        VectorKernels.DiffAll(qInit, pInit, direction);

        // When p and q coincide the path is empty and counts as found.
        if (VectorMath.SquaredNorm(direction) == 0)
            return true;

        VectorKernels.CopyVectorAll(pInit, current);

        skipFace = uint.MaxValue;

        if (!tags.Accepts(cell))
            cell = uint.MaxValue;

        // Walks from tetrahedron to tetrahedron along the segment from current toward qInit. Each
        // accepted face crossing appends a sample and adds its length to the running distance,
        // until q's cell is reached, the distance reaches gamma, or the walk leaves the tagged
        // region.
        while (cell != uint.MaxValue)
        {
            uint row = grid.RowOffset(cell);
            bool blnInversion = false;
            uint startFace = criteria.GetStart();
            uint face = startFace;

            do
            {
                // Faces are tried in cyclic order, starting just after criteria's start face, so
                // every face is checked once before the do loop ends at startFace. skipFace is the
                // face shared with the cell just left, and skipping it stops the walk from turning
                // back.
                face = (face + 1) % boundaryCount;

                if (face != skipFace)
                {
                    TetraElement.GetFace(face, row, grid, 0, triangle.GetIndices());
                    Triangle4.ClipToSegment(geometry, 0, triangle.GetIndices(), current, qInit, ref parameters, ref dSqrDistance, ref closest, tolerance, true,
                        ref maxDeviation, ref pValid, ref qValid, ref onEdge);

                    // A value above 1 - tolerance means the clip reached the far end, taken with
                    // the test that the cell holds qInit as the endpoint being found here.
                    if (dSqrDistance < double.MaxValue && dSqrDistance > 1 - tolerance && TetraElement.ContainsPoint(geometry, row, grid, qInit, projected, tolerance, true))
                    {
                        blnSolution = true;
                    }
                    else if (pValid & qValid)
                    {
                        progress = VectorKernels.InterpolateAll(closest, pInit, direction);
                        // A face is crossed only when the clip point lies further along the
                        // direction than any point accepted so far. This keeps the walk going
                        // forward and stops it from looping between neighbouring cells.
                        blnInversion = dSqrDistance > tolerance && progress > bestProgress;
                    }

                    if (blnInversion | blnSolution)
                        break;
                }
            }
            while (face != startFace);

            if (blnInversion)
            {
                blnTangent = MeshUtilities.TryInterpolate(parameters, triangle, sample, work);
            }

            if (blnInversion & blnTangent)
            {
                bestProgress = progress;

                VectorKernels.CopyVectorAll(closest, current);
                ArrayMath.TrySetVector(current, samples);

                weights.Add((double)sample);
                indices.Add(sampleCount);
                sampleCount++;

                // sampleCount has just been incremented, so sampleCount - 2 and sampleCount - 1
                // are the previous sample and the one just added.
                totalLength += weights.Distance(samples, sampleCount - 2, sampleCount - 1, false);
                distances.Add(totalLength);

                if (totalLength >= gamma)
                    break;

                uint nextCell = neighbors.ElementIndex(face, cell);

                if (nextCell != uint.MaxValue)
                {
                    // Finds which face of the next cell points back to this one, so the next pass
                    // skips it. If none matches, skipFace ends at boundaryCount, which no face
                    // index ever equals.
                    for (skipFace = 0; skipFace < boundaryCount; skipFace++)
                    {
                        if (neighbors.ElementIndex(skipFace, nextCell) == cell)
                        {
                            break;
                        }
                    }
                }

                cell = nextCell;

                if (!tags.Accepts(cell))
                {
                    cell = uint.MaxValue;
                }

                // A successful crossing resets the retry budget to 5, while the first cell starts
                // with only 2.
                retries = 5;
            }
            else
            {
                if (!blnSolution)
                {
                    if (retries-- > 0)
                    {
                        // When stuck, nudges current by 100 × tolerance along the unnormalised
                        // direction, picks the cell again from that spot and resets bestProgress
                        // there. Each nudge uses one retry.
                        VectorKernels.ScaleAddAll(100 * tolerance, 0, direction, 0, current);
                        blnTangent = index.TryPickDefault(current, ref cell, tolerance, false, criteria);

                        if (!blnTangent)
                        {
                            cell = uint.MaxValue;
                        }

                        skipFace = uint.MaxValue;

                        bestProgress = VectorKernels.InterpolateAll(current, pInit, direction);

                        continue;
                    }
                }

                cell = uint.MaxValue;
            }
        }

        // True when the walk still stands in a cell or reached q. Leaving the tagged region
        // without a solution gives false.
        return (cell != uint.MaxValue) || blnSolution;
    }

    public enum DimensionKind
    {
        Dimension = 3,
    }
}

internal sealed class SolverState
{
    public Config Model;
    public Vector2 Current = new Vector2(2);
    public Vector2 Previous = new Vector2(2);
}

internal sealed class ReferenceEntry : Element2
{
    internal CoordinateElement Node;
    internal ArrayNode Reference;
    
    internal ReferenceEntry(CommandNode command, System.Collections.Generic.Dictionary<int, Element2> elements, ref int position, bool resolve) : base(command.Index, command.Name, string.Empty, elements, ref position, resolve)
    {
        targetId = command.GetInt(0, 0);
        Coordinates = new double[3];
    }

    internal override void Reset(System.Collections.Generic.Dictionary<int, Element2> elements, bool resolve)
    {
        // The same id is looked up as both types. A coordinate element takes priority and supplies
        // the label and position.
        CoordinateElement _prt = Element2.Find(targetId, elements) as CoordinateElement;
        Reference = Element2.Find(targetId, elements) as ArrayNode;

        if (_prt != null)
        {
            Node = _prt;

            if (Node != null)
            {
                Label = Node.Tag;

                Coordinates[0] = Node.PositionX;
                Coordinates[1] = Node.PositionY;
                Coordinates[2] = Node.PositionZ;
            }
        }
        else
        {
            if (Reference != null)
            {
                Label = Reference.Label;
            }
        }
    }

    private int targetId = -1;
}

internal sealed class SpectralSeries : Element2
{
    public SpectralSeries(int ordinal, System.Collections.Generic.List<double> values, System.Collections.Generic.List<CartesianPointData> children)
    {
        this.ordinal    = ordinal;
        this.children   = children;

        CompressValues(values);
    }

    internal SpectralSeries(int id, string keyword, string text, System.Collections.Generic.Dictionary<int, Element2> elements, ref int position, bool resolve) : base(id, keyword, text, elements, ref position, resolve)
    {
        ordinal = -1;
        childIds = null;
        counts = null;
        values = null;
        children = null;

        Reset(elements, resolve);
    }

    public string GetLabel()
    {
        return label;
    }

    public void SetLabel(string value)
    {
        label = value;
    }

    internal System.Collections.Generic.List<CartesianPointData> GetChildren()
    {
        return children;
    }

    /// <summary>
    /// Expands each value into its count of repeats, for example values [2.5, 7] with counts [3, 1]
    /// give [2.5, 2.5, 2.5, 7]. values and counts must have been filled, and counts must be at
    /// least as long as values.
    /// </summary>
    internal System.Collections.Generic.List<double> ExpandValues()
    {
        System.Collections.Generic.List<double> profileRawDoubles = new System.Collections.Generic.List<double>();

        for (int j = 0; j < values.Count; j++)
        {
            double dX = values[j];

            int nCount = counts[j];

            for (int i = 1; i <= nCount; i++)
            {
                profileRawDoubles.Add(dX);
            }
        }

        return profileRawDoubles;
    }

    internal int GetOrdinal()
    {
        return ordinal;
    }

    internal override void Reset(System.Collections.Generic.Dictionary<int, Element2> elements, bool resolve)
    {
        Visited = false;

        switch (Kind)
        {
            case ParseState2.Unparsed:
                // Parse from the string

                string strRawData = Text;

                string strTemp = string.Empty;

                StepValueHelper.SplitTopLevelComma(ref strRawData, ref strTemp);

                int nId;
                int.TryParse(strTemp, out nId);
                ordinal = nId;

                int nIndex = strRawData.IndexOf(StringResources.GetString(923163388));
                int nIndex2 = strRawData.IndexOf(StringResources.GetString(923163380));

                childIds = new System.Collections.Generic.List<int>();

                // Takes the text between the first pair of delimiters found by the two IndexOf
                // calls. A missing delimiter makes the indices -1 and the Substring throws.
                string strData = strRawData.Substring(nIndex + 1, (nIndex2 - nIndex) - 1);

                string strData2 = string.Empty;

                int nPoint = -1;

                while (strData.Length > 0)
                {
                    StepValueHelper.SplitTopLevelComma(ref strData, ref strData2);
                    strData2 = strData2.Trim();
                    // Drops the first character of each item, the reference prefix, before the id
                    // is read. Items that do not parse are kept as -1, so positions still line up
                    // with the children.
                    strData2 = strData2.Remove(0, 1);
                    if (int.TryParse(strData2, out nPoint))
                    {
                        childIds.Add(nPoint);
                    }
                    else
                    {
                        childIds.Add(-1);
                    }
                }

                strRawData = strRawData.Remove(0, nIndex2 + 1);

                // Skips three top-level fields that this entity does not keep.
                StepValueHelper.SplitTopLevelComma(ref strRawData, ref strTemp);
                StepValueHelper.SplitTopLevelComma(ref strRawData, ref strTemp);
                StepValueHelper.SplitTopLevelComma(ref strRawData, ref strTemp);


                counts = new System.Collections.Generic.List<int>();

                nIndex = strRawData.IndexOf(StringResources.GetString(923163388));
                nIndex2 = strRawData.IndexOf(StringResources.GetString(923163380));

                strData = strRawData.Substring(nIndex + 1, (nIndex2 - nIndex) - 1);

                while (strData.Length > 0)
                {
                    StepValueHelper.SplitTopLevelComma(ref strData, ref strData2);
                    strData2 = strData2.Trim();
                    // A count that does not parse is stored as 0, so its value is dropped when the
                    // values are expanded.
                    int.TryParse(strData2, out nPoint);
                    counts.Add(nPoint);
                }

                strRawData = strRawData.Remove(0, nIndex2 + 1);

                values = new System.Collections.Generic.List<double>();

                nIndex = strRawData.IndexOf(StringResources.GetString(923163388));
                nIndex2 = strRawData.IndexOf(StringResources.GetString(923163380));

                strData = strRawData.Substring(nIndex + 1, (nIndex2 - nIndex) - 1);

                double dVal;
                while (strData.Length > 0)
                {
                    StepValueHelper.SplitTopLevelComma(ref strData, ref strData2);
                    strData2 = strData2.Trim();
                    dVal = Utility.DoubleParse(strData2);
                    values.Add(dVal);
                }

                strRawData = strRawData.Remove(0, nIndex2 + 1);
                StepValueHelper.SplitTopLevelComma(ref strRawData, ref strTemp);

                trailer = strTemp;



                Visited = false;
                Kind = ParseState2.Parsed;
                return;

            case ParseState2.Parsed:
                // Link to other entities

                children = new System.Collections.Generic.List<CartesianPointData>();

                for (int i = 0; i < childIds.Count; i++)
                {
                    int childId = childIds[i];
                    CartesianPointData prf = Element2.Find(childId, elements) as CartesianPointData;
                    children.Add(prf);
                }

                // Any child id, even one that is not found, adds an entry that may be null. So the
                // entity is marked linked whenever ids were parsed.
                if (children.Count > 0)
                {
                    Visited = true;
                    Kind = ParseState2.Resolved;
                    return;
                }

                break;

            case ParseState2.Resolved:
                Visited = true;
                break;
        }
    }

    /// <summary>
    /// Stores the input as runs, with each run's weight going into values and its order into
    /// counts.
    /// </summary>
    private void CompressValues(System.Collections.Generic.List<double> c)
    {
        System.Collections.Generic.List<WeightedValue> uniqueVals = new System.Collections.Generic.List<WeightedValue>();

        BuildRuns(c, ref uniqueVals);

        System.Collections.Generic.List<int> lstSegments = new System.Collections.Generic.List<int>();
        System.Collections.Generic.List<double> lstPoints = new System.Collections.Generic.List<double>();

        foreach (WeightedValue tmp in uniqueVals)
        {
            lstPoints.Add(tmp.Weight);
            lstSegments.Add(tmp.Order);
        }

        counts = lstSegments;
        values = lstPoints;
    }

    internal int WriteEntry(StepExporter db)
    {
        string d = System.Convert.ToString(ordinal);

        string strSegments = string.Empty;
        AppendChildReferences(ref strSegments, db);
        string g = StringResources.GetString(923168371);

        string i = StringResources.GetString(923168351);
        string j = StringResources.GetString(923168351);
        string k = string.Empty;
        AppendValues(ref k);

        string strPoints = string.Empty;

        strPoints = String.Format( StringResources.GetString( 923144766 ), new object[] { d, strSegments, g, i, j, k } );

        strPoints += StringResources.GetString( 923167892 );

        string strLine = String.Empty;

        int nId = db.WriteEntity( StringResources.GetString( 923144802 ), ref strLine );

        strLine += strPoints;

        db.GetWriter().WriteLine( strLine );

        return nId;
    }

    private void AppendChildReferences(ref string strSegments, StepExporter db)
    {
        // Add sub-entities
        System.Collections.Generic.List<int> profilesIds = new System.Collections.Generic.List<int>();

        for( int i = 0, count = children.Count; i < count; i++ )
        {
            int objectId = CartesianPointData.Write( children[ i ].GetData(), db );

            profilesIds.Add( objectId );
        }

        string sc = string.Empty;
        StepValueHelper.AppendEntityReferences( profilesIds, ref sc );

        // Update main string
        strSegments += sc;
    }

    private void AppendValues(ref string c)
    {
        System.Collections.Generic.List<WeightedValue> uniqueVals = new System.Collections.Generic.List<WeightedValue>();

        // Values are expanded and then grouped into runs again before writing, so runs are rebuilt
        // with the same BuildRuns used in the constructor.
        System.Collections.Generic.List<double> slppdataC = ExpandValues();

        BuildRuns(slppdataC, ref uniqueVals);

        System.Collections.Generic.List<int> lstSegments = new System.Collections.Generic.List<int>();
        System.Collections.Generic.List<double> lstPoints = new System.Collections.Generic.List<double>();

        foreach (WeightedValue tmp in uniqueVals)
        {
            lstPoints.Add(tmp.Weight);
            lstSegments.Add(tmp.Order);
        }

        // Convert the points to strings
        string sa = string.Empty;
        StepValueHelper.AppendIntList(lstSegments, ref sa);
        string spoints = string.Empty;
        StepValueHelper.AppendDoubleList(lstPoints, ref spoints);

        // Update main string
        c += sa;
        c += StringResources.GetString(923167762) + spoints;
        c += StringResources.GetString(923167754);
    }

    private string label;

    private int ordinal;

    private System.Collections.Generic.List<double> values;

    private System.Collections.Generic.List<CartesianPointData> children;

    private System.Collections.Generic.List<int> childIds;

    private System.Collections.Generic.List<int> counts;

    private string trailer;
}

internal class TreeNode3
{
    protected TreeNode3[] children;

    public TreeNode3()
    {
    }

    internal TreeNode3 Descend(System.Collections.Generic.List<int> branchIndexes)
    {
        TreeNode3 t = this;

        for (int i = 0; i < branchIndexes.Count; i++)
        {
            t = t.children[branchIndexes[i]];
        }

        return t;
    }

    /// <summary>
    /// An empty list returns this node. Each index must be valid for its level, or the array access
    /// throws.
    /// </summary>
    internal TreeNode3 Descend( System.Collections.Generic.LinkedList<int> branchIndexes )
    {
        var first = branchIndexes.First;

        if (first != null)
        {
            TreeNode3 t = children[first.Value];

            while (first.Next != null)
            {
                first = first.Next;
                t = t.children[first.Value];
            }

            return t;
        }

        return this;
    }
}
