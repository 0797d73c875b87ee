using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

/// <summary>
/// The managed side of a text field that native structures hold as a pointer: Load reads the
/// text from the native form, and ProxyWrapperData.Release frees the native copy.
/// </summary>
internal struct ProxyWrapper
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public string Value;

	internal void Load(ref ProxyWrapperData data)
	{
		Value = data.Pointer == IntPtr.Zero ? null : Marshal.PtrToStringUni(data.Pointer);
	}

	internal struct ProxyWrapperData
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IntPtr Pointer;

		internal void Release()
		{
			if (Pointer != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(Pointer);
				Pointer = IntPtr.Zero;
			}
		}
	}
}
