/*
 * Axis-aligned 3D box kept as a Min and a Max corner and grown point by point through Extend. An
 * initialized flag decides whether the next point widens the box or sets both corners. As a
 * result, the first point after the parameterless constructor or after Reset defines the box.
 * Contains and Intersects compare the corners directly and ignore the flag.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

internal sealed class BoundingBox3 : IDisposable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool initialized;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Coord3 Max = new Coord3();
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Coord3 Min = new Coord3();

    public BoundingBox3()
    {
        this.Min = new Coord3(0.0, 0.0, 0.0);
        this.Max = new Coord3(0.0, 0.0, 0.0);
        this.initialized = false;
    }

    /// <summary>
    /// Arguments come in axis pairs: a and b are min and max X, c and d Y, e and f Z; the box
    /// counts as initialised, so Extend widens from these values.
    /// </summary>
    public BoundingBox3(double a, double b, double c, double d, double e, double f)
    {
        this.Min = new Coord3(a, c, e);
        this.Max = new Coord3(b, d, f);
        this.initialized = true;
    }

    public void Dispose()
    {
    }

    /// <summary>
    /// Index order follows the constructor: 0 and 1 are min and max X, 2 and 3 Y, 4 and 5 Z; any
    /// other index returns -1.0.
    /// </summary>
    [IndexerName("Item"), DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double this[uint a]
    {
        get
        {
            switch (a)
            {
                case 0:
                    return this.Min.X;
                case 1:
                    return this.Max.X;
                case 2:
                    return this.Min.Y;
                case 3:
                    return this.Max.Y;
                case 4:
                    return this.Min.Z;
                case 5:
                    return this.Max.Z;
                default:
                    return -1.0;
            }
        }
    }

    /// <summary>
    /// Bounds are inclusive, so a point lying exactly on a face is contained.
    /// </summary>
    public bool Contains(Coord3 a) =>
        !((a.X > this.Max.X) || (a.X < this.Min.X) || (a.Y > this.Max.Y) || (a.Y < this.Min.Y) || (a.Z > this.Max.Z) || (a.Z < this.Min.Z));

    /// <summary>
    /// Boxes that only touch at a face, edge or corner count as intersecting.
    /// </summary>
    public bool Intersects(BoundingBox3 a) =>
        !((this.Max.X < a.Min.X) || (this.Min.X > a.Max.X) || (this.Max.Y < a.Min.Y) || (this.Min.Y > a.Max.Y) || (this.Max.Z < a.Min.Z) || (this.Min.Z > a.Max.Z));

    /// <summary>
    /// Only the flag changes; the old corners stay until the next Extend overwrites them.
    /// </summary>
    public void Reset()
    {
        this.initialized = false;
    }

    public void Extend(Coord3 a)
    {
        if (this.initialized)
        {
            if (a.X > this.Max.X)
            {
                this.Max.X = a.X;
            }
            if (a.X < this.Min.X)
            {
                this.Min.X = a.X;
            }
            if (a.Y > this.Max.Y)
            {
                this.Max.Y = a.Y;
            }
            if (a.Y < this.Min.Y)
            {
                this.Min.Y = a.Y;
            }
            if (a.Z > this.Max.Z)
            {
                this.Max.Z = a.Z;
            }
            if (a.Z < this.Min.Z)
            {
                this.Min.Z = a.Z;
            }
        }
        else
        {
            // The first point sets both corners, giving a zero-size box at that point.
            this.Max.CopyFrom(a);
            this.Min.CopyFrom(a);
            this.initialized = true;
        }
    }

    public void ExtendByTriangle(Triangle2 a)
    {
        this.Extend(a.Vertices[0]);
        this.Extend(a.Vertices[1]);
        this.Extend(a.Vertices[2]);
    }

    public override string ToString() =>
        (StringResolver.Lookup(965905395) + this.Min + StringResolver.Lookup(965905351) + this.Max);
}
