using System;
using System.Runtime.InteropServices;

/// <summary>
/// Wraps a COM pointer for the interface with this GUID.
/// </summary>
[Guid("CAC701EE-80FC-4122-8242-10B39C8CEC34")]
internal sealed class FactoryPointer : SharpDX.ComObject
{
	public FactoryPointer(IntPtr pointer)
		: base(pointer)
	{
	}

	/// <summary>Converts an <see cref="T:System.IntPtr" /> to a managed pointer type using casting syntax.</summary>
	/// <param name="pointer">The COM pointer to a target instance.</param>
	/// <returns>The managed pointer to the target COM instance, or <see langword="null" /> for a zero pointer.</returns>
	public static explicit operator FactoryPointer(IntPtr pointer)
	{
		// A zero pointer gives null rather than a wrapper around nothing.
		if (pointer != IntPtr.Zero)
		{
			return new FactoryPointer(pointer);
		}
		return null;
	}
}
