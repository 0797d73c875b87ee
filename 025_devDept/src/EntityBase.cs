/// <summary>
/// Gives access to an owner whose root node can be read and replaced.
/// </summary>
internal interface EntityBase
{
  BindableBase GetOwner();
}
