/*
 * List filled once at construction: it asks source.whe for a count, then adds the source.whf
 * results for positions 0 up to that count.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;

#nullable disable
[DefaultMember("Item")]
internal sealed class ReadOnlyItemList : ReadOnlyCollection<NativeResult2>
{
  internal ReadOnlyItemList(NativeWrapper source, int index, czr kind)
    : base((IList<NativeResult2>) new List<NativeResult2>())
  {
    int count = source.whe(index, kind);
    for (int item = 0; item < count; ++item)
      this.Items.Add(source.whf(index, kind, item));
  }
}
