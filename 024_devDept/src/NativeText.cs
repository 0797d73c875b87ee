using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
[Guid("3d3e0379-f9de-4d58-bb6c-18d62992f1a6")]
internal partial class NativeText : NativeModuleHandle
{
	public unsafe string ReadString()
	{
		// Only 1023 bytes are offered so that one byte is always left for the terminator written
		// below. cbData comes back as the length actually written.
		byte* ptr = stackalloc byte[1024];
		int cbData = 1023;
		// Returns an empty string, not null, when aito() reports true.
		if (nud(NativeKeys.abhu, ref cbData, (nint)ptr).aito())
		{
			return string.Empty;
		}
		ptr[cbData] = 0;
		return Marshal.PtrToStringAnsi((nint)ptr);
	}

	public void WriteString(string text)
	{
		// Null and empty text are both sent as length zero with a null pointer.
		if (string.IsNullOrEmpty(text))
		{
			nub(NativeKeys.abhu, 0, IntPtr.Zero);
			return;
		}
		nint intPtr = NativeMemory.ToAnsiPointer(text);
		nub(NativeKeys.abhu, System.Text.Encoding.Default.GetByteCount(text), intPtr);
	}

	public static explicit operator NativeText?(nint a)
	{
		if (!(a == IntPtr.Zero))
		{
			return new NativeText(a);
		}
		return null;
	}

	public NativeText(nint handle)
		: base(handle)
	{
	}
}
