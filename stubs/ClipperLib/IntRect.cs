// Stand-in for ClipperLib (Clipper 6): the integer bounding rectangle of a set of paths.
namespace ClipperLib
{
    /// <summary>Bounds on Clipper's integer grid.</summary>
    public struct IntRect
    {
        public long MinX;
        public long MinY;
        public long MaxX;
        public long MaxY;

        public IntRect(long minX, long minY, long maxX, long maxY)
        {
            MinX = minX;
            MinY = minY;
            MaxX = maxX;
            MaxY = maxY;
        }
    }
}
