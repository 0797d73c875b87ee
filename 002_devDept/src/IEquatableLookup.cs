using System;

/// <summary>
/// Covariant in T. Equality is defined over Element2.
/// </summary>
internal interface IEquatableLookup<out T> : Element2, IEquatable<Element2>
{
    T GetItem();
}
