using System;
using System.Diagnostics;

/// <summary>
/// Wraps a PageKey as a Expression2; two wrappers are equal when their keys are equal.
/// </summary>
internal sealed class KeyWrapper : IValueProvider<PageKey>, Expression2, IEquatable<Expression2>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly PageKey value;
    public KeyWrapper(PageKey key)
    {
        value = key;
    }

    #region Public methods

    public PageKey GetValue() => value;

    #endregion

    #region Methods

    public bool Equals(Expression2 other)
    {
        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // A non-wrapper or null compares unequal.
        if (!(other is KeyWrapper wrapper))
        {
            return false;
        }

        return GetValue().Equals(wrapper.GetValue());
    }

    public override string ToString()
    {
        return $"MATRIX({GetValue()})";
    }

    #endregion
}
