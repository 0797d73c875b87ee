/*
 * Holds one map feature in readonly fields: the constructor stores a source link, kind, bounds,
 * text fields, metadata, owner and tags, and the properties and getters only return them.
 * RegionLabelBuilder reads the kind, source and bounds to decide whether and where to label it.
 */
using System;
using System.Collections.Generic;

internal sealed class MapFeature
{
    private readonly LinkRecord source;

    private readonly FeatureKind kind;

    private readonly Box bounds;

    private readonly string title;

    private readonly string subtitle;

    private readonly string code;

    private readonly Metadata2 metadata;

    private readonly Owner owner;

    private readonly IReadOnlyList<Tag> tags;

    [Bindable]
    public LinkRecord Source => source;

    [CacheHint]
    public string Title => title;

    [CacheHint]
    public string Subtitle => subtitle;

    [CacheHint]
    public string Code => code;

    public MapFeature(LinkRecord source, FeatureKind kind, Box bounds, string title, string subtitle, string code, Metadata2 metadata, Owner owner, IReadOnlyList<Tag> tags)
    {
        // Only source is checked for null; the other references are stored as given.
        this.source = source ?? throw new ArgumentNullException(StringResolver.GetString(-436539678));
        this.kind = kind;
        this.bounds = bounds;
        this.title = title;
        this.subtitle = subtitle;
        this.code = code;
        this.metadata = metadata;
        this.owner = owner;
        // A null tags argument is replaced by Empty2<Tag>.sjj() instead of being stored as null.
        this.tags = tags ?? Empty2<Tag>.sjj();
    }

    public FeatureKind GetKind()
    {
        return kind;
    }

    public Box GetBounds()
    {
        return bounds;
    }

    public Metadata2 GetMetadata()
    {
        return metadata;
    }

    public Owner GetOwner()
    {
        return owner;
    }

    public IReadOnlyList<Tag> GetTags()
    {
        return tags;
    }

    public override string ToString()
    {
        // Formats the kind followed by Title into the resolved pattern.
        return string.Format(StringResolver.GetString(-436539665), GetKind(), Title);
    }
}
