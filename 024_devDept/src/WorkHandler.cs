using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
/// <summary>
/// A parameterless callback with no result.
/// </summary>
internal delegate void WorkHandler();
