using System;
using System.Runtime.InteropServices;

[Guid("c5a05f0c-16f2-4adf-9f4d-a8c4d58ac550")]
internal sealed partial class NativeHandle8 : ComFactoryWrapper
{
	public NativeHandle8(nint handle) : base(handle)
	{
	}

	/// <summary>
	/// Returns null rather than throwing when the native instance cannot be created.
	/// </summary>
	public static NativeHandle8 Create2()
	{
		if (!ComInterop.TryCreateInstance<NativeHandle8>(out nint handle))
		{
			return null;
		}
		return new NativeHandle8(handle);
	}

	/// <summary>
	/// A zero handle becomes null, so casts need a null check.
	/// </summary>
	public static explicit operator NativeHandle8(nint handle)
	{
		if (handle != IntPtr.Zero)
		{
			return new NativeHandle8(handle);
		}
		return null;
	}

	public NativeBool GetReference()
	{
		return QueryReference();
	}

	/// <summary>
	/// IsLeakTrackingEnabledForThread, the seventh slot of the interface's table (after IUnknown's
	/// three, ReportLiveObjects and the enable/disable pair).
	/// </summary>
	private unsafe NativeBool QueryReference()
	{
		return ((delegate* unmanaged[Stdcall]<IntPtr, NativeBool>)(*(void***)NativePointer)[6])(NativePointer);
	}
}
