using System.Runtime.CompilerServices;

/// <summary>
/// Plain data holder. The root-node accessors read and write the owner field as given, with no
/// checks.
/// </summary>
internal sealed class TableEntry : BindableBase
{
  private OwnerRef owner;
  
  public uint Timestamp;
  
  public ushort MajorVersion;
  
  public ushort MinorVersion;
  
  public ushort Revision;
  
  public TableEntry()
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
