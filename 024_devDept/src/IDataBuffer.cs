using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
internal interface IDataBuffer : IDisposable
{
  bool IsReadable();
  void SetWritable(bool writable);
  Stream OpenStream();
  KeyWrapper Wrap(Expression2 item);
  KeyWrapper Wrap(Expression2 item, KeyWrapper key);
  KeyWrapper CreateItem();
  void SetLimit(decimal limit);
  void Connect(KeyWrapper source, KeyWrapper target);
}
