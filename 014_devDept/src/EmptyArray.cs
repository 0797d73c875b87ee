using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32.SafeHandles;

internal static class EmptyArray<T0>
{
	/// <summary>
	/// One shared zero-length instance per element type. It is immutable in practice, since it has
	/// no slots to write.
	/// </summary>
	public static readonly T0[] Empty = new T0[0];
}
