/*
 * Singleton expression meaning "no value". Its value field is never assigned, so GetValue returns
 * null. Every NoneValue equals any other, and all share hash code zero.
 */
using System;

internal sealed class NoneValue : IValueProvider<object>, Expression2, IEquatable<Expression2>
{
    private static readonly NoneValue instance = new NoneValue();

    private readonly object value;

    private NoneValue()
    {
    }

    public static NoneValue GetInstance()
    {
        return instance;
    }

    public object GetValue()
    {
        return value;
    }

    public override bool Equals(object other)
    {
        return other is NoneValue;
    }

    /// <summary>
    /// Both sides hold null, so this is true for any non-null argument.
    /// </summary>
    protected bool IsSameValue(NoneValue other)
    {
        return object.Equals(GetValue(), other.GetValue());
    }

    public bool Equals(Expression2 other)
    {
        return other is NoneValue;
    }

    public override int GetHashCode()
    {
        // A constant hash matches Equals, because all instances compare equal.
        return 0;
    }

    public override string ToString()
    {
        return StringTable.GetString(873883241);
    }
}
