using System;
using System.Runtime.InteropServices;


/// <summary>
/// Native value wrapper.
/// </summary>
[Guid("11eaa540-f9a6-4d49-ae6a-e19221f70cc4")]
internal sealed partial class NativeValueWrapper : ComInterfaceBase
{
	public NativeValueWrapper(IntPtr IUnknownPtr)
		: base(IUnknownPtr)
	{ }


	/// <summary>
	/// Converts a native pointer into a NativeValueWrapper.
	/// </summary>
	public static explicit operator NativeValueWrapper(IntPtr IUnknownPtr)
	{
		// A zero pointer converts to null, so callers must check the result before use.
		return IUnknownPtr != IntPtr.Zero ? new NativeValueWrapper(IUnknownPtr) : null;
	}

	/// <summary>
	/// Gets the index
	/// </summary>
	/// <returns></returns>
	public int GetIndex()
	{
		int res;
		// The index is returned through the out parameter of the native call.
		__GetIndex(out res);
		return res;
	}

	/// <summary>
	/// Gets the count
	/// </summary>
	/// <returns></returns>
	public int GetCount()
	{
		// The count, scale and limit accessors below forward directly to the native members.
		return getCount();
	}

	/// <summary>
	/// Gets the scale
	/// </summary>
	/// <returns></returns>
	public float GetScale()
	{
		return getScale();
	}

	/// <summary>
	/// Sets the scale
	/// </summary>
	public void SetScale(float value)
	{
		setScale(value);
	}

	/// <summary>
	/// Gets the limit
	/// </summary>
	/// <returns></returns>
	public int GetLimit()
	{
		return getLimit();
	}

	/// <summary>
	/// Sets the limit
	/// </summary>
	public void SetLimit(int value)
	{
		setLimit(value);
	}
}
