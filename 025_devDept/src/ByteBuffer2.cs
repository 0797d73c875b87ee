/*
 * Stores a vector of doubles in a list, with component access, unit and fill setters, and static
 * dot product, length, normalization, tolerance comparison and arithmetic. The dimension is the
 * static DimensionCount, shared by every instance. The int, two-double and three-double
 * constructors reset it for all vectors, and IsZero, Dot, Normalize, AlmostEquals, Subtract, Scale
 * and Divide loop to that shared count rather than to each list's own length.
 */
using System;
using System.Collections.Generic;

internal class ByteBuffer2
{
  /// <summary>
  /// Shared by all instances and also used as the list capacity when the field initializer runs, so
  /// capacity follows whatever value was last set.
  /// </summary>
  public static int DimensionCount;
  private List<double> components = new List<double>(DimensionCount);
  public ByteBuffer2()
  {
  }
  public ByteBuffer2(ByteBuffer2 a)
  {
    components = new List<double>(a.components);
  }
  /// <summary>
  /// Sets the shared dimension and reserves capacity, but the list stays empty until items are
  /// added, as Subtract does.
  /// </summary>
  public ByteBuffer2(int a)
  {
    DimensionCount = a;
    components = new List<double>(a);
  }
  /// <summary>
  /// The count passed to ukz is the smaller of DimensionCount and a.Count: with DimensionCount 3, a
  /// five-item list passes 3 and a two-item list passes 2.
  /// </summary>
  public ByteBuffer2(List<double> a)
  {
    if (DimensionCount == a.Count)
    {
      ListOps.ukz(0, a.Count, a, 0, components);
    }
    else if (DimensionCount > a.Count)
    {
      ListOps.ukz(0, a.Count, a, 0, components);
    }
    else
    {
      ListOps.ukz(0, DimensionCount, a, 0, components);
    }
  }
  public ByteBuffer2(double a, double b)
  {
    DimensionCount = 2;
    components.Add(a);
    components.Add(b);
  }
  public ByteBuffer2(double a, double b, double c)
  {
    DimensionCount = 3;
    components.Add(a);
    components.Add(b);
    components.Add(c);
  }
  public int GetDimension()
  {
    return DimensionCount;
  }
  public double this[uint a]
  {
    get
    {
      return components[(int)a];
    }
    set
    {
      components[(int)a] = value;
    }
  }
  public void ZeroComponents()
  {
    ListOps.ukv(0, components.Count, components, 0U);
  }
  public void FillComponents()
  {
    ListOps.ukv(0, components.Count, components, 1U);
  }
  /// <summary>
  /// Index a must be below the list's count, or the List indexer throws.
  /// </summary>
  public void SetUnitAxis(uint a)
  {
    ListOps.ukv(0, components.Count, components, 0U);
    components[(int)a] = 1.0;
  }
  public double GetX()
  {
    return components[0];
  }
  public void SetX(double a)
  {
    components[0] = a;
  }
  public double GetY()
  {
    return components[1];
  }
  public void SetY(double a)
  {
    components[1] = a;
  }
  public double GetZ()
  {
    return components[2];
  }
  public void SetZ(double a)
  {
    components[2] = a;
  }

  /// <summary>
  /// Each component must be within 1e-8 of zero, and component 0 is read before the loop starts.
  /// </summary>
  public static bool IsZero(ByteBuffer2 a)
  {
    bool b = Math.Abs(a.components[0]) < 1.0E-08;
    for (uint c = 1; c < DimensionCount; c++)
    {
      b = (b && Math.Abs(a.components[(int)c]) < 1.0E-08);
    }
    return b;
  }
  public static double Length(ByteBuffer2 a)
  {
    return Math.Sqrt(Dot(a, a));
  }
  public static double Dot(ByteBuffer2 a, ByteBuffer2 b)
  {
    double num = a.components[0] * b.components[0];
    for (uint c = 1; c < a.GetDimension(); c++)
    {
      num += a.components[(int)c] * b.components[(int)c];
    }
    return num;
  }
  /// <summary>
  /// Divides a in place and returns the old length; a zero vector has length 0, so each component
  /// becomes NaN.
  /// </summary>
  public static double Normalize(ByteBuffer2 a)
  {
    double num = Math.Sqrt(Dot(a, a));
    for (int c = 0; c < a.GetDimension(); c++)
    {
      a.components[c] /= num;
    }
    return num;
  }
  public static bool AlmostEquals(ByteBuffer2 a, ByteBuffer2 b)
  {
    for (uint c = 0U; c < DimensionCount; c++)
    {
      if (!AngleMath.tkq(a.components[(int)c], b.components[(int)c]))
      {
        return false;
      }
    }
    return true;
  }
  public static bool AlmostEquals(ByteBuffer2 a, ByteBuffer2 b, double c)
  {
    for (uint d = 0U; d < DimensionCount; d++)
    {
      if (!AngleMath.tkq(a.components[(int)d], b.components[(int)d], c))
      {
        return false;
      }
    }
    return true;
  }
  /// <summary>
  /// Builds a fresh vector by appending a[i] - b[i], so b needs at least DimensionCount components.
  /// </summary>
  public static ByteBuffer2 Subtract(ByteBuffer2 a, ByteBuffer2 b)
  {
    ByteBuffer2 result = new ByteBuffer2(a.GetDimension());
    for (uint c = 0U; c < a.GetDimension(); c++)
    {
      result.components.Add(a.components[(int)c] - b.components[(int)c]);
    }
    return result;
  }
  public static ByteBuffer2 Add(ByteBuffer2 a, ByteBuffer2 b)
  {
    ByteBuffer2 result = new ByteBuffer2(a.GetDimension());
    result.components = new List<double>(a.components);
    for (uint c = 0U; c < result.components.Count; c++)
    {
      result.components[(int)c] += b.components[(int)c];
    }
    return result;
  }
  public static ByteBuffer2 Scale(ByteBuffer2 a, double b)
  {
    ByteBuffer2 result = new ByteBuffer2();
    ListOps.ulf(result.components, a.components.Count, 0.0);
    for (int c = 0; c < result.GetDimension(); c++)
    {
      result.components[c] = a.components[c] * b;
    }
    return result;
  }
  public static ByteBuffer2 Divide(ByteBuffer2 a, double b)
  {
    // Unlike Scale, this changes a itself and returns the same instance.
    ByteBuffer2 result = a;
    for (int c = 0; c < result.GetDimension(); c++)
    {
      result.components[c] /= b;
    }
    return result;
  }
  public static bool IsIndexNotEqual(uint a, uint b)
  {
    return !(a == b);
  }
  public override string ToString()
  {
    // Only the first two components are passed to the format string.
    return string.Format(StringLookup.GetString(1159851455), components[0], components[1]);
  }
}
