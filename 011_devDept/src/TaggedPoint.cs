/// <summary>
/// Vector32 point carrying a FeatureKind tag; each constructor sets the tag to NONE unless a tag is
/// passed in or copied from another TaggedPoint.
/// </summary>
internal sealed class TaggedPoint : Vector32
{
    public FeatureKind Tag;

    public TaggedPoint()
    {
        Tag = FeatureKind.NONE;
    }

    public TaggedPoint(double x, double y, double z)
        : base(x, y, z)
    {
        Tag = FeatureKind.NONE;
    }

    public TaggedPoint(double x, double y, double z, FeatureKind tag)
        : base(x, y, z)
    {
        Tag = tag;
    }

    public TaggedPoint(Vector32 vector, FeatureKind tag)
        : base(vector)
    {
        Tag = tag;
    }

    public TaggedPoint(Vector32 vector)
        : base(vector)
    {
        Tag = FeatureKind.NONE;
    }

    public TaggedPoint(TaggedPoint other)
        : base(other.X, other.Y, other.Z)
    {
        Tag = other.Tag;
    }

    /// <summary>
    /// Overwrites the coordinates and tag in place and returns this, so calls can be chained
    /// without making a new object.
    /// </summary>
    public TaggedPoint CopyFrom(TaggedPoint other)
    {
        X = other.X;
        Y = other.Y;
        Z = other.Z;
        Tag = other.Tag;
        return this;
    }

    /// <summary>
    /// Formats the three coordinates followed by the tag, with resource strings as the separators.
    /// </summary>
    public override string ToString()
    {
        return StringResources.GetString(922952992) + X + StringResources.GetString(923163397) + Y + StringResources.GetString(923163397) + Z + StringResources.GetString(922952982) + Tag + StringResources.GetString(923163380);
    }
}
