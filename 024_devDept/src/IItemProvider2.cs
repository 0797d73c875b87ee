using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
internal interface IItemProvider2
{
  IReadOnlyList<IDataTransform> GetItems(PropertyMap properties);
  IReadOnlyList<IDataTransform> GetItemsFor(IReadOnlyList<InternedString> names);
  IReadOnlyList<IDataTransform> GetAllItems();
}
