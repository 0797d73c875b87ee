/// <summary>
/// The kind of element a LazyBinder resolves its target id to; an element of any other kind
/// leaves the binder's target unset.
/// </summary>
internal class BoundElement : Element2
{
}
