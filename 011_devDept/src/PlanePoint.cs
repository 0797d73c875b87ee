/// <summary>
/// Holds a mutable 2D point together with an integer id and a group. Equality, hashing and ordering
/// look only at X and Y, so points with different Id or Group still compare equal. The == and !=
/// operators resolve null cases first and then defer to Equals. CompareTo orders points by X, then
/// by Y.
/// </summary>
class PlanePoint : System.IComparable<PlanePoint>, System.IEquatable<PlanePoint>
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal int Id;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal int Group;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal double X;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal double Y;

    public PlanePoint()
        : this(0.0, 0.0, 0)
    {
    }

    public PlanePoint(double a, double b)
        : this(a, b, 0)
    {
    }

    public PlanePoint(double a, double b, int c)
    {
        this.X = a;
        this.Y = b;
        this.Group = c;
    }

    public int GetId()
    {
        return this.Id;
    }

    public void SetId(int a)
    {
        this.Id = a;
    }

    public double GetX()
    {
        return this.X;
    }

    public void SetX(double a)
    {
        this.X = a;
    }

    public double GetY()
    {
        return this.Y;
    }

    public void SetY(double a)
    {
        this.Y = a;
    }

    public int GetGroup()
    {
        return this.Group;
    }

    public void SetGroup(int a)
    {
        this.Group = a;
    }

    /// <summary>
    /// Two nulls are equal through ReferenceEquals. Exactly one null returns false, so Equals is
    /// only reached with two non-null points.
    /// </summary>
    public static bool operator ==(PlanePoint a, PlanePoint b)
    {
        if (ReferenceEquals(a, b))
        {
            return true;
        }

        if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
        {
            return false;
        }

        return a.Equals(b);
    }

    public static bool operator !=(PlanePoint a, PlanePoint b)
    {
        return !(a == b);
    }

    public override bool Equals(object a)
    {
        if (a == null)
        {
            return false;
        }

        PlanePoint other = a as PlanePoint;

        if (ReferenceEquals(other, null))
        {
            return false;
        }

        return this.X == other.X && this.Y == other.Y;
    }

    public bool Equals(PlanePoint a)
    {
        if (ReferenceEquals(a, null))
        {
            return false;
        }

        return this.X == a.X && this.Y == a.Y;
    }

    /// <summary>
    /// Lexicographic order: (1, 5) sorts before (2, 0), and (1, 2) before (1, 3). A null argument
    /// throws NullReferenceException on the first field read.
    /// </summary>
    public int CompareTo(PlanePoint a)
    {
        if (this.X == a.X && this.Y == a.Y)
        {
            return 0;
        }

        if (this.X < a.X || (this.X == a.X && this.Y < a.Y))
        {
            return -1;
        }

        return 1;
    }

    public override int GetHashCode()
    {
        // Built from X and Y only, matching Equals. Changing X or Y on a point already used as a
        // hashed key leaves it in the wrong bucket.
        return (589 + this.X.GetHashCode()) * 31 + this.Y.GetHashCode();
    }
}
