/*
 * A value-type key that pairs a long with an int. Two keys are equal only when both parts match,
 * and the key has a matching hash and a space-separated text form.
 */
using System;

internal struct CompositeKey
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly long primaryValue;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly int secondaryValue;
    [System.Diagnostics.DebuggerStepThrough]
    public CompositeKey(long a, int b)
    {
        primaryValue = a;
        secondaryValue = b;
    }
    public long GetPrimaryValue()
    {
        return primaryValue;
    }
    public int GetSecondaryValue()
    {
        return secondaryValue;
    }
    public override bool Equals(Object a)
    {
        if (a is CompositeKey)
        {
            CompositeKey b = (CompositeKey)a;
            return b.GetPrimaryValue() == GetPrimaryValue() && b.GetSecondaryValue() == GetSecondaryValue();
        }
        // Any other type, including null, is unequal.
        return false;
    }
    public override int GetHashCode()
    {
        // With both parts zero this gives (5723 + 0) * 97 + 0 = 555131; in the default unchecked
        // context the arithmetic wraps on overflow.
        return (5723 + GetPrimaryValue().GetHashCode()) * 97 + GetSecondaryValue().GetHashCode();
    }
    public override String ToString()
    {
        return String.Format("{0} {1}", GetPrimaryValue(), GetSecondaryValue());
    }
}
