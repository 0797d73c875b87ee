/*
 * COM wrapper for a buffer view. It either adopts an existing native pointer or has
 * NativeBridge.CreateBufferView fill it from a DocumentHandle3 description, and the explicit cast
 * returns null for a zero pointer. Each Get/Set pair forwards to a Read/Write member of the
 * partial class. The two upload methods pin a managed array and pass its address and length to
 * native code.
 */
using SharpDX.Mathematics.Interop;
using System;
using System.Runtime.InteropServices;

[System.Runtime.InteropServices.Guid("d379ba7f-9042-4ac4-9f5e-58192a4c6bd8")]
internal sealed partial class NativeBufferView : SharpDX.ComObject
{
	public NativeBufferView(System.IntPtr nativePointer) : base(nativePointer)
	{
	}

	public NativeBufferView(DocumentHandle3 description)
	{
		NativeBridge.CreateBufferView(description, this);
	}

	public static explicit operator NativeBufferView(System.IntPtr nativePointer)
	{
		if (nativePointer == System.IntPtr.Zero) {
			return null;
		}
		return new NativeBufferView(nativePointer);
	}

	public DocumentHandle3 GetDesc()
	{
		DocumentHandle3 result;
		this.ReadDesc(out result);
		return result;
	}

	public int GetInt()
	{
		return this.ReadInt();
	}

	public void SetInt(int value)
	{
		this.WriteInt(value);
	}

	public float GetFloat()
	{
		return this.ReadFloat();
	}

	public void SetFloat(float value)
	{
		this.WriteFloat(value);
	}

	public float GetFloatValue()
	{
		return this.ReadFloatValue();
	}

	public void SetFloatValue(float value)
	{
		this.WriteFloatValue(value);
	}

	public RawBool GetColor()
	{
		return this.ReadColor();
	}

	public void SetColor(RawBool value)
	{
		this.WriteColor(value);
	}

	public RawBool GetState()
	{
		return this.ReadState();
	}

	public void SetState(RawBool value)
	{
		this.WriteState(value);
	}

	public unsafe void UploadData<T>(T[] data, SharpDX.Mathematics.Interop.RawColorBGRA result) where T : unmanaged
	{
		// The element size must equal that of RawVector3, because the native call receives only a
		// pointer and an element count.
		if (StringMarshaller.SizeOf<T>() != sizeof(SharpDX.Mathematics.Interop.RawVector3)) {
			throw new System.ArgumentException(ResourceStrings.GetString(984718842));
		}
		// fixed pins the array so the garbage collector cannot move it during the native call; an
		// empty array throws IndexOutOfRangeException at data[0] before any call.
		fixed (T* p = &data[0]) {
			this.UploadData((System.IntPtr)p, data.Length, result);
			return;
		}
	}

	public unsafe void UploadDataRange<T>(T[] data, Matrix4Data range, SharpDX.Mathematics.Interop.RawColorBGRA result) where T : unmanaged
	{
		if (StringMarshaller.SizeOf<T>() != sizeof(SharpDX.Mathematics.Interop.RawVector3)) {
			throw new System.ArgumentException(ResourceStrings.GetString(984718842));
		}
		fixed (T* p = &data[0]) {
			// Same size check and pinning as UploadData; the range goes to the native overload by
			// reference.
			this.UploadDataRange((System.IntPtr)p, data.Length, ref range, result);
			return;
		}
	}
}
