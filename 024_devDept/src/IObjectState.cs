using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
internal interface IObjectState
{
  bool IsActive();
  object GetCurrent();
  void Reset2();
}
