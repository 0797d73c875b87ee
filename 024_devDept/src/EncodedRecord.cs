/*
 * Immutable record whose eleven values are fixed by the constructor and read back through accessor
 * methods and two properties. TryBuildDescriptor builds a descriptor only for two kinds. It needs
 * a nested map in the stored property map and reads two optional key names from the outer map.
 * Every name that is actually given must exist in the nested map.
 */
using System;
using System.Diagnostics.CodeAnalysis;

internal sealed class EncodedRecord
{
    private readonly string label;

    private readonly axb kind;

    private readonly int? limit;

    private readonly int ordinal;

    private readonly byte[] firstBuffer;

    private readonly byte[] secondBuffer;

    private readonly byte[] thirdBuffer;

    private readonly byte[] fourthBuffer;

    private readonly wa owner;

    private readonly bool isFlagged;

    private readonly PropertyMap container;

    public EncodedRecord(string label, axb kind, int? limit, int ordinal, byte[] firstBuffer, byte[] secondBuffer, byte[] thirdBuffer, byte[] fourthBuffer, wa owner, PropertyMap container, bool isFlagged)
    {
        this.label = label;
        this.kind = kind;
        this.limit = limit;
        this.ordinal = ordinal;
        this.firstBuffer = firstBuffer;
        this.secondBuffer = secondBuffer;
        this.thirdBuffer = thirdBuffer;
        this.fourthBuffer = fourthBuffer;
        this.owner = owner;
        this.container = container;
        this.isFlagged = isFlagged;
    }

    public string Label()
    {
        return label;
    }

    public axb Kind()
    {
        return kind;
    }

    public int? Limit()
    {
        return limit;
    }

    public int Ordinal()
    {
        return ordinal;
    }

    public byte[] FirstBuffer()
    {
        return firstBuffer;
    }

    public byte[] SecondBuffer()
    {
        return secondBuffer;
    }

    /// <summary>
    /// The constructor stores every buffer as given with no null checks, and this property and
    /// FourthBuffer are marked AllowNull.
    /// </summary>
    [AllowNull]
    public byte[] ThirdBuffer
    {
        get
        {
            return thirdBuffer;
        }
    }

    [AllowNull]
    public byte[] FourthBuffer
    {
        get
        {
            return fourthBuffer;
        }
    }

    public wa Owner()
    {
        return owner;
    }

    /// <summary>
    /// Uses ordinal, case-insensitive comparison, so letter case is ignored and the current culture
    /// never changes the outcome.
    /// </summary>
    public bool IsKnownLabel()
    {
        return string.Equals(Label(), StringTable.lha(873915511), StringComparison.OrdinalIgnoreCase);
    }

    public bool IsFlagged()
    {
        return isFlagged;
    }

    public PropertyMap Container()
    {
        return container;
    }

    public bool TryBuildDescriptor(out axc descriptor)
    {
        descriptor = null;
        // Any other kind returns false with descriptor still null, before the map is read.
        if (Kind() != axb.aqee && Kind() != axb.aqef)
        {
            return false;
        }
        InternedString firstKey, secondKey;
        PropertyMap attributes, source;
        // A missing nested map, or a non-map value under that key, gives false rather than an
        // exception.
        if (!Container().TryGetAs<PropertyMap>(InternedString.Key71, out source))
        {
            return false;
        }
        attributes = source;
        InternedString foundFirst;
        // Key248 means no key: it is the fallback when the entry is absent or not an interned
        // string, and the checks below skip it.
        firstKey = Container().TryGetAs<InternedString>(InternedString.Key452, out foundFirst) ? foundFirst : InternedString.Key248;
        InternedString foundSecond;
        secondKey = Container().TryGetAs<InternedString>(InternedString.Key453, out foundSecond) ? foundSecond : InternedString.Key248;
        Expression2 value;
        // Unlike the soft failures above, a key that is named but missing from the nested map
        // throws; the looked-up value is discarded.
        if (firstKey != InternedString.Key248 && !attributes.TryGet(firstKey, out value))
        {
            throw new bfb(string.Format(StringTable.lha(873915494), firstKey, source));
        }
        if (secondKey != InternedString.Key248 && !attributes.TryGet(secondKey, out value))
        {
            throw new bfb(string.Format(StringTable.lha(873915554), secondKey, source));
        }
        descriptor = new axc(attributes, firstKey, secondKey);
        return true;
    }
}
