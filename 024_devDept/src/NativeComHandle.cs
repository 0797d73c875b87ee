using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
[Guid(
"035f3ab4-482e-4e50-b41f-8a7f8bd8960b")]
partial class NativeComHandle : NativeText
{
	public NativeComHandle(
		nint handle)
		: base(handle)
	{
	}


	public static explicit operator NativeComHandle(
		nint ptr)
	{
		if (ptr ==
		 IntPtr.Zero)
		{
			return null;
		}
		return new NativeComHandle(ptr);
	}

	public nint GetHandle3()
	{
		GetHandleCore(
			out nint result);
		return result;
	}
	public int GetFlags()
	{
		GetFlagsCore(
			out int result);
		return result;
	}
	public void SetFlags(
		int
		value)
	{
		SetFlagsCore(
			value);
	}
}
