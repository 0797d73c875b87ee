/*
 * Wraps a native object pointer and turns its native out-parameter calls into getters that return
 * values. Size travels as two ints packed into an IntegerPair, the format as a FloatMatrix passed
 * out and by ref, and explicitly converting IntPtr.Zero gives null.
 */
using System;
using System.Runtime.InteropServices;

[Guid("a8be2ac4-199f-4946-b331-79599fb98de7")]
internal partial class NativeView : NativeClassHandle
{
	public NativeView(IntPtr nativePointer) : base(nativePointer)
	{
	}

	public IntegerPair GetSize()
	{
		int x, y;
		GetSizeNative(out x, out y);
		return new IntegerPair(x, y);
	}

	public void SetSize(IntegerPair size)
	{
		SetSizeNative(size.X, size.Y);
	}

	public static explicit operator NativeView(IntPtr nativePointer)
	{
		if (nativePointer != IntPtr.Zero)
		{
			return new NativeView(nativePointer);
		}
		return null;
	}

	public int GetMode()
	{
		int mode;
		GetModeNative(out mode);
		return mode;
	}

	public void SetMode(int mode)
	{
		SetModeNative(mode);
	}

	public IntPtr GetHandle()
	{
		return GetHandleNative();
	}

	public FloatMatrix GetFormat()
	{
		FloatMatrix format;
		GetFormatNative(out format);
		return format;
	}

	public void SetFormat(FloatMatrix format)
	{
		SetFormatNative(ref format);
	}
}
