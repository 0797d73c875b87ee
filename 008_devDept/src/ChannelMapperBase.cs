internal abstract class ChannelMapperBase
{
    private readonly ColorSpaceKind source;
    private ColorSpaceKind target;
    public abstract int ChannelCount();
    internal abstract int MaxValue();
    public abstract IColorSource Encode(double[] values);
    internal abstract double[] Decode(double[] values);
    public abstract IColorSource GetInitialColor();
    internal abstract System.Collections.Generic.IReadOnlyList<byte> TransformBytes(System.Collections.Generic.IReadOnlyList<byte> data);
    /// <summary>
    /// The target starts equal to the source, and subclasses may change it later through SetTarget.
    /// </summary>
    protected internal ChannelMapperBase(ColorSpaceKind kind)
    {
        source = kind;
        SetTarget(kind);
    }
    public ColorSpaceKind Source()
    {
        return source;
    }
    public ColorSpaceKind Target()
    {
        return target;
    }
    protected void SetTarget(ColorSpaceKind kind)
    {
        target = kind;
    }
    protected static byte ToByte(double value)
    {
        // Scales a 0..1 value to 0..255 with halves rounded up, so 0.5 * 255 = 127.5 becomes 128.
        // Values outside 0..1 wrap in the unchecked byte cast.
        return (byte)System.Math.Round(value * 255d, System.MidpointRounding.AwayFromZero);
    }
}
