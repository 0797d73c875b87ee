/// <summary>
/// T is covariant, so a holder of a derived type can be used where a holder of its base type is
/// expected.
/// </summary>
internal interface IValueProvider<out T> : Expression2, System.IEquatable<Expression2>
{
    T GetValue();
}
