using System.Collections.Generic;

/// <summary>
/// Compares index lines regardless of the direction of their vertices.
/// </summary>
internal sealed class IndexLineComparer : IEqualityComparer<devDept.Geometry.IndexLine>
{
    public IndexLineComparer()
    { }

    public bool Equals(devDept.Geometry.IndexLine x, devDept.Geometry.IndexLine y)
    {
        return x.V1 == y.V1 && x.V2 == y.V2 || x.V1 == y.V2 && x.V2 == y.V1;
    }

    public int GetHashCode(devDept.Geometry.IndexLine line)
    {
        // XOR is symmetric, so a line and its reverse hash alike, as Equals requires.
        return line.V1.GetHashCode() ^ line.V2.GetHashCode();
    }
}
