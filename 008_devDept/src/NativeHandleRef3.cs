/*
 * Wraps a native pointer in a bfh subclass; the explicit conversion from IntPtr gives null for
 * IntPtr.Zero instead of a wrapper.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;

[Guid("05008617-fbfd-4051-a790-144884b4f6a9")]
internal class NativeHandleRef3 : bfh
{
	public NativeHandleRef3(IntPtr ptr) : base(ptr)
	{
	}

	public static explicit operator NativeHandleRef3(IntPtr from)
	{
		if (from == IntPtr.Zero)
		{
			return null;
		}
		return new NativeHandleRef3(from);
	}
}
