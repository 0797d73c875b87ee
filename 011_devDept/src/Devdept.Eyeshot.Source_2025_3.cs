internal sealed class Point3d : object
{
    private double x;

    private double y;

    private double z;

    public Point3d(double dx, double dy, double dz)
    {
        this.SetX(dx);
        this.SetY(dy);
        this.SetZ(dz);
    }

    public double GetX()
    {
        return this.x;
    }

    public void SetX(double value)
    {
        this.x = value;
    }

    public double GetY()
    {
        return this.y;
    }

    public void SetY(double value)
    {
        this.y = value;
    }

    public double GetZ()
    {
        return this.z;
    }

    public void SetZ(double value)
    {
        this.z = value;
    }

    public devDept.Serialization.ODA.Point3dSurrogate ToSurrogate()
    {
        return new devDept.Serialization.ODA.Point3dSurrogate(this);
    }
}

internal sealed class ProfileSegment : Entity2
{
    public int FirstIndex;

    public int SecondIndex;

    private int thirdIndex;

    private int fourthIndex;

    private int childComponents;

    public ProfileSegment(int child1, int child2, int childComponents, bool visible, string name, System.Drawing.Color color) : base(StringResources.GetString(923234295), visible, name, color)
    {
        this.FirstIndex = child1;
        this.SecondIndex = child2;
        this.childComponents = childComponents;
        this.thirdIndex = 0;
        this.fourthIndex = 0;
        this.isFlagged = 118;
        this.label = StringResources.GetString(923233220);
    }

    public ProfileSegment(int layer, int textStyle, int child, int newChild, bool plotFlag, bool visible, int colorNumber) : base(layer, textStyle, child, newChild, plotFlag, visible, colorNumber)
    {
    }

    public override void WriteFlagEntry(System.Collections.Generic.Dictionary<string, int> materialNames)
    {
        base.WriteFlagEntry(materialNames);
        this.AppendNumber(this.FirstIndex, ',');
        this.AppendNumber(this.SecondIndex, ',');
        this.AppendNumber(this.thirdIndex, ',');
        // The last value closes with ';' instead of ',' to end the entry, and the four indices are
        // written in a fixed order that ProcessChildren reads back.
        this.AppendNumber(this.fourthIndex, ';');
    }

    public override void ProcessChildren(string groupDxfCode, System.Collections.Generic.List<Entity2> blockEntityList)
    {
        // Fields 1 to 4 are read by position, so the split must produce at least five fields, or
        // indexing throws.
        string[] vals = Entity2.SplitFields(groupDxfCode);
        this.FirstIndex = StringCodec.ParseLengthPrefix(vals[1]);
        // Only the first two indices are marked in the block entity list; the third and fourth are
        // just stored.
        this.MarkHalfway(this.FirstIndex, blockEntityList);
        this.SecondIndex = StringCodec.ParseLengthPrefix(vals[2]);
        this.MarkHalfway(this.SecondIndex, blockEntityList);
        this.thirdIndex = StringCodec.ParseLengthPrefix(vals[3]);
        this.fourthIndex = StringCodec.ParseLengthPrefix(vals[4]);
    }
}

internal sealed class Vector3d : object
{
    private double x;

    private double y;

    private double z;

    public Vector3d()
    {
    }

    public double GetX()
    {
        return this.x;
    }

    public void SetX(double value)
    {
        this.x = value;
    }

    public double GetY()
    {
        return this.y;
    }

    public void SetY(double value)
    {
        this.y = value;
    }

    public double GetZ()
    {
        return this.z;
    }

    public void SetZ(double value)
    {
        this.z = value;
    }

    public static Vector3d Create()
    {
        return new Vector3d();
    }
}

internal sealed class Grid : object
{
    private EnergyMeter[] cells;

    private DepthHolder[] slots;

    public Grid(int length, int number, int c1, int c2)
    {
        // A zero or negative size leaves the matching array null rather than empty.
        if (length > 0)
        {
            this.cells = new EnergyMeter[length];
            for (int i = 0; i < length; i++)
            {
                this.cells[i] = new EnergyMeter();
            }
        }
        if (number > 0)
        {
            this.slots = new DepthHolder[number];
            for (int j = 0; j < number; j++)
            {
                this.slots[j] = new DepthHolder();
            }
        }
    }

    public EnergyMeter[] GetCells()
    {
        return this.cells;
    }

    public void SetCells(EnergyMeter[] value)
    {
        this.cells = value;
    }

    public DepthHolder[] GetSlots()
    {
        return this.slots;
    }

    public void SetSlots(DepthHolder[] value)
    {
        this.slots = value;
    }
}

internal sealed class ShapeProxy : GraphNode
{
    private Block2 block;

    private int dimensionMode;

    private float tolerance;

    private long userData;

    public ShapeProxy(Block2 p, int representsSingleValue, float tolerance, long userData)
    {
        this.block = p;
        this.dimensionMode = representsSingleValue;
        this.tolerance = tolerance;
        this.userData = userData;
    }

    [global::System.Runtime.CompilerServices.SpecialName]
    public override int Count()
    {
        return this.block.Count();
    }

    [global::System.Runtime.CompilerServices.SpecialName]
    public override int[] GetShape()
    {
        return this.block.Indices();
    }

    [global::System.Runtime.CompilerServices.SpecialName]
    public override int[] GetStrides()
    {
        return this.block.Offsets();
    }

    public override GraphNode CloneWith(GraphNode storage)
    {
        // The copy gets a cloned block, and each child is cloned recursively with the new node as
        // its parent.
        var newStruct = new ShapeNode(this.block.Clone(), this.dimensionMode, this.tolerance, this.userData);
        newStruct.SetDependencies(this.GetDependencies());
        newStruct.SetAttributes(this.GetAttributes());
        newStruct.SetParent(storage);
        foreach (var bufStruct2 in this.GetChildren())
        {
            newStruct.AddChild(bufStruct2.CloneWith(newStruct));
        }
        return newStruct;
    }

    public static ShapeProxy ReadShape(ParameterBlock buf)
    {
        var version = buf.GetSource();
        var iisBuffStructBaseExt1 = Block2.Read(buf, true);
        int iallDimensionsEqual = -1;
        // The all-dimensions-equal field is present only at scale 9 or above, and valid values are
        // 0 to 2; at lower scales it stays -1.
        if (buf.GetScale() >= 9.0)
        {
            iallDimensionsEqual = version.ReadAlignedShort();
            if (iallDimensionsEqual < 0 || iallDimensionsEqual > 2)
            {
                throw new System.ArgumentException(StringResources.GetString(923153188) + iallDimensionsEqual.ToString());
            }
        }
        // The tolerance is always read, and it sits between the flag and the user data, so the
        // read order must match the stream.
        float ilinearTol = version.ReadAlignedFloat();
        long iuserData = -1L;
        // User data is read only at scale 9 or above and when the flag is not 1; otherwise it
        // stays -1.
        if (buf.GetScale() >= 9.0 && iallDimensionsEqual != 1)
        {
            iuserData = version.ReadAlignedLongLow();
        }
        ShapeProxy proxy = new ShapeProxy(iisBuffStructBaseExt1, iallDimensionsEqual, ilinearTol, iuserData);
        return proxy;
    }
}

internal sealed class NormCalculator : object
{
    private SumOfSquaresHelper sumOfSquares;

    private StringMatcher matcher;

    public NormCalculator(SumOfSquaresHelper alglib, StringMatcher matcher)
    {
        this.sumOfSquares = alglib;
        this.matcher = matcher;
    }

    public NormCalculator() : this(new SumOfSquaresHelper(), new StringMatcher())
    {
    }

    /// <summary>Computes the specified norm of a general M-by-N matrix A.</summary>
    public double ComputeNorm(string Norm, int M, int N, double[] A, int offA, int lda, ref double[] Work, int offW)
    {
        int i = 0;
        int j = 0;
        double rResult, rValue = 0.0, rScale, rSum;
        // The offset pre-subtracts one column and one row so that the one-based element (i, j)
        // maps to A[i + j*lda + oA]; with offA 0 and lda 3, element (1,1) is A[0] and element
        // (1,2) is A[3].
        int oA = -1 - lda + offA;
        // Work is indexed one-based as well: Work[1 + oW] is Work[offW].
        int oW = -1 + offW;
        // Only the first character of Norm selects the norm; an empty Norm string makes Substring
        // throw before any size check.
        string cNrm = Norm.Substring(0, 1);
        // An empty matrix (M or N zero) yields 0 for every norm kind without touching A or Work.
        if (System.Math.Min(M, N) == 0)
        {
            rValue = 0.0;
        }
        else if (this.matcher.Matches(cNrm, StringResources.GetString(923160843)))
        {
            rValue = 0.0;
            // This branch keeps the largest absolute element; rValue starts at 0, so an all-zero
            // matrix returns 0.
            for (j = 1; j <= N; j++)
            {
                for (i = 1; i <= M; i++)
                {
                    rValue = System.Math.Max(rValue, System.Math.Abs(A[i + j * lda + oA]));
                }
            }
        }
        else if (this.matcher.Matches(cNrm, StringResources.GetString(923160728)) || cNrm == StringResources.GetString(923159821))
        {
            rValue = 0.0;
            // Each column's absolute values are summed and the largest column sum is kept; for
            // columns (1,-2) and (3,0) this gives max(3, 3) = 3.
            for (j = 1; j <= N; j++)
            {
                rSum = 0.0;
                for (i = 1; i <= M; i++)
                {
                    rSum += System.Math.Abs(A[i + j * lda + oA]);
                }
                rValue = System.Math.Max(rValue, rSum);
            }
        }
        else if (this.matcher.Matches(cNrm, StringResources.GetString(923160880)))
        {
            // The row-sum branch uses Work as scratch; it needs at least M writable slots starting
            // at offW, and their previous contents are overwritten.
            for (i = 1; i <= M; i++)
            {
                Work[i + oW] = 0.0;
            }
            // Absolute values are accumulated per row across all columns, so each Work slot ends
            // as the sum of its row; the largest row sum is then taken below.
            for (j = 1; j <= N; j++)
            {
                for (i = 1; i <= M; i++)
                {
                    Work[i + oW] = Work[i + oW] + System.Math.Abs(A[i + j * lda + oA]);
                }
            }
            rValue = 0.0;
            for (i = 1; i <= M; i++)
            {
                rValue = System.Math.Max(rValue, Work[i + oW]);
            }
        }
        else if (this.matcher.Matches(cNrm, StringResources.GetString(923160757)) || this.matcher.Matches(cNrm, StringResources.GetString(923160749)))
        {
            // Scale starts at 0 and sum at 1 so that the running value is scale*sqrt(sum); every
            // column is fed in turn with unit stride.
            rScale = 0.0;
            rSum = 1.0;
            for (j = 1; j <= N; j++)
            {
                this.sumOfSquares.AccumulateSumOfSquares(M, A, 1 + j * lda + oA, 1, ref rScale, ref rSum);
            }
            // Combining as scale times sqrt(sum) recovers the square root of the total sum of
            // squares.
            rValue = rScale * System.Math.Sqrt(rSum);
        }
        rResult = rValue;
        return rResult;
    }
}

internal sealed class StubEntity : ColumnSource
{
    protected ulong index;

    protected ulong flags;

    protected TypedDataWriter vertices;

    protected bool isClosed;

    protected long offset;

    protected double tolerance;

    protected double scale;

    public StubEntity(bool u, uint addrRead, BufferAttribute cSym, long chunkSize, double chunkRatio, double fanoutRatio, ulong start) : base(addrRead)
    {
        this.flags = start;
        this.vertices = cSym.Data;
        this.isClosed = u;
        this.offset = chunkSize;
        this.tolerance = chunkRatio;
        this.scale = fanoutRatio;
    }
}
