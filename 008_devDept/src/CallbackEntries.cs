/*
 * Native callback table whose slot count is the requested count plus two, filled with a write
 * callback and then a read callback, both as stdcall delegates.
 */
using System;
using System.Runtime.InteropServices;

partial class NativeCallbackTable
{
	internal partial class CallbackEntries : ComUnknownBase.VTable
	{
		public CallbackEntries(int slotCount) : base(slotCount + 2)
		{
			RegisterCallback(new WriteCallback(zad));
			RegisterCallback(new ReadCallback(zae));
		}

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate int ReadCallback(IntPtr instance, IntPtr buffer, int size, out int result);

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate int WriteCallback(IntPtr instance, IntPtr buffer, int size, out int result);
	}
}
