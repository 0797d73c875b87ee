using System;
using System.Diagnostics;

/// <summary>
/// Wraps a PageKey as a Expression2; two wrappers are equal when their keys are equal.
/// </summary>
internal sealed class KeyWrapper : IValueHolder<PageKey>, Expression2, IEquatable<Expression2>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly PageKey value;
    public KeyWrapper(PageKey key)
    {
        value = key;
    }

    #region Public methods

    public PageKey __n35b49398c8deed77254ffb79() => value;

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

        return __n35b49398c8deed77254ffb79().Equals(wrapper.__n35b49398c8deed77254ffb79());
    }

    public override string ToString()
    {
        return $"MATRIX({__n35b49398c8deed77254ffb79()})";
    }

    #endregion
}
