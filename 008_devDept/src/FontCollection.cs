using System.Diagnostics;

internal sealed class FontCollection : IValueProvider<NodeKey>, Expression2, System.IEquatable<Expression2>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly NodeKey value;

    public FontCollection(NodeKey value)
    {
        this.value = value;
    }

    public NodeKey GetValue()
    {
        return value;
    }

    public bool Equals(Expression2 other)
    {
        if ((object)this == other)
        {
            return true;
        }

        return other is FontCollection && GetValue().Equals(((FontCollection)other).GetValue());
    }

    public override string ToString()
    {
        return string.Format(ResourceStrings.GetString(984716616), GetValue());
    }
}
