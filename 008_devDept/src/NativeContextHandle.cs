/*
 * Wraps a native context COM object that NativeBridge creates from a document, either with scene
 * settings or an explicit option list. InvokeNative and QueryNative pass a string name with its
 * length and a rectangle by address. QueryNative adds flag 0x400, ignores the color argument's
 * meaning by passing all bits set, and returns the rectangle as the native side left it.
 */
using SharpDX.Mathematics.Interop;
using System;
using System.Runtime.InteropServices;

[Guid("d79dbb70-5f21-4d36-bbc2-ff525c213cdc")]
internal sealed partial class NativeContextHandle : SharpDX.ComObject
{
	public NativeContextHandle(DocumentHandle3 document, SceneSettings settings)
		: base(IntPtr.Zero)
	{
		// The settings are passed by ref, and the bridge fills this object.
		NativeBridge.InitializeContext(document, ref settings, this);
	}

	public NativeContextHandle(DocumentHandle3 document, int valueA, int valueB, NativeWindowType windowType, int valueC, bool option, NativeByteFlagA flagA, NativeByteFlagB flagB, NativeByteFlagC flagC, NativeByteFlagD flagD, string text)
	{
		NativeBridge.InitializeContextWithOptions(document, valueA, valueB, (int)windowType, valueC, (RawBool)option, (byte)flagA, (byte)flagB, (byte)flagC, (byte)flagD, text, this);
	}

	public NativeContextHandle(IntPtr pointer)
		: base(pointer)
	{
	}

	public void WriteString(string text)
	{
		// Passes text.Length, so a null text throws before any native call.
		WriteString(text, text.Length);
	}

	public unsafe int InvokeNative(NativeSurface surface, string name, NativeRect2 rect, NativeFlags flags, SharpDX.Mathematics.Interop.RawColorBGRA result)
	{
		// The rect parameter lives on this frame, so its address stays valid for the call. A zero
		// result raises InvalidStateException.
		int num = InvokeNative(surface, name, name.Length, new IntPtr(&rect), (int)flags, result);
		if (num == 0)
		{
			throw new InvalidStateException(ResourceStrings.GetString(984718792), new object[0]);
		}
		return num;
	}

	public int InvokeNative(NativeSurface surface, string name, int x, int y, SharpDX.Mathematics.Interop.RawColorBGRA result)
	{
		// Uses a zero-size rectangle at (x, y) with UsePosition.
		return InvokeNative(surface, name, new NativeRect2(x, y, 0, 0), NativeFlags.UsePosition, result);
	}

	public NativeRect2 QueryNative(NativeSurface surface, string name, NativeFlags flags)
	{
		return QueryNative(surface, name, default(NativeRect2), flags);
	}

	public unsafe NativeRect2 QueryNative(NativeSurface surface, string name, NativeRect2 rect, NativeFlags flags)
	{
		// The int −1 is reinterpreted in place as the color struct, so every bit is set.
		int nullRef = -1;
		// Unlike InvokeNative, a zero result is not checked here.
		InvokeNative(surface, name, name.Length, new IntPtr(&rect), (int)flags | 0x400, *(SharpDX.Mathematics.Interop.RawColorBGRA*)(&nullRef));
		return rect;
	}

	public unsafe NativeRect2 QueryNative(NativeSurface surface, string name, NativeRect2 rect, NativeFlags flags, out int result)
	{
		int nullRef = -1;
		// Same call, but the native result is handed back to the caller.
		result = InvokeNative(surface, name, name.Length, new IntPtr(&rect), (int)flags | 0x400, *(SharpDX.Mathematics.Interop.RawColorBGRA*)(&nullRef));
		return rect;
	}

	public static explicit operator NativeContextHandle(IntPtr pointer)
	{
		// A zero pointer yields null instead of a wrapper.
		if (!(pointer == IntPtr.Zero))
		{
			return new NativeContextHandle(pointer);
		}
		return null;
	}

	public DocumentHandle3 GetContext()
	{
		QueryContext(out var context);
		return context;
	}

	public SceneSettings GetSettings()
	{
		QuerySettings(out var settings);
		return settings;
	}

	public IntPtr GetPointer()
	{
		return QueryPointer();
	}
}
