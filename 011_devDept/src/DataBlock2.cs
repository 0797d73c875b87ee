internal sealed class DataBlock2
{
    public string PrimaryName;
    public string SecondaryName;
    public global::System.Collections.Generic.List<string> Tags;
    public string Description;
    public string Comment;
    public string Author;
    public string Source;
    public string Category;
    public string Version;
    public string Notes;
    public Tuning FirstBounds;
    public Tuning SecondBounds;
    public SolverSettings Curve;
    public Key6 Shape;
    public BoundsTracker Surface;
    public SixValueHolder Texture;
    public Coordinate Light;
    public Extent6 Sound;
    public OwnerHolder Material;
    public Layout2 Effect;
    public long Timestamp;
    /// <summary>
    /// Minima start at float.MaxValue, so any real coordinate compares smaller and replaces them.
    /// </summary>
    public float MinX = 3.4028235e+38f;
    public float MinY = 3.4028235e+38f;
    public float MinZ = 3.4028235e+38f;
    public DataBlock2()
    {
    }
}
