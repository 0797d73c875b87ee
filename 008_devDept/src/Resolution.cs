using System;
using System.Diagnostics;

internal sealed class Resolution : IValueProvider<Expression2>, Expression2, IEquatable<Expression2>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly long offset;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly NodeKey tag;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly Expression2 value;

    public Resolution(long offset, NodeKey tag, Expression2 value)
    {
        this.offset = offset;
        this.tag = tag;
        // A resolution must carry a value. Equals and ToString rely on this.
        this.value = value ?? throw new ArgumentNullException(ResourceStrings.GetString(984677353));
    }

    public long GetOffset()
    {
        return offset;
    }

    public NodeKey GetTag()
    {
        return tag;
    }

    public Expression2 GetValue()
    {
        return value;
    }

    /// <summary>
    /// The offset takes no part in equality. Two resolutions with the same tag and value are equal
    /// even if they were read at different offsets.
    /// </summary>
    public bool Equals(Expression2 other)
    {
        if ((object)this == other)
        {
            return true;
        }

        Resolution resolution = other as Resolution;

        if (resolution == null)
        {
            return false;
        }

        return GetTag().Equals(resolution.GetTag()) && GetValue().Equals(resolution.GetValue());
    }

    public override string ToString()
    {
        return string.Format(ResourceStrings.GetString(984677346), GetTag(), GetOffset(), GetValue().GetType().Name);
    }
}
