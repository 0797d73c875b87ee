/// <summary>
/// Holds SizeInfo entries read one after another from a snapshot and returns the first two as
/// two-float points; GetFirstPoint needs at least one entry and GetSecondPoint at least two.
/// </summary>
internal sealed class DualPointHolder
{
    private SizeInfo[] sizes;

    public DualPointHolder(SizeInfo[] sizes)
    {
        this.sizes = sizes;
    }

    public float[] GetFirstPoint()
    {
        return new float[] { sizes[0].GetFirst(), sizes[0].GetSecond() };
    }

    public float[] GetSecondPoint()
    {
        return new float[] { sizes[1].GetFirst(), sizes[1].GetSecond() };
    }

    public static DualPointHolder Read(EntitySnapshot snapshot, int count)
    {
        SizeInfo[] sizes = new SizeInfo[count];
        for (int i = 0; i < count; i++)
        {
            sizes[i] = SizeInfo.Read(snapshot);
        }
        return new DualPointHolder(sizes);
    }
}
