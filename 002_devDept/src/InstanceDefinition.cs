/*
 * A layout-table-backed element tied to one block header handle. Two overrides delegate straight
 * to the table, while GetSizes reports the handle as a single-element array. CloneUnder rebuilds
 * the whole subtree under a new owner. FromSource reads the table and the handle from a DataSource
 * in a fixed order.
 */
using System;

internal sealed class InstanceDefinition : ElementNode
{
  readonly ade layoutTable;
  readonly int blockHandle;

  public InstanceDefinition(ade layoutTab, int blockHeaderHandle)
  {
    layoutTable = layoutTab;
    blockHandle = blockHeaderHandle;
  }

  public override int __nceea74903f47e916cd254066()
  {
    return layoutTable.__nceea74903f47e916cd254066();
  }

  public override int[] GetSizes()
  {
    return new int[] { blockHandle };
  }

  public override int[] __n6fa2446db74ac40f256feab7()
  {
    return layoutTable.__n6fa2446db74ac40f256feab7();
  }

  public override ElementNode CloneUnder(ElementNode owner)
  {
    // The copy receives its own table from __n238cba3ca4bf0a51f65e695a, along with the same
    // dependencies and mappings. Each child is cloned with the copy as its owner, so the new tree
    // is rebuilt level by level.
    var copy = new InstanceDefinition(layoutTable.__n238cba3ca4bf0a51f65e695a(), blockHandle);
    copy.SetDependencies(__n888a3f4e2abfd5b771d994da());
    copy.SetMappings(GetMappings());
    copy.__nd38bcc2a5488baeca05165db(owner);

    foreach (ElementNode obj in GetChildren())
      copy.__n7a04a51609de28cedb50aff6(obj.CloneUnder(copy));

    return copy;
  }

  public static InstanceDefinition FromSource(DataSource source)
  {
    ade table = ade.jvj(source);

    BinaryReader2 options = source.__nf763dc8f4f2d6ebe4c0b7b34();
    // -1 stays in place when the check is skipped.
    int paperType = -1;
    // Only when this value is at least 9 is an extra value read, and that value must be 1 or an
    // ArgumentException is thrown.
    if (source.__ne24f2a08112132f91ca6d135() >= 9d)
    {
      paperType = options.wxm();
      if (paperType != 1)
        throw new ArgumentException(StringTable.plg(-908867492) + paperType.ToString());
    }

    int blockHeaderHandle = source.__nf763dc8f4f2d6ebe4c0b7b34().wxl();
    return new InstanceDefinition(table, blockHeaderHandle);
  }
}
