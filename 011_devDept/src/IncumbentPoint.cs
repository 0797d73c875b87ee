/// <summary>
/// Tracks the highest value found so far in Z, beside the X and Y of a Vector32, with a TaggedPoint
/// witness. TryRaiseBound accepts only strictly greater values: from Z 2, value 3 raises Z to 3 and
/// returns true, while a second 3 returns false. The witness it stores is a new TaggedPoint built
/// from the candidate, not the candidate object. Both TryUpdate methods first require
/// candidate.TryAssign to succeed and leave Z unchanged when it fails. CanImprove compares Z with
/// the triangle's upper bound; operator + and the Vector32 constructor start with an empty witness.
/// </summary>
internal sealed class IncumbentPoint : Vector32
{
    public TaggedPoint Witness;

    public IncumbentPoint()
    {
        this.Witness = new TaggedPoint();
    }

    public IncumbentPoint(double x, double y, double z) : base(x, y, z)
    {
        this.Witness = new TaggedPoint();
    }

    public IncumbentPoint(double x, double y, double z, TaggedPoint witness) : base(x, y, z)
    {
        this.Witness = new TaggedPoint(witness);
    }

    public IncumbentPoint(IncumbentPoint other) : base(other.X, other.Y, other.Z)
    {
        this.Witness = new TaggedPoint(other.Witness);
    }

    public IncumbentPoint(Vector32 other) : base(other.X, other.Y, other.Z)
    {
        this.Witness = new TaggedPoint();
    }

    public bool TryUpdateWithCells(double value, TaggedPoint candidate, Vector32 first, Vector32 second)
    {
        return (candidate.TryAssign(first, second) && this.TryRaiseBound(value, candidate));
    }

    public bool TryUpdateWithPoints(double value, TaggedPoint candidate, LevelTriangle triangle, devDept.Geometry.Point3D[] vertices)
    {
        return (candidate.TryAssign(triangle, vertices) && this.TryRaiseBound(value, candidate));
    }

    public bool TryRaiseBound(double value, TaggedPoint candidate)
    {
        if (value > this.Z)
        {
            this.Z = value;
            this.Witness = new TaggedPoint(candidate);
            return true;
        }
        return false;
    }

    public bool TryRaiseBound(double value)
    {
        if (value > this.Z)
        {
            this.Z = value;
            return true;
        }
        return false;
    }

    public bool CanImprove(LevelTriangle triangle)
    {
        return (this.Z < triangle.Bounds.Max.Z);
    }

    public TaggedPoint GetWitness()
    {
        return this.Witness;
    }

    public IncumbentPoint CopyFrom(IncumbentPoint other)
    {
        if (this == other)
        {
            return this;
        }
        this.X = other.X;
        this.Y = other.Y;
        this.Z = other.Z;
        this.Witness = new TaggedPoint(other.Witness);
        return this;
    }

    public static IncumbentPoint operator +(IncumbentPoint point, Vector32 offset)
    {
        return new IncumbentPoint(point.X + offset.X, point.Y + offset.Y, point.Z + offset.Z);
    }

    public override string ToString()
    {
        return $"{base.ToString()}{StringResources.GetString(923163397)}{StringResources.GetString(922952971)}{StringResources.GetString(923145248)}{this.Witness}";
    }
}
