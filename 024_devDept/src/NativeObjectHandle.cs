using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
[Guid("4f5b196e-c2bd-495e-bd01-1fded38e4969")]
internal sealed class NativeObjectHandle : NativeObject2
{
	public static explicit operator NativeObjectHandle?(nint a)
	{
		// A zero handle converts to null instead of producing a wrapper.
		if (!(a == IntPtr.Zero))
		{
			return new NativeObjectHandle(a);
		}
		return null;
	}

	public NativeObjectHandle(nint handle)
		: base(handle)
	{
	}
}
