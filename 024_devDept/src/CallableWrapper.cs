/*
 * Exposes an IRefreshable object to native code as a callback object: one shared vtable holds a
 * single stdcall callback that takes the instance pointer and returns an int, and
 * GetInterfacePointer obtains the native handle for a target.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

internal sealed partial class CallableWrapper : ComObjectBase4
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static readonly CallableVtable vtable = new CallableVtable();

	public CallableWrapper()
	{
	}

	public static nint GetInterfacePointer(IRefreshable target)
	{
		return NativeObject.GetCallbackHandle<IRefreshable>(target);
	}

	protected override CallbackTable GetVTable()
	{
		return vtable;
	}

	public sealed partial class CallableVtable : ComObjectBase4.ComVTable
	{
		public CallableVtable() : base(1)
		{
			RegisterCallback(new ReturnCodeCallback(HandleCall));
		}

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate int ReturnCodeCallback(nint instance);
	}
}
