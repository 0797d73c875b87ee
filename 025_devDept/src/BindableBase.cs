/// <summary>
/// Gets and replaces the root node reference held by the implementor.
/// </summary>
internal interface BindableBase
{
  OwnerRef GetRootNode();
  void SetRootNode(OwnerRef root);
}
