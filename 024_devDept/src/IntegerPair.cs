using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using devDept.Graphics;
using devDept.Eyeshot;
using System.IO;
using devDept.Eyeshot.Control;
internal struct IntegerPair : IEquatable<IntegerPair>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int X;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Y;

    public IntegerPair(int x, int y)
    {
        X = x;
        Y = y;
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly IntegerPair Zero = new IntegerPair(0, 0);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly IntegerPair Default = Zero;

    public bool Equals(IntegerPair other) => other.X == X && other.Y == Y;

    public override bool Equals(object? obj)
    {
        // Boxed values of other types, and null, compare unequal.
        if (obj is not IntegerPair) { return false; }

        return Equals((IntegerPair) obj);
    }

    /// <summary>
    /// unchecked lets X * 397 wrap instead of throwing under checked builds. For example, (1, 2)
    /// hashes to 397 ^ 2 = 399. Values equal under Equals always hash the same.
    /// </summary>
    public override int GetHashCode()
    {
        unchecked
        {
            return (X * 397) ^ Y;
        }
    }

    public static bool operator ==(IntegerPair left, IntegerPair right) => left.Equals(right);
    public static bool operator !=(IntegerPair left, IntegerPair right) => !left.Equals(right);
    public override string ToString() => string.Format(StringTable.lha(873910696), X, Y);
}
