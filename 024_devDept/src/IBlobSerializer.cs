using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
internal interface IBlobSerializer
{
  string GetText();
  void LoadFrom(Stream stream);
  void SaveTo(IDrawingContext context);
}
