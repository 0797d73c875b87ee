/*
 * Holds two Scalar values compared member-wise, converts implicitly to and from RenderMode through
 * its X and Y, and is followed by a method-only marker attribute. The ==, != and Equals paths all
 * reduce to comparing First with First and Second with Second, and GetHashCode mixes the same two
 * members, so equal pairs hash equally.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal struct ScalarPair : IEquatable<ScalarPair>
{
    [DebuggerBrowsable( DebuggerBrowsableState.Never )]
    public Scalar First ;
    [DebuggerBrowsable( DebuggerBrowsableState.Never )]
    public Scalar Second ;

    public ScalarPair(Scalar first, Scalar second)
    {
        First = first;
        Second = second;
    }

    public ScalarPair(float first, float second)
    {
        First = new Scalar(first);
        Second = new Scalar(second);
    }

    public ScalarPair(ushort first, ushort second)
    {
        First = new Scalar(first);
        Second = new Scalar(second);
    }

    /// <summary>
    /// Single-value constructors copy the same value into both members.
    /// </summary>
    public ScalarPair(Scalar value)
    {
        First = value;
        Second = value;
    }

    public ScalarPair(float value)
    {
        First = new Scalar(value);
        Second = new Scalar(value);
    }

    public static implicit operator ScalarPair(RenderMode mode)
    {
        return new ScalarPair(mode.X, mode.Y);
    }

    public static implicit operator RenderMode(ScalarPair pair)
    {
        // Converting to RenderMode casts each Scalar to float.
        return new RenderMode((float)pair.First, (float)pair.Second);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool operator ==(ScalarPair left, ScalarPair right)
    {
        return AreEqual(ref left, ref right);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [return: MarshalAs(UnmanagedType.U1)]
    public static bool operator !=(ScalarPair left, ScalarPair right)
    {
        return !AreEqual(ref left, ref right);
    }

    public override int GetHashCode()
    {
        // Multiplies the first hash by 0x18D (397) before the XOR so swapped pairs usually hash
        // differently.
        return First.GetHashCode() * 0x18D ^ Second.GetHashCode();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)] // optimized value type comparison
    public static bool AreEqual(ref ScalarPair left, ref ScalarPair right)
    {
        return left.First == right.First &&
               left.Second == right.Second;
    }

    public bool Equals(ScalarPair other)
    {
        return First == other.First &&
               Second == other.Second;
    }

    public override bool Equals(object obj)
    {
        // Any object that is not a ScalarPair, including null, is unequal without unboxing.
        if (!(obj is ScalarPair))
        {
            return false;
        }

        return Equals((ScalarPair)obj);
    }
}

/// <summary>
/// Marker attribute with no members, allowed only on methods.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
internal sealed class MethodTagAttribute4 : Attribute
{
}
