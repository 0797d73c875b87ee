// Stand-in for ClipperLib: the integer point the CAD library uses, converting to and from Clipper2's Point64.
using Clipper2Lib;

namespace ClipperLib
{
    /// <summary>Point on Clipper's integer grid; the same values as Clipper2's <see cref="Point64"/>.</summary>
    public struct IntPoint
    {
        public long X;
        public long Y;

        public IntPoint(long x, long y)
        {
            X = x;
            Y = y;
        }

        public static bool operator ==(IntPoint a, IntPoint b)
        {
            return a.X == b.X && a.Y == b.Y;
        }

        public static bool operator !=(IntPoint a, IntPoint b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is IntPoint p && this == p;
        }

        public override int GetHashCode()
        {
            return X.GetHashCode() * 31 + Y.GetHashCode();
        }

        public static implicit operator Point64(IntPoint p)
        {
            return new Point64(p.X, p.Y);
        }

        public static implicit operator IntPoint(Point64 p)
        {
            return new IntPoint(p.X, p.Y);
        }
    }
}
