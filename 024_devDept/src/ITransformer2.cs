using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
internal interface ITransformer2
{
  IEntityBuilder Convert(IEntityBuilder builder);
}
