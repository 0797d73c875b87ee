/// <summary>
/// Holds several internal helpers: silhouette face data that keeps the unhidden faces and derives
/// screen-space face normals, an offset elliptical arc that evaluates points and brackets where it
/// crosses a line, a sequential-layout header record, a parsed text record with index bookkeeping
/// and cyclic run building, a tuple comparer, a handle struct, and a service object that solves a
/// tridiagonal problem by splitting it into blocks. SilhouetteFaceData needs Faces and IsHidden
/// filled before CollectVisibleIndices, and that call must come before ComputeNormals.
/// EllipseArc.TryFindIntersections stores the line in fields that its parameter-to-distance method
/// reads, so that state must be set before the distance is evaluated. ComputeServices either
/// receives its collaborators or builds the whole graph itself. ComputeWorkArrays then checks its
/// arguments, reports minimum workspace sizes, splits the problem into independent blocks, solves
/// each block with a solver chosen by size, and orders the results.
/// </summary>
internal sealed class SilhouetteFaceData : devDept.Eyeshot.SilhoWireData
{

    /// <summary>
    /// ComputeNormals reads each entry's Rows[0] as the face's vertex indices into ScreenVertices.
    /// The length of this array sizes both Normals and the starting capacity of VisibleIndices.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public IntGrid[] Faces;

    /// <summary>
    /// The copy constructor shares this array by reference together with Faces.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public aik[] Segments;

    /// <summary>
    /// Holds one flag per face, indexed like Faces. CollectVisibleIndices walks the length of this
    /// array, not Faces.Length.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool[] IsHidden;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public double[] Depths;

    /// <summary>
    /// ComputeNormals fills this only at visible indices. Slots for hidden faces keep the array's
    /// default value.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public devDept.Geometry.Vector3D[] Normals;

    /// <summary>
    /// The copy constructor carries this across through GetFlag and SetFlag.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool flag;

    /// <summary>
    /// Holds the ascending indices of faces whose IsHidden entry is false. ComputeNormals iterates
    /// this list, so the list must be built first.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public System.Collections.Generic.IList<int> VisibleIndices;
    public SilhouetteFaceData(devDept.Eyeshot.Entities.Entity entity, System.Collections.Generic.Stack<devDept.Eyeshot.Entities.BlockReference> blockRefStack) : base(entity, blockRefStack)
    {
    }
    /// <summary>
    /// Takes over only Faces, Segments and the flag, and takes Segments only when Faces is
    /// non-null. IsHidden, Depths, Normals and VisibleIndices start unset and must be rebuilt. The
    /// arrays are assigned by reference, so both objects see later changes to their elements.
    /// </summary>
    public SilhouetteFaceData(SilhouetteFaceData silhoWireData) : base(silhoWireData)
    {
        if (silhoWireData != null)
        {
            if (silhoWireData.Faces != null)
            {
                this.Faces = silhoWireData.Faces;
                this.Segments = silhoWireData.Segments;
            }
            this.SetFlag(silhoWireData.GetFlag());
        }
    }
    public bool GetFlag()
    {
        return this.flag;
    }
    public void SetFlag(bool value)
    {
        this.flag = value;
    }
    /// <summary>
    /// Rebuilds the list from scratch on each call. Example: IsHidden = {false, true, false} gives
    /// VisibleIndices = {0, 2}. Faces must be non-null because its length sets the capacity.
    /// </summary>
    internal void CollectVisibleIndices()
    {
        this.VisibleIndices = new System.Collections.Generic.List<int>(this.Faces.Length);
        for (int i = 0; i < this.IsHidden.Length; i++)
        {
            if (!this.IsHidden[i])
            {
                this.VisibleIndices.Add(i);
            }
        }
    }
    /// <summary>
    /// Requires VisibleIndices from CollectVisibleIndices and base.ScreenVertices rows holding x, y
    /// and z in columns 0 to 2.
    /// </summary>
    internal void ComputeNormals()
    {
        this.Normals = new devDept.Geometry.Vector3D[this.Faces.Length];
        int[] vertexIndices;
        double[] candidate;
        int i;
        foreach (int index in VisibleIndices)
        {
            // Only the first row of the face grid is used as the polygon's vertex list.
            vertexIndices = this.Faces[index].Rows[0];
            double[] origin = new double[]
            {
                base.ScreenVertices[vertexIndices[0], 0],
                base.ScreenVertices[vertexIndices[0], 1],
                base.ScreenVertices[vertexIndices[0], 2]
            };
            double[] second = new double[]
            {
                base.ScreenVertices[vertexIndices[1], 0],
                base.ScreenVertices[vertexIndices[1], 1],
                base.ScreenVertices[vertexIndices[1], 2]
            };
            // Builds the edge from vertex 0 to vertex 1 and normalizes it, so the parallel test
            // below compares directions only.
            devDept.Geometry.Vector3D firstEdge = new devDept.Geometry.Vector3D(second[0] - origin[0], second[1] - origin[1], second[2] - origin[2]);
            firstEdge.Normalize();
            devDept.Geometry.Vector3D otherEdge = null;
            // Walks back from the last vertex to vertex 2 to find an edge from vertex 0 that is
            // not parallel to the first edge, so collinear points do not give a zero cross
            // product. If every candidate is parallel, the loop ends on the edge to vertex 2. The
            // loop body needs at least three vertices to run.
            for (i = vertexIndices.Length - 1; i > 1; i--)
            {
                candidate = new double[]
                {
                    base.ScreenVertices[vertexIndices[i], 0],
                    base.ScreenVertices[vertexIndices[i], 1],
                    base.ScreenVertices[vertexIndices[i], 2]
                };
                otherEdge = new devDept.Geometry.Vector3D(candidate[0] - origin[0], candidate[1] - origin[1], candidate[2] - origin[2]);
                otherEdge.Normalize();
                if (!devDept.Geometry.Vector3D.AreParallel(firstEdge, otherEdge))
                {
                    break;
                }
            }
            // The cross product of two unit edges has a length equal to the sine of the angle
            // between them, and it is stored without normalizing. Example: edges (1,0,0) and
            // (0,1,0) give (0,0,1).
            devDept.Geometry.Vector3D normal = devDept.Geometry.Vector3D.Cross(firstEdge, otherEdge);
            // Flips the normal toward non-negative screen Z, so stored normals share one
            // orientation whatever the vertex winding. Example: (0,0,-1) becomes (0,0,1).
            if (normal.Z < 0.0)
            {
                normal.Negate();
            }
            this.Normals[index] = normal;
        }
    }
}

internal sealed class EllipseArc : cex
{

    /// <summary>
    /// axisU and axisV are scaled by the two radii in every evaluation. Only the six-argument
    /// constructor sets them.
    /// </summary>
    private Vector3D2 axisU = new Vector3D2();

    private Vector3D2 axisV = new Vector3D2();

    /// <summary>
    /// TryFindIntersections sets this from the line, and the distance method reads it. That method
    /// therefore reflects a line only after one has been stored.
    /// </summary>
    private Vector3D2 lineDirection = new Vector3D2();
    public EllipseArc()
    {
    }

    /// <summary>
    /// Stores the center in acwl, radiusU in acwm, radiusV in acwn, their ratio in acwh and the
    /// offset in acwo.
    /// </summary>
    public EllipseArc(Vector3D2 center, double radiusU, double radiusV, double offset, Vector3D2 directionU, Vector3D2 directionV) : base()
    {
        acwl.CopyFrom(center);
        acwm = radiusU;
        acwn = radiusV;
        acwh = acwm / acwn;
        acwo = offset;
        this.axisU.CopyFrom(directionU);
        this.axisV.CopyFrom(directionV);
    }

    /// <summary>
    /// Combines axisU scaled by radiusV times qtp with axisV scaled by radiusU times qtq, then
    /// normalizes the sum.
    /// </summary>
    public override Vector3D2 EvaluateTangent(asf parameter)
    {
        Vector3D2 tangent = acwn * parameter.qtp * this.axisU + acwm * parameter.qtq * this.axisV;
        tangent.Normalize();
        return tangent;
    }

    /// <summary>
    /// Computes center + radiusU·qtp·axisU + radiusV·qtq·axisV without applying the acwo offset.
    /// Example: center at the origin, radii 2 and 1, axes X and Y, qtp 0 and qtq 1 give (0, 1, 0).
    /// </summary>
    public override Vector3D2 EvaluatePoint(asf parameter)
    {
        double scaledU = acwm * parameter.qtp;
        double scaledV = acwn * parameter.qtq;
        double x = acwl.uoi + scaledU * this.axisU.uoi + scaledV * this.axisV.uoi;
        double y = acwl.uoj + scaledU * this.axisU.uoj + scaledV * this.axisV.uoj;
        double z = acwl.uok + scaledU * this.axisU.uok + scaledV * this.axisV.uok;
        return new Vector3D2(x, y, z);
    }

    /// <summary>
    /// Returns the ellipse point for the given cosine and sine, moved by acwo along a unit normal.
    /// The normal is radiusV·cos·axisU + radiusU·sin·axisV, which for orthonormal axes is
    /// perpendicular to the point's derivative (-radiusU·sin, radiusV·cos). Example: radii 2 and 1,
    /// axes X and Y, cos 1, sin 0 and offset 0.5 give point (2,0,0), normal (1,0,0) and result
    /// (2.5,0,0).
    /// </summary>
    public override (double, double, double) EvaluatePointAndNormal(double cosine, double sine)
    {
        double normalX;
        double normalY;
        double normalZ;
        double length;
        double scaledU = acwm * cosine;
        double scaledV = acwn * sine;
        double pointX = acwl.uoi + scaledU * this.axisU.uoi + scaledV * this.axisV.uoi;
        double normalV;
        double pointY = acwl.uoj + scaledU * this.axisU.uoj + scaledV * this.axisV.uoj;
        double pointZ = acwl.uok + scaledU * this.axisU.uok + scaledV * this.axisV.uok;
        double normalU = cosine * acwn;
        normalV = sine * acwm;
        normalX = normalU * this.axisU.uoi + normalV * this.axisV.uoi;
        normalY = normalU * this.axisU.uoj + normalV * this.axisV.uoj;
        normalZ = normalU * this.axisU.uok + normalV * this.axisV.uok;
        length = System.Math.Sqrt(normalX * normalX + normalY * normalY + normalZ * normalZ);
        // A zero-length normal, as when both radii are zero, stays zero, so the offset then adds
        // nothing.
        if (length != 0.0)
        {
            normalX /= length;
            normalY /= length;
            normalZ /= length;
        }
        return (pointX + acwo * normalX, pointY + acwo * normalY, pointZ + acwo * normalZ);
    }

    /// <summary>
    /// Maps a parameter with period 4 to a point on the offset ellipse. It returns the signed
    /// distance from that point to the stored line point acwp, measured along lineDirection.
    /// </summary>
    public override double __ncec3e984b08eb766774f6479(double parameter)
    {
        double num;
        // Wraps the parameter into [0, 4] by whole periods, so one unit covers a quarter turn.
        // Example: 9.5 becomes 1.5, and -1 becomes 3.
        for (num = parameter; num > 4.0; num -= 4.0)
        {
        }
        for (; num < 0.0; num += 4.0)
        {
        }
        // Walks piecewise-linearly around a diamond through (1,0), (0,1), (-1,0) and (0,-1) at
        // parameters 0, 1, 2 and 3. Normalizing projects the result onto the unit circle as a
        // cosine-sine pair. Example: 0.5 gives (0.5, 0.5), which normalizes to about (0.707,
        // 0.707).
        double num2 = (num < 2.0) ? (1.0 - num) : (num - 3.0);
        double num3 = (num < 3.0) ? ((num > 1.0) ? (2.0 - num) : num) : (num - 4.0);
        double num4 = System.Math.Sqrt(num2 * num2 + num3 * num3);
        if (num4 != 0.0)
        {
            num2 /= num4;
            num3 /= num4;
        }
        (double num5, double num6, double num7) = this.EvaluatePointAndNormal(num2, num3);
        // Takes the vector from the curve point to the stored line point, which the return
        // projects onto lineDirection.
        double num8 = acwp.uoi - num5;
        double num9 = acwp.uoj - num6;
        double num10 = acwp.uok - num7;
        return num8 * this.lineDirection.uoi + num9 * this.lineDirection.uoj + num10 * this.lineDirection.uok;
    }

    /// <summary>
    /// Stores the line and samples four symmetric angles. When the sampled values show both signs,
    /// it refines one parameter inside the bracket between them and one in the rest of the period,
    /// storing them in acwi and acwj. It returns false when no sign change is seen.
    /// </summary>
    public bool TryFindIntersections(Item2 line)
    {
        this.lineDirection.CopyFrom(line.nxu.Clone());
        acwp.CopyFrom(line.nxs);
        double sine = 0.0;
        // When both line points share the second coordinate, sine is chosen where
        // radiusU·cos·axisU.uoj + radiusV·sin·axisV.uoj is stationary. Setting the derivative to
        // zero gives tan = radiusV·axisV.uoj / (radiusU·axisU.uoj), and this line takes the
        // absolute sine of that angle.
        if (line.nxs.uoj == line.nxt.uoj)
        {
            double scaledV = this.acwn * this.axisV.uoj;
            double scaledU = this.acwm * this.axisU.uoj;
            sine = System.Math.Sqrt(scaledV * scaledV / (scaledU * scaledU + scaledV * scaledV));
        }
        else if (line.nxs.uoi == line.nxt.uoi)
        {
            // Makes the same choice with the first coordinate when the line points share it. If
            // neither coordinate matches, sine stays 0 and the samples fall on the ends of axisU.
            double scaledV = this.acwn * this.axisV.uoi;
            double scaledU = this.acwm * this.axisU.uoi;
            sine = System.Math.Sqrt(scaledV * scaledV / (scaledU * scaledU + scaledV * scaledV));
        }
        bool hasPositive = false;
        bool hasNegative = false;
        asf candidate = new asf();
        asf positive = new asf();
        asf negative = new asf();
        // Cosine is the non-negative root, so the four samples below cover every sign combination,
        // one per quadrant.
        double cosine = System.Math.Sqrt(1.0 - sine * sine);
        hasPositive = false;
        hasNegative = false;
        // Each sample turns a cosine-sine pair into a parameter through bpv.ymj, evaluates it with
        // acwt, and keeps it as the positive or the negative sample. A later sample of the same
        // sign replaces an earlier one, and an exact zero is not recorded.
        candidate.qts(bpv.ymj(cosine, sine));
        double distance = this.acwt(candidate.qtr);
        if (distance > 0.0)
        {
            hasPositive = true;
            positive.qtt(candidate);
        }
        else if (distance < 0.0)
        {
            hasNegative = true;
            negative.qtt(candidate);
        }
        candidate.qts(bpv.ymj(cosine, -sine));
        distance = this.acwt(candidate.qtr);
        if (distance > 0.0)
        {
            hasPositive = true;
            positive.qtt(candidate);
        }
        else if (distance < 0.0)
        {
            hasNegative = true;
            negative.qtt(candidate);
        }
        candidate.qts(bpv.ymj(-cosine, sine));
        distance = this.acwt(candidate.qtr);
        if (distance > 0.0)
        {
            hasPositive = true;
            positive.qtt(candidate);
        }
        else if (distance < 0.0)
        {
            hasNegative = true;
            negative.qtt(candidate);
        }
        candidate.qts(bpv.ymj(-cosine, -sine));
        distance = this.acwt(candidate.qtr);
        if (distance > 0.0)
        {
            hasPositive = true;
            positive.qtt(candidate);
        }
        else if (distance < 0.0)
        {
            hasNegative = true;
            negative.qtt(candidate);
        }
        // Opposite signs at the two kept parameters bracket a sign change. The rest of the period
        // is written as [upper - 4, lower] so it still increases. Example: samples at 0.5
        // (negative) and 2.5 (positive) give the brackets [0.5, 2.5] and [-1.5, 0.5].
        if (hasPositive && hasNegative)
        {
            double lower = 0.0;
            double upper = 0.0;
            // Equal parameters fall through both branches and leave lower and upper at 0.
            if (positive.qtr > negative.qtr)
            {
                lower = negative.qtr;
                upper = positive.qtr;
            }
            else if (negative.qtr > positive.qtr)
            {
                upper = negative.qtr;
                lower = positive.qtr;
            }
            // Both refinements use tolerances 3E-16 and 1E-10 and pass this object to bpv.ymk.
            double first = bpv.ymk(lower, upper, 3E-16, 1E-10, this);
            double second = bpv.ymk(upper - 4.0, lower, 3E-16, 1E-10, this);
            this.acwi.qts(first);
            this.acwj.qts(second);
            return true;
        }
        return false;
    }
}

/// <summary>
/// Sequential layout keeps the fields in declaration order for marshalling. The class has only the
/// fields and an empty constructor, so code outside it supplies every value.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
internal sealed class NativeFileHeader
{

    public uint HeaderSize;
    public string FileName;

    public uint ColumnCount;

    public uint RowCount;

    public OpRecord[] Columns;

    public uint Flags;

    public BlockInfo Origin;

    public uint Stride;

    public uint Offset;

    public uint Length;

    public uint Capacity;

    public BranchRecord[] Tables;

    public uint Revision;

    public uint Checksum;

    public uint Reserved;

    public double Scale;

    public double Tolerance;

    public BlockInfo Extent;

    public uint Count;

    public ViewSettings[] Sections;

    public yd Metadata;

    public GroupRecord Trailer;
    public NativeFileHeader()
    {
    }
}

/// <summary>
/// Represents a record parsed from text and keyed by Index in a shared dictionary. Subclasses may
/// override the virtual hooks for clearing the dirty flag, linking, ownership, binding and values.
/// </summary>
internal class ParsedRecord
{

    public string Tag;

    internal ParseState Kind;

    public int Index;

    protected string SourceText;

    public string Comment;

    protected string Expression;

    protected bool IsDirty;

    private GroupNode3 owner;

    internal NodeGroup2 binding;

    /// <summary>
    /// Holds exactly three numbers once SetValues has run and is unset before that, which hasValues
    /// reports.
    /// </summary>
    public double[] values;

    internal bool hasValues = false;

    internal string valueText = string.Empty;
    internal ParsedRecord()
    {
    }
    /// <summary>
    /// Registers itself in records under its final index, and Dictionary.Add throws if that index
    /// is already present.
    /// </summary>
    internal ParsedRecord(int index, string sourceText, string expression, System.Collections.Generic.Dictionary<int, ParsedRecord> records, ref int nextIndex, bool isNested)
    {
        this.Kind = default(ParseState);
        int value = index;
        this.Index = value;
        this.SourceText = sourceText;
        // A comment is split off only when the trimmed text starts with one of the two looked-up
        // markers. TextScanner.yet updates the text and the comment by reference, and Expression
        // then holds the trimmed remainder.
        string text = expression.Trim();
        if (text.IndexOf(StringLookup.GetString(1159768827)) == 0 || text.IndexOf(StringLookup.GetString(1159833332)) == 0)
        {
            string comment = string.Empty;
            TextScanner.yet(ref text, ref comment);
            this.Comment = comment;
            this.Expression = text;
        }
        else
        {
            // Otherwise keeps the untrimmed expression exactly as given.
            this.Expression = expression;
            this.Comment = string.Empty;
        }
        this.IsDirty = false;
        // An index of -1 requests an automatic one: nextIndex is decremented and its new value is
        // used, so automatic indices count downward. Example: nextIndex -5 gives this record -6
        // and leaves nextIndex at -6.
        if (this.Index == -1)
        {
            int current = nextIndex;
            int assigned = current - 1;
            nextIndex = assigned;
            this.Index = assigned;
        }
        records.Add(this.Index, this);
    }

    /// <summary>
    /// Returns false and leaves index untouched only when Index is -1.
    /// </summary>
    public bool TryGetIndex(ref int index)
    {
        bool result;
        if (this.Index != -1)
        {
            index = this.Index;
            result = true;
        }
        else
        {
            result = false;
        }
        return result;
    }

    internal virtual void ClearDirty(System.Collections.Generic.Dictionary<int, ParsedRecord> records, bool recursive)
    {
        this.IsDirty = false;
    }
    /// <summary>
    /// Negative indices return null without a lookup, so this cannot find records with automatic
    /// negative indices. Unknown indices also give null.
    /// </summary>
    protected internal ParsedRecord FindByIndex(int index, System.Collections.Generic.Dictionary<int, ParsedRecord> records)
    {
        ParsedRecord result;
        if (index < 0 || !records.TryGetValue(index, out result))
        {
            result = null;
        }
        return result;
    }

    internal void Bind(FunctionCall call)
    {
    }

    internal virtual void Link(ParsedRecord record)
    {
    }

    internal virtual void SetOwner(GroupNode3 value)
    {
        this.owner = value;
    }

    internal virtual void SetBinding(NodeGroup2 value)
    {
        this.binding = value;
    }

    /// <summary>
    /// Copies the first three entries, so source needs at least three. This base version does not
    /// use records.
    /// </summary>
    internal virtual void SetValues(double[] source, string text, System.Collections.Generic.Dictionary<int, ParsedRecord> records)
    {
        this.hasValues = true;
        this.values = new double[3];
        this.values[0] = source[0];
        this.values[1] = source[1];
        this.values[2] = source[2];
        this.valueText = text;
    }
    /// <summary>
    /// Writes into the caller's array, which needs at least three slots, and requires an earlier
    /// SetValues.
    /// </summary>
    public void GetValues(ref double[] target, ref string text)
    {
        target[0] = this.values[0];
        target[1] = this.values[1];
        target[2] = this.values[2];
        text = this.valueText;
    }

    /// <summary>
    /// Run-length encodes samples cyclically, comparing each sample with the next and the last with
    /// the first. When the value changes it appends a run to runs without clearing it, with kus as
    /// the value and kut as the length. Example: {1, 1, 2, 2} appends (1, 2) and (2, 2). An empty
    /// list appends nothing.
    /// </summary>
    internal void BuildRuns(System.Collections.Generic.List<double> samples, ref System.Collections.Generic.List<abl> runs)
    {
        int count = samples.Count;
        int runLength = 0;
        for (int i = 0; i < count; i++)
        {
            double current = samples[i];
            double next;
            if (i == count - 1)
            {
                next = samples[0];
            }
            else
            {
                next = samples[i + 1];
            }
            if (current == next)
            {
                runLength++;
            }
            else
            {
                runLength++;
                abl item = default(abl);
                item.kus = current;
                item.kut = runLength;
                runs.Add(item);
                runLength = 0;
            }
        }
    }
    /// <summary>
    /// Formats Index and Comment with a looked-up format string and looked-up labels.
    /// </summary>
    public override string ToString()
    {
        return string.Format(StringLookup.GetString(1159832844), new object[]
        {
            StringLookup.GetString(1159832853),
            this.Index,
            StringLookup.GetString(1159763770),
            this.Comment
        });
    }
}

internal sealed class PairComparer : System.Collections.Generic.IComparer<System.Tuple<uint, uint>>
{
    public PairComparer()
    {
    }
    /// <summary>
    /// Orders pairs ascending by Item1, then by Item2.
    /// </summary>
    int System.Collections.Generic.IComparer<System.Tuple<uint, uint>>.Compare(System.Tuple<uint, uint> x, System.Tuple<uint, uint> y)
    {
        int result;
        if (x.Item1 < y.Item1)
        {
            result = -1;
        }
        else if (y.Item1 < x.Item1)
        {
            result = 1;
        }
        else if (x.Item2 < y.Item2)
        {
            result = -1;
        }
        else
        {
            result = 1;
        }
        return result;
    }
}

/// <summary>
/// Wraps one OwnerRef plus an ExtendedIndex. The explicit BindableBase members forward to GetHandle
/// and SetHandle.
/// </summary>
internal struct ShortRefHandle : BindableBase
{

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private OwnerRef handle;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public ushort ExtendedIndex;
    [System.Runtime.CompilerServices.SpecialName]
    public OwnerRef GetHandle()
    {
        return this.handle;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public void SetHandle(OwnerRef value)
    {
        this.handle = value;
    }

    OwnerRef BindableBase.GetRootNode() { return GetHandle(); }
    void BindableBase.SetRootNode(OwnerRef value) { SetHandle(value); }
}

/// <summary>
/// Holds the numeric collaborators used by ComputeWorkArrays. Both constructors fill the same
/// fields.
/// </summary>
internal sealed class ComputeServices
{

    private FirstLetterComparer letterComparer;

    private aut tuning;

    private Evaluator2 evaluator;

    private avi normEstimator;

    private MatrixProductKernel multiplier;

    private chx copier;

    private cen divideSolver;

    private amx scaler;

    private TriangularFiller triangularFiller;

    private baf sortHelper;

    private bca smallSolver;

    private cgx valuesSolver;

    private bxb swapper;

    private ErrorSink errorSink;
    /// <summary>
    /// Stores each collaborator as given, without checks.
    /// </summary>
    public ComputeServices(FirstLetterComparer letterComparer, aut tuning, Evaluator2 evaluator, avi normEstimator, MatrixProductKernel multiplier, chx copier, cen divideSolver, amx scaler, TriangularFiller triangularFiller, baf sortHelper, bca smallSolver, cgx valuesSolver, bxb swapper, ErrorSink errorSink)
    {
        this.letterComparer = letterComparer;
        this.tuning = tuning;
        this.evaluator = evaluator;
        this.normEstimator = normEstimator;
        this.multiplier = multiplier;
        this.copier = copier;
        this.divideSolver = divideSolver;
        this.scaler = scaler;
        this.triangularFiller = triangularFiller;
        this.sortHelper = sortHelper;
        this.smallSolver = smallSolver;
        this.valuesSolver = valuesSolver;
        this.swapper = swapper;
        this.errorSink = errorSink;
    }
    /// <summary>
    /// Builds the object graph in dependency order: leaf helpers first, then tuning, topology and
    /// the evaluator, then the solvers that use them. Objects such as the merge and secular steps
    /// are built only to be passed into divideSolver and are not kept as fields. A single
    /// WorkspaceBuffer and a single ErrorSink instance go to every object here that takes one.
    /// </summary>
    public ComputeServices()
    {
        FirstLetterComparer letterComparer = new FirstLetterComparer();
        FloatingPointProbe probe = new FloatingPointProbe();
        cel limits = new cel();
        SettingsStore settings = new SettingsStore();
        ScaledNormCalculator normCalculator = new ScaledNormCalculator();
        ErrorSink errorSink = new ErrorSink();
        WorkspaceBuffer scratch = new WorkspaceBuffer();
        FactorizationHelper factorization = new FactorizationHelper();
        cdg rotations = new cdg();
        aid vectorOps = new aid();
        air rankUpdater = new air();
        ArrayScaler arrayScaler = new ArrayScaler();
        rr reflector = new rr();
        baq rootFinder = new baq();
        ajk planeRotator = new ajk();
        bnq pivotSolver = new bnq();
        bxb swapper = new bxb();
        aut tuning = new aut(probe, limits);
        EdgeTable edges = new EdgeTable(settings);
        SeriesSolver series = new SeriesSolver(settings);
        VertexTable vertices = new VertexTable(settings);
        TopologyContext topology = new TopologyContext(settings, edges, series, vertices);
        Evaluator2 evaluator = new Evaluator2(letterComparer, topology);
        avi normEstimator = new avi(letterComparer, normCalculator);
        MatrixProductKernel multiplier = new MatrixProductKernel(letterComparer, errorSink);
        chx copier = new chx(letterComparer);
        caf mergeSolver = new caf(factorization, evaluator, rotations, scratch, copier, vectorOps, rankUpdater, arrayScaler, errorSink);
        BracketSolver bracketSolver = new BracketSolver(evaluator);
        chs secularSolver = new chs(evaluator, rootFinder, bracketSolver);
        TriangularFiller triangularFiller = new TriangularFiller(letterComparer);
        SplineSolverContext splineContext = new SplineSolverContext(settings, reflector, scratch, multiplier, copier, secularSolver, triangularFiller, errorSink);
        ayw mergeStep = new ayw(scratch, mergeSolver, splineContext, vectorOps, errorSink);
        apa deflation = new apa(factorization, evaluator, rotations, scratch, copier, vectorOps, rankUpdater, arrayScaler, errorSink);
        ip secularStep = new ip(settings, reflector, scratch, secularSolver, errorSink);
        MatrixVectorPipeline pipeline = new MatrixVectorPipeline(letterComparer, errorSink);
        uo vectorUpdater = new uo(scratch, pipeline, rankUpdater, errorSink);
        bvp mergeDriver = new bvp(multiplier, deflation, secularStep, vectorUpdater, vectorOps, errorSink);
        api qlSolver = new api(evaluator);
        amx scaler = new amx(letterComparer, evaluator, errorSink);
        wq rotationApplier = new wq(letterComparer, errorSink);
        baf sortHelper = new baf(letterComparer, errorSink);
        bca smallSolver = new bca(letterComparer, evaluator, normEstimator, rotations, planeRotator, pivotSolver, qlSolver, scaler, triangularFiller, rotationApplier, sortHelper, swapper, errorSink);
        cen divideSolver = new cen(scratch, multiplier, copier, mergeStep, mergeDriver, smallSolver, errorSink, tuning);
        cgx valuesSolver = new cgx(evaluator, normEstimator, rotations, planeRotator, scaler, sortHelper, errorSink);
        this.letterComparer = letterComparer;
        this.tuning = tuning;
        this.evaluator = evaluator;
        this.normEstimator = normEstimator;
        this.multiplier = multiplier;
        this.copier = copier;
        this.divideSolver = divideSolver;
        this.scaler = scaler;
        this.triangularFiller = triangularFiller;
        this.sortHelper = sortHelper;
        this.smallSolver = smallSolver;
        this.valuesSolver = valuesSolver;
        this.swapper = swapper;
        this.errorSink = errorSink;
    }
    /// <summary>
    /// Solves the tridiagonal problem given by diagonal (n entries) and offDiagonal (n - 1 entries)
    /// in the mode selected by compz. On return info is 0 on success, negative for a bad argument
    /// and positive when a block fails.
    /// </summary>
    public void ComputeWorkArrays(string compz, int n, ref double[] diagonal, int diagonalOffset, ref double[] offDiagonal, int offDiagonalOffset, ref double[] vectors, int vectorsOffset, int leadingDimension, ref double[] work, int workOffset, int workLength, ref int[] intWork, int intWorkOffset, int intWorkLength, ref int info)
    {
        bool isQuery = false;
        int start = 0;
        int end = 0;
        int mode = 0;
        int outer = 0;
        int column = 0;
        int minIndex = 0;
        int inner = 0;
        int levels = 0;
        int minIntWork = 0;
        int minWork = 0;
        int blockSize = 0;
        int smallSize = 0;
        int storeOffset = 0;
        int firstColumn = 0;
        double epsilon = 0.0;
        double norm = 0.0;
        double minValue = 0.0;
        double tiny = 0.0;
        bool failed = false;

        // Offsets are shifted for one-based indexing: element i lives at base + i, and vectors(i,
        // j) at vectorsBase + i + j·leadingDimension, which is column-major with columns
        // leadingDimension apart.
        int diagonalBase = -1 + diagonalOffset;
        int offDiagonalBase = -1 + offDiagonalOffset;
        int vectorsBase = -1 - leadingDimension + vectorsOffset;
        int workBase = -1 + workOffset;
        int intWorkBase = -1 + intWorkOffset;
        // Only the first character of compz is compared.
        compz = compz.Substring(0, 1);
        info = 0;
        // Either workspace length at -1 makes the call a size query: the sizes are written to the
        // first work slots and the method returns before solving.
        isQuery = workLength == -1 || intWorkLength == -1;
        // Three looked-up letters select mode 0, 1 or 2. Mode 0 never writes vectors, while modes
        // 1 and 2 do, and for them leadingDimension must then be at least n.
        if (this.letterComparer.CompareFirstLetter(compz, StringLookup.GetString(1159766508)))
        {
            mode = 0;
        }
        else if (this.letterComparer.CompareFirstLetter(compz, StringLookup.GetString(1159766079)))
        {
            mode = 1;
        }
        else if (this.letterComparer.CompareFirstLetter(compz, StringLookup.GetString(1159766524)))
        {
            mode = 2;
        }
        else
        {
            mode = -1;
        }
        // The checks run in order, so only the first failing argument is reported: -1 for mode, -2
        // for n and -6 for leadingDimension.
        if (mode < 0)
        {
            info = -1;
        }
        else if (n < 0)
        {
            info = -2;
        }
        else if (leadingDimension < 1 || (mode > 0 && leadingDimension < System.Math.Max(1, n)))
        {
            info = -6;
        }
        if (info == 0)
        {
            // smallSize, taken from the tuning object, is the largest size handled by smallSolver
            // instead of divideSolver.
            smallSize = this.tuning.rmw(9, StringLookup.GetString(1159772559), StringLookup.GetString(1159766025), 0, 0, 0, 0);
            if (n <= 1 || mode == 0)
            {
                minIntWork = 1;
                minWork = 1;
            }
            else if (n <= smallSize)
            {
                minIntWork = 1;
                minWork = 2 * (n - 1);
            }
            else
            {
                // levels becomes the smallest exponent with 2^levels >= n, computed as truncated
                // log2 plus up to two corrections for rounding. Example: n = 100 gives 6, then 7
                // because 64 < 100.
                levels = System.Convert.ToInt32(System.Math.Truncate(System.Math.Log(System.Convert.ToDouble(n)) / System.Math.Log(2.0)));
                if (System.Math.Pow(2.0, (double)levels) < (double)n)
                {
                    levels++;
                }
                if (System.Math.Pow(2.0, (double)levels) < (double)n)
                {
                    levels++;
                }
                // Example with n = 100 and levels 7: mode 1 needs 1 + 300 + 1400 + 30000 = 31701
                // doubles and 6 + 600 + 3500 = 4106 ints, and mode 2 needs 1 + 400 + 10000 = 10401
                // doubles and 3 + 500 = 503 ints.
                if (mode == 1)
                {
                    minWork = 1 + 3 * n + 2 * n * levels + 3 * (int)System.Math.Pow((double)n, 2.0);
                    minIntWork = 6 + 6 * n + 5 * n * levels;
                }
                else if (mode == 2)
                {
                    minWork = 1 + 4 * n + (int)System.Math.Pow((double)n, 2.0);
                    minIntWork = 3 + 5 * n;
                }
            }
            // The minimum sizes are written before the length checks, so a query or a too-small
            // caller can read them. This needs the first slot of both work and intWork.
            work[1 + workBase] = minWork;
            intWork[1 + intWorkBase] = minIntWork;
            if (workLength < minWork && !isQuery)
            {
                info = -8;
            }
            else if (intWorkLength < minIntWork && !isQuery)
            {
                info = -10;
            }
        }
        // Reports the failing argument position as a positive number, then returns with info still
        // negative.
        if (info != 0)
        {
            this.errorSink.ReportIllegalValue(StringLookup.GetString(1159772559), -info);
            return;
        }
        if (isQuery)
        {
            return;
        }
        if (n == 0)
        {
            return;
        }
        // A 1-by-1 problem is already solved, and vectors(1,1) is set to 1 when vectors are
        // requested.
        if (n == 1)
        {
            if (mode != 0)
            {
                vectors[1 + leadingDimension + vectorsBase] = 1.0;
            }
            return;
        }

        // A values-only call, or a whole problem no larger than smallSize, goes to a single solver
        // call. Larger problems are split below.
        if (mode == 0)
        {
            this.valuesSolver.adpm(n, ref diagonal, diagonalOffset, ref offDiagonal, offDiagonalOffset, ref info);
        }
        else if (n <= smallSize)
        {
            this.smallSolver.ugx(compz, n, ref diagonal, diagonalOffset, ref offDiagonal, offDiagonalOffset, ref vectors, vectorsOffset, leadingDimension, ref work, workOffset, ref info);
        }
        else
        {
            // In mode 1, work positions 1 to n·n form one area and storeOffset marks a second area
            // after it. In mode 2 both areas start at position 1.
            if (mode == 1)
            {
                storeOffset = 1 + n * n;
            }
            else
            {
                storeOffset = 1;
            }
            // Mode 2 fills the whole n-by-n vectors matrix, passing 0.0 and 1.0, before any block
            // solve. Each block later writes its own diagonal block.
            if (mode == 2)
            {
                this.triangularFiller.FillTriangular(StringLookup.GetString(1159773745), n, n, 0.0, 1.0, ref vectors, vectorsOffset, leadingDimension);
            }
            // A zero norm skips all solving and ordering, leaving diagonal and vectors as they
            // are.
            norm = this.normEstimator.rwf(StringLookup.GetString(1159766041), n, diagonal, diagonalOffset, offDiagonal, offDiagonalOffset);
            if (norm != 0.0)
            {
                epsilon = this.evaluator.abue(StringLookup.GetString(1159766057));
                start = 1;
                // Splits the matrix at each off-diagonal entry whose magnitude is at most
                // epsilon·sqrt|d(end)|·sqrt|d(end+1)|, so each block from start to end can be
                // solved on its own. Example: d = 4 and 9 with epsilon 1e-16 gives a threshold of
                // 6e-16.
                while (start <= n)
                {
                    end = start;
                    while (end < n)
                    {
                        tiny = epsilon * System.Math.Sqrt(System.Math.Abs(diagonal[end + diagonalBase])) * System.Math.Sqrt(System.Math.Abs(diagonal[end + 1 + diagonalBase]));
                        if (!(System.Math.Abs(offDiagonal[end + offDiagonalBase]) > tiny))
                        {
                            break;
                        }
                        end++;
                    }
                    blockSize = end - start + 1;
                    // A 1-by-1 block needs no work, because its diagonal entry is already final.
                    if (blockSize == 1)
                    {
                        start = end + 1;
                    }
                    else
                    {
                        // A large block is scaled by its norm to unit size, solved by
                        // divideSolver, and then its diagonal is scaled back. offDiagonal stays
                        // scaled.
                        if (blockSize > smallSize)
                        {
                            norm = this.normEstimator.rwf(StringLookup.GetString(1159766041), blockSize, diagonal, start + diagonalBase, offDiagonal, start + offDiagonalBase);
                            this.scaler.oww(StringLookup.GetString(1159766033), 0, 0, norm, 1.0, blockSize, 1, ref diagonal, start + diagonalBase, blockSize, ref info);
                            this.scaler.oww(StringLookup.GetString(1159766033), 0, 0, norm, 1.0, blockSize - 1, 1, ref offDiagonal, start + offDiagonalBase, blockSize - 1, ref info);
                            // In mode 1 the block's columns span all n rows of vectors starting at
                            // row 1. In mode 2 they start at the block's own row, start.
                            if (mode == 1)
                            {
                                firstColumn = 1;
                            }
                            else
                            {
                                firstColumn = start;
                            }
                            this.divideSolver.acvm(mode, n, blockSize, ref diagonal, start + diagonalBase, ref offDiagonal, start + offDiagonalBase, ref vectors, firstColumn + start * leadingDimension + vectorsBase, leadingDimension, ref work, 1 + workBase, n, ref work, storeOffset + workBase, ref intWork, intWorkOffset, ref info);
                            if (info != 0)
                            {
                                // Re-encodes the block-local code into whole-matrix terms: its
                                // quotient by blockSize + 1 and the StringBuilderHelper.acfw value
                                // are each shifted by start - 1 and combined in base n + 1.
                                // Solving stops, and the final ordering is skipped.
                                info = (info / (blockSize + 1) + start - 1) * (n + 1) + StringBuilderHelper.acfw(info, blockSize + 1) + start - 1;
                                failed = true;
                                break;
                            }
                            this.scaler.oww(StringLookup.GetString(1159766033), 0, 0, 1.0, norm, blockSize, 1, ref diagonal, start + diagonalBase, blockSize, ref info);
                        }
                        else
                        {
                            // Mode 1 solves the block into a blockSize-square area at the start of
                            // work and copies the affected n-by-blockSize columns of vectors to
                            // storeOffset. It then multiplies them back into vectors, so the
                            // existing columns combine with the block result.
                            if (mode == 1)
                            {
                                this.smallSolver.ugx(StringLookup.GetString(1159766524), blockSize, ref diagonal, start + diagonalBase, ref offDiagonal, start + offDiagonalBase, ref work, workOffset, blockSize, ref work, blockSize * blockSize + 1 + workBase, ref info);
                                this.copier.advv(StringLookup.GetString(1159766017), n, blockSize, vectors, 1 + start * leadingDimension + vectorsBase, leadingDimension, ref work, storeOffset + workBase, n);
                                this.multiplier.Multiply(StringLookup.GetString(1159766508), StringLookup.GetString(1159766508), n, blockSize, blockSize, 1.0, work, storeOffset + workBase, n, work, workOffset, blockSize, 0.0, ref vectors, 1 + start * leadingDimension + vectorsBase, leadingDimension);
                            }
                            else if (mode == 2)
                            {
                                this.smallSolver.ugx(StringLookup.GetString(1159766524), blockSize, ref diagonal, start + diagonalBase, ref offDiagonal, start + offDiagonalBase, ref vectors, start + start * leadingDimension + vectorsBase, leadingDimension, ref work, workOffset, ref info);
                            }
                            else
                            {
                                this.valuesSolver.adpm(blockSize, ref diagonal, start + diagonalBase, ref offDiagonal, start + offDiagonalBase, ref info);
                            }
                            if (info != 0)
                            {
                                // The code start·(n + 1) + end records the failing block's range.
                                // Example: start 3, end 7 and n 10 give 40.
                                info = start * (n + 1) + end;
                                failed = true;
                                break;
                            }
                        }
                        start = end + 1;
                    }
                }
                // blockSize still holds the last block's size, so it equals n only when the matrix
                // was one block. Otherwise the separate block results are put into one ordering.
                if (!failed && blockSize != n)
                {
                    if (mode == 0)
                    {
                        this.sortHelper.tqy(StringLookup.GetString(1159766524), n, ref diagonal, diagonalOffset, ref info);
                    }
                    else
                    {
                        // Selection-sorts diagonal ascending: each pass moves the smallest
                        // remaining value into place and swaps the matching columns of vectors, so
                        // each column stays paired with its value.
                        for (outer = 2; outer <= n; outer++)
                        {
                            column = outer - 1;
                            minIndex = column;
                            minValue = diagonal[column + diagonalBase];
                            for (inner = outer; inner <= n; inner++)
                            {
                                if (diagonal[inner + diagonalBase] < minValue)
                                {
                                    minIndex = inner;
                                    minValue = diagonal[inner + diagonalBase];
                                }
                            }
                            if (minIndex != column)
                            {
                                diagonal[minIndex + diagonalBase] = diagonal[column + diagonalBase];
                                diagonal[column + diagonalBase] = minValue;
                                this.swapper.aasq(n, ref vectors, 1 + column * leadingDimension + vectorsBase, 1, ref vectors, 1 + minIndex * leadingDimension + vectorsBase, 1);
                            }
                        }
                    }
                }
            }
        }

        // The sizes are written again because the solvers use work and intWork as scratch, and a
        // caller who completes a solve finds the minimum sizes in the first slots.
        work[1 + workBase] = minWork;
        intWork[1 + intWorkBase] = minIntWork;
    }
}

