/*
 * COM wrapper for a native view object, built on ComEventWrapper. Three constructors start from a
 * zero pointer and pass this wrapper to NativeDevice to be filled, building from a raw data
 * pointer with an optional format, from a source object, or from the resource alone. The fourth
 * constructor adopts an existing pointer. Getters read through out parameters of Read members,
 * layout and counter can also be written, and the explicit cast maps a zero pointer to null.
 */
using SharpDX.Mathematics.Interop;
using System;

[System.Runtime.InteropServices.Guid("790a45f7-0d42-4876-983a-0a55cfe6f4aa")]
internal partial class NativeObject3 : ComEventWrapper
{
	public NativeObject3(System.IntPtr nativePointer) : base(nativePointer)
	{
	}

	/// <summary>
	/// format and callback default to null and go to CreateFromPointer unchanged.
	/// </summary>
	public NativeObject3(NativeDevice device, ComObject resource, System.IntPtr data, ref ViewDescription description, DataFormat? format = null, CallbackObject callback = null) : base(System.IntPtr.Zero)
	{
		device.CreateFromPointer(resource, data, ref description, format, callback, this);
	}

	public NativeObject3(NativeDevice device, ComObject resource, ComObject source, ref ViewDescription description, CallbackObject callback = null) : base(System.IntPtr.Zero)
	{
		device.CreateFromResource(resource, source, ref description, callback, this);
	}

	public NativeObject3(NativeDevice device, ComObject resource, ref ViewDescription description, CallbackObject callback = null) : base(System.IntPtr.Zero)
	{
		device.Create(resource, ref description, callback, this);
	}

	public static explicit operator NativeObject3(System.IntPtr nativePointer)
	{
		if (nativePointer == System.IntPtr.Zero) {
			return null;
		}
		return new NativeObject3(nativePointer);
	}

	public ViewDescription GetResource()
	{
		ViewDescription result;
		this.ReadResource(out result);
		return result;
	}

	public DataFormat GetFormat()
	{
		DataFormat result;
		this.ReadFormat(out result);
		return result;
	}

	public System.IntPtr GetNativePointer()
	{
		System.IntPtr result;
		this.ReadNativePointer(out result);
		return result;
	}

	public RawBool GetDescription()
	{
		return this.ReadDescription();
	}

	public CallbackObject GetCallback()
	{
		CallbackObject result;
		this.ReadCallback(out result);
		return result;
	}

	public FloatVector4 GetLayout()
	{
		FloatVector4 result;
		this.ReadLayout(out result);
		return result;
	}

	public void SetLayout(FloatVector4 value)
	{
		this.WriteLayout(value);
	}

	public SlotRef GetCounter()
	{
		SlotRef result;
		this.ReadCounter(out result);
		return result;
	}

	public void SetCounter(SlotRef value)
	{
		this.WriteCounter(value);
	}
}
