using System.Diagnostics.CodeAnalysis;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
/// <summary>
/// Values start at 1, so default(ColorMode), which is 0, is not a named member; code reading an
/// uninitialised field sees neither Coloured nor Uncoloured. Uncoloured is implicitly 2.
/// </summary>
internal enum ColorMode : byte
{
	Coloured = 1,

	Uncoloured
}
