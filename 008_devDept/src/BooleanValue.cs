using System;
using System.Diagnostics;

/// <summary>
/// The constructor is private, so only the two shared instances exist. Reference equality is
/// checked first, and the value comparison covers any other BooleanValue.
/// </summary>
internal sealed class BooleanValue : IValueProvider<bool>, Expression2, IEquatable<Expression2>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly bool value;

    private BooleanValue(bool value)
    {
        this.value = value;
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static readonly BooleanValue trueValue = new BooleanValue(true);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static readonly BooleanValue falseValue = new BooleanValue(false);

    public static BooleanValue GetTrue()
    {
        return trueValue;
    }

    public static BooleanValue GetFalse()
    {
        return falseValue;
    }

    public bool GetValue()
    {
        return value;
    }

    public override int GetHashCode()
    {
        return GetValue().GetHashCode();
    }

    public override string ToString()
    {
        return GetValue().ToString();
    }

    public bool Equals(Expression2 other)
    {
        if ((object)this == other)
        {
            return true;
        }

        BooleanValue booleanValue = other as BooleanValue;

        if (booleanValue == null)
        {
            return false;
        }

        return booleanValue.GetValue() == GetValue();
    }
}
