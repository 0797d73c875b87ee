/*
 * Bindable entry carrying a version number and an owner reference exposed through root-node
 * accessors.
 */
using System.Runtime.CompilerServices;

internal sealed class IndexEntry : BindableBase
{
  private OwnerRef owner;
  
  public uint Version;
  
  public IndexEntry()
  {
  }

  [SpecialName]
  public OwnerRef GetRootNode()
  {
    return owner;
  }
  
  [SpecialName]
  public void SetRootNode(OwnerRef A_0)
  {
    owner = A_0;
  }
}
