/// <summary>
/// A mutable 3D point, a profile-segment entity and a container of two object arrays. Point3d keeps
/// three coordinates behind get/set methods and turns itself into a serialization surrogate.
/// ProfileSegment holds four integer indices on top of Entity2. It writes them after the base entry
/// and reads them back from a split field string in the same order. Grid builds and exposes an
/// EnergyMeter array and a DepthHolder array.
/// </summary>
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

    /// <summary>
    /// The first two indices come from the child arguments, while the third and fourth start at
    /// zero until ProcessChildren sets them.
    /// </summary>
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

    /// <summary>
    /// Everything goes to the base constructor, so all four indices keep the language default of
    /// zero.
    /// </summary>
    public ProfileSegment(int layer, int textStyle, int child, int newChild, bool plotFlag, bool visible, int colorNumber) : base(layer, textStyle, child, newChild, plotFlag, visible, colorNumber)
    {
    }

    public override void WriteFlagEntry(System.Collections.Generic.Dictionary<string, int> materialNames)
    {
        // The base entry goes first, then the four indices in the order ProcessChildren reads
        // them: commas after the first three and a semicolon after the fourth.
        base.WriteFlagEntry(materialNames);
        this.AppendNumber(this.FirstIndex, ',');
        this.AppendNumber(this.SecondIndex, ',');
        this.AppendNumber(this.thirdIndex, ',');
        this.AppendNumber(this.fourthIndex, ';');
    }

    public override void ProcessChildren(string groupDxfCode, System.Collections.Generic.List<Entity2> blockEntityList)
    {
        // Fields 1 through 4 are read and field 0 is skipped, so the string needs at least five
        // fields or indexing throws.
        string[] vals = Entity2.SplitFields(groupDxfCode);
        this.FirstIndex = StringCodec.ParseLengthPrefix(vals[1]);
        // Only the first two indices go to MarkHalfway, each right after it is parsed.
        this.MarkHalfway(this.FirstIndex, blockEntityList);
        this.SecondIndex = StringCodec.ParseLengthPrefix(vals[2]);
        this.MarkHalfway(this.SecondIndex, blockEntityList);
        this.thirdIndex = StringCodec.ParseLengthPrefix(vals[3]);
        this.fourthIndex = StringCodec.ParseLengthPrefix(vals[4]);
    }
}


internal sealed class Grid : object
{
    private EnergyMeter[] cells;

    private DepthHolder[] slots;

    /// <summary>
    /// A length or number of zero or less leaves that array null, so GetCells or GetSlots can
    /// return null; otherwise every slot gets a new instance.
    /// </summary>
    public Grid(int length, int number, int c1, int c2)
    {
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

