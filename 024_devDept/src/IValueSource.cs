using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
/// <summary>
/// This redeclares GetCurrent with a typed result and hides the object-returning member of
/// IObjectState, so calls through the base interface still return object.
/// </summary>
internal interface IValueSource<T> : IObjectState, IResettable
{
  new T GetCurrent();
}
