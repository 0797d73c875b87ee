using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;

[Guid("1217d7a6-5039-418c-b042-9cbe256afd6e")]
internal partial class NativeBuffer3 : NativeRequest
{
	/// <summary>
	/// The base starts with a zero handle, which the context call is given this object to fill in.
	/// </summary>
	public NativeBuffer3(NativeContext context, NativeItem item) : base(IntPtr.Zero)
	{
		context.acun(ref item, this);
	}

	public NativeBuffer3(IntPtr ptr) : base(ptr)
	{
	}

	/// <summary>
	/// Same null-for-zero rule as NativeWrapper.
	/// </summary>
	public static explicit operator NativeBuffer3(IntPtr ptr)
	{
		return ((ptr != IntPtr.Zero) ? new NativeBuffer3(ptr) : null);
	}

	public NativeItem TakeResult()
	{
		ReadResult(out var result);
		return result;
	}
}
