/*
 * Groups three SizeInfo values read from an EntitySnapshot. Each one can be returned as a
 * two-element range, and SharedCount checks that all three report the same count.
 */
using System;

internal sealed class TripleSource
{
    private SizeInfo first;
    private SizeInfo second;
    private SizeInfo third;

    public TripleSource(SizeInfo first, SizeInfo second, SizeInfo third)
    {
        this.first = first;
        this.second = second;
        this.third = third;
    }

    public float[] FirstRange()
    {
        return new float[] { this.first.GetFirst(), this.first.GetSecond() };
    }

    public float[] SecondRange()
    {
        return new float[] { this.second.GetFirst(), this.second.GetSecond() };
    }

    public float[] ThirdRange()
    {
        return new float[] { this.third.GetFirst(), this.third.GetSecond() };
    }

    /// <summary>
    /// For example, counts 4, 4 and 4 return 4, while counts 4, 4 and 5 throw ArgumentException.
    /// </summary>
    public int SharedCount()
    {
        int firstCount = this.first.GetCount();
        int secondCount = this.second.GetCount();
        int thirdCount = this.third.GetCount();
        if (firstCount != secondCount || firstCount != thirdCount)
        {
            throw new ArgumentException(StringResolver.Lookup(966224792));
        }
        return firstCount;
    }

    public static TripleSource FromSource(EntitySnapshot source)
    {
        // C# evaluates arguments left to right, so the three reads fill first, second and third in
        // stream order.
        return new TripleSource(SizeInfo.Read(source), SizeInfo.Read(source), SizeInfo.Read(source));
    }
}
