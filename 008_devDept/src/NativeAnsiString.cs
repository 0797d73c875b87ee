/*
 * Wraps a pointer to a native ANSI string for interop. A string passed in is interned and
 * converted once into a shared, process-wide cache of unmanaged copies. Instances built from a
 * string do not own that memory, so disposing them leaves the cached copy in place. SetFromNative
 * and WriteToNative move the pointer between an instance and the NativeStringRef struct, turning a
 * zero handle into null and null back into a zero handle.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

internal sealed class NativeAnsiString : CallbackBase
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static readonly Dictionary<string, IntPtr> CachedStrings = new Dictionary<string, IntPtr>();

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private IntPtr _pointer;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool _ownsMemory;

	public NativeAnsiString()
	{
	}

	public NativeAnsiString(IntPtr pointer)
	{
		_pointer = pointer;
	}

	public unsafe NativeAnsiString(void* pointer)
	{
		_pointer = new IntPtr(pointer);
	}

	public NativeAnsiString(string value)
	{
		_pointer = GetCachedPointer(value);
		_ownsMemory = false;
	}

	/// <summary>
	/// Frees every cached copy and empties the cache under the same lock that GetCachedPointer
	/// uses. Any pointer handed out earlier is invalid afterwards, so call this only when no native
	/// code still reads one.
	/// </summary>
	public static void FreeCachedStrings()
	{
		lock (CachedStrings)
		{
			foreach (IntPtr pointer in CachedStrings.Values)
			{
				Marshal.FreeHGlobal(pointer);
			}

			CachedStrings.Clear();
		}
	}

	internal static void PrepareNative(ref NativeAnsiString value, ref NativeStringRef native)
	{
	}

	internal static void SetFromNative(ref NativeAnsiString value, ref NativeStringRef native)
	{
		// A zero handle replaces the caller's reference with null. Otherwise the existing instance
		// is updated in place, which requires value to be non-null.
		if (native.Handle == IntPtr.Zero)
		{
			value = null;
			return;
		}

		value._pointer = native.Handle;
	}

	internal static void WriteToNative(ref NativeAnsiString value, ref NativeStringRef native)
	{
		if (value == null)
		{
			native.Handle = IntPtr.Zero;
			return;
		}

		native.Handle = value._pointer;
	}

	protected override void Dispose(bool disposing)
	{
		if (_ownsMemory)
		{
			Marshal.FreeHGlobal(_pointer);
			_pointer = IntPtr.Zero;
			_ownsMemory = false;
		}
	}

	private static IntPtr GetCachedPointer(string value)
	{
		// Interning makes equal strings share one key, and the lock keeps concurrent callers from
		// allocating two copies of the same text.
		value = string.Intern(value);
		IntPtr pointer;
		lock (CachedStrings)
		{
			if (!CachedStrings.TryGetValue(value, out pointer))
			{
				pointer = Marshal.StringToHGlobalAnsi(value);
				CachedStrings.Add(value, pointer);
			}
		}

		return pointer;
	}

	public static implicit operator IntPtr(NativeAnsiString value)
	{
		return value._pointer;
	}

	public static implicit operator NativeAnsiString(IntPtr pointer)
	{
		return new NativeAnsiString(pointer);
	}

	public static unsafe implicit operator void*(NativeAnsiString value)
	{
		return (void*)value._pointer;
	}

	public static unsafe implicit operator NativeAnsiString(void* pointer)
	{
		return new NativeAnsiString(pointer);
	}

	public static implicit operator NativeAnsiString(string value)
	{
		return new NativeAnsiString(value);
	}

	internal struct NativeStringRef
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IntPtr Handle;

		internal void ClearHandle()
		{
		}

		public static implicit operator IntPtr(NativeStringRef value)
		{
			return value.Handle;
		}

		public static implicit operator NativeStringRef(IntPtr pointer)
		{
			return new NativeStringRef { Handle = pointer };
		}

		public static unsafe implicit operator void*(NativeStringRef value)
		{
			return (void*)value.Handle;
		}

		public static unsafe implicit operator NativeStringRef(void* pointer)
		{
			return new NativeStringRef { Handle = (IntPtr)pointer };
		}
	}
}
