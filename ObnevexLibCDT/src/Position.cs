/*
 * Holds a mutable X/Y/Z point with arithmetic against other points and against a Dimension. A
 * Dimension's Length is applied to X and its Width to Y, while Z is left unchanged. Equality and
 * hashing use only X and Y, so two positions that differ only in Z are equal.
 */
#pragma warning disable IDE0290 // Use primary constructor
using System;

namespace Obnevex.LibCDT;

public struct Position
{
    public double X;
    public double Y;
    public double Z;

    public Position(double x, double y, double z)
    {
        X = x;
        Y = y;
        Z = z;
    }

    public static Position operator +(Position a, Position b) => new(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
    /// <summary>
    /// With a Length of 20 and a Width of 5, (1, 2, 3) becomes (21, 7, 3).
    /// </summary>
    public static Position operator +(Position a, Dimension b) => new(a.X + b.Length.Millimeters, a.Y + b.Width.Millimeters, a.Z);
    public static Position operator -(Position a, Position b) => new(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
    public static Position operator -(Position a, Dimension b) => new(a.X - b.Length.Millimeters, a.Y - b.Width.Millimeters, a.Z);


    //Not sure really if this should be +, or some property for readability.
    public Position AddX(double x) => new(X + x, Y, Z);
    public Position AddY(double y) => new(X, Y + y, Z);

    //Same, but uses dimension for simpler notation: Length runs along X and Width along Y, as in +.
    public Position AddX(Dimension d) => AddX(d.Length.Millimeters);
    public Position AddY(Dimension d) => AddY(d.Width.Millimeters);


    /// <summary>
    /// Compares doubles exactly, so 0.1 + 0.2 and 0.3 count as different.
    /// </summary>
    public static bool operator ==(Position left, Position right) => left.X == right.X && left.Y == right.Y;
    public static bool operator !=(Position left, Position right) => !(left == right);
    /// <summary>
    /// Any object that is not a boxed Position, including null, gives false.
    /// </summary>
    public override readonly bool Equals(object obj) => obj is Position && Equals((Position)obj);
    public readonly bool Equals(Position other) => this == other;
    public override readonly int GetHashCode() => HashCode.Combine(X, Y);


}
