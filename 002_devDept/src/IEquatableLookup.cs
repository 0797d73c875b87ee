using System;

/// <summary>
/// Covariant in T. Equality is defined over Expression2.
/// </summary>
internal interface IEquatableLookup<out T> : Expression2, IEquatable<Expression2>
{
    T GetItem();
}
