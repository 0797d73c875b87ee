/*
 * Wraps two native handles, each of which carries one struct value. A wrapper is built either
 * around an existing handle or from a zero handle that then passes itself, with the struct by
 * reference, to a context method. The explicit conversion gives null rather than a wrapper for a
 * zero handle, and ReadResult copies the struct back out through an instance call.
 */
using System;
using System.Runtime.InteropServices;



[Guid("1217d7a6-5039-418c-b042-9cbe256afd6e")]
internal partial class ComValueWrapper : ObjectReference
{

	/// <summary>
	/// The base starts at zero; the handle exists only after the context call receives this
	/// wrapper.
	/// </summary>
	public ComValueWrapper(ComContext context, RenderOptions2 options) : base(nint.Zero)
	{
		context.iet(ref options, this);
	}


	public ComValueWrapper(nint handle) : base(handle)
	{
	}


	public static explicit operator ComValueWrapper(nint handle)
	{
		if (!(handle == IntPtr.Zero))
		{
			return new ComValueWrapper(handle);
		}
		return null;
	}


	public RenderOptions2 ReadResult()
	{
		RenderOptions2 result;
		this.vsl(out result);
		return result;
	}
}




[Guid("cc86fabe-da55-401d-85e7-e3c9de2877e9")]
internal sealed partial class ComStructWrapper : ComObjectWrapper4
{

	public ComStructWrapper(ComContext context, ComFormatArg argument) : base(nint.Zero)
	{
		context.ies(ref argument, this);
	}


	public ComStructWrapper(nint handle) : base(handle)
	{
	}


	public static explicit operator ComStructWrapper(nint handle)
	{
		if (!(handle == IntPtr.Zero))
		{
			return new ComStructWrapper(handle);
		}
		return null;
	}


	public ComFormatArg ReadResult()
	{
		ComFormatArg result;
		this.vsp(out result);
		return result;
	}
}
