using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using devDept.Geometry;

internal sealed class TriangleVertices
{
    private SampleHeader first;
    private SampleHeader second;
    private SampleHeader third;

    public TriangleVertices(SampleHeader first, SampleHeader second, SampleHeader third)
    {
        this.first = first;
        this.second = second;
        this.third = third;
    }

    public float[] GetFirstCoords()
    {
        return new float[2]
        {
      this.first.GetGain(),
      this.first.GetOffset()
        };
    }

    public float[] GetSecondCoords()
    {
        return new float[2]
        {
      this.second.GetGain(),
      this.second.GetOffset()
        };
    }

    public float[] GetThirdCoords()
    {
        return new float[2]
        {
      this.third.GetGain(),
      this.third.GetOffset()
        };
    }

    /// <summary>
    /// All three headers must report the same count, otherwise this throws.
    /// </summary>
    public int GetCount()
    {
        int length = this.first.GetBitCount();
        int secondCount = this.second.GetBitCount();
        int thirdCount = this.third.GetBitCount();
        if (length != secondCount || length != thirdCount)
            throw new ArgumentException(StringResources.GetString(923152398));
        return length;
    }

    public static TriangleVertices Create(ParameterBlock block)
    {
        return new TriangleVertices(SampleHeader.ReadHeader(block), SampleHeader.ReadHeader(block), SampleHeader.ReadHeader(block));
    }
}
