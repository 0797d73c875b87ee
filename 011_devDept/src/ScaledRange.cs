/*
 * An archive node that holds an integer index with inclusive lower and upper bounds, plus a scale
 * and an offset, and reports its kind as a decimal value. Each getter calls RequireArchive before
 * returning its field. The fields map to the getters by position, not by name: decimals is the
 * minimum, zeros the maximum, and exponent the offset.
 */
using System;
using System.Text;

internal sealed class ScaledRange : ArchiveNode
{
    private readonly long integer;
    private readonly long decimals;
    private readonly long zeros;
    private readonly double factor;
    private readonly double exponent;

    public ScaledRange(ArchiveReader db, long integer, long decimals, long zeros, double factor, double exponent) : base(db)
    {
        this.integer = integer;
        this.decimals = decimals;
        this.zeros = zeros;
        this.factor = factor;
        this.exponent = exponent;
    }

    public override ValueKind GetKind()
    {
        return ValueKind.DecimalValue;
    }

    public long GetIndex()
    {
        RequireArchive(StringResources.GetString(922953788), 25, StringResources.GetString(923162681));
        return integer;
    }

    public long GetMinIndex()
    {
        RequireArchive(StringResources.GetString(922953788), 30, StringResources.GetString(922956371));
        return decimals;
    }

    public long GetMaxIndex()
    {
        RequireArchive(StringResources.GetString(922953788), 35, StringResources.GetString(922956357));
        return zeros;
    }

    public double GetScale()
    {
        RequireArchive(StringResources.GetString(922953788), 41, StringResources.GetString(922938009));
        return factor;
    }

    public double GetOffset()
    {
        RequireArchive(StringResources.GetString(922953788), 46, StringResources.GetString(922893235));
        return exponent;
    }

    public double GetScaledValue()
    {
        RequireArchive(StringResources.GetString(922953788), 52, StringResources.GetString(922953672));
        // A linear map, not a power. Example: index 3, scale 0.5 and offset 2 give 3.5.
        return integer * factor + exponent;
    }

    internal void CheckRange()
    {
        // The bounds are inclusive, so an index equal to the minimum or the maximum passes.
        if (integer < decimals || integer > zeros)
        {
            throw new InvalidOperationException();
        }
    }
}
