/// <summary>
/// The root a record is bound to (BindableBase.GetRootNode / SetRootNode). The records only keep
/// and hand back the reference.
/// </summary>
internal sealed class OwnerRef
{
}
