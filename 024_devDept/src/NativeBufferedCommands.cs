/*
 * Extends a native object with abstract primitives for three element types, named Bjb, Tn and Bfx,
 * and builds convenience overloads on them. Create*Array allocates a managed array of the
 * requested length and lets the subclass fill it. The Set* overloads turn a single wrapper, an
 * array or a TypedList into a block of native handles. They pass its address to the abstract
 * (index, length, IntPtr) setter, and a null wrapper becomes IntPtr.Zero.
 */
using System;

internal abstract class NativeBufferedCommands : NativeObject
{
	/// <summary>
	/// Subclasses implement these. The Fill* methods populate the supplied array for the given
	/// index and length. The IntPtr setters receive a pointer to length handles.
	/// </summary>
	internal abstract void FillBjbArray(int index, int length, ComObjectWrapper3[] values);
	internal abstract void FillTnArray(int index, int length, BufferHandle[] values);
	internal abstract void FillBfxArray(int index, int length, GpuBuffer[] values);
	internal abstract void SetBjbPointers(int index, int length, IntPtr values);
	internal abstract void SetTnPointers(int index, int length, IntPtr values);
	internal abstract void SetBfxPointers(int index, int length, IntPtr values);
	public abstract void ApplyBatch(NativeObject2 target, ShaderLayer[] layers, int count);
	internal abstract void SetRangePointers(int firstIndex, int lastIndex, IntPtr first, IntPtr second);

	protected NativeBufferedCommands(IntPtr handle) : base(handle)
	{
	}

	public GpuBuffer[] CreateBfxArray(int index, int length)
	{
		// A negative length throws OverflowException when the array is created, before the
		// subclass is called.
		var values = new GpuBuffer[length];
		this.FillBfxArray(index, length, values);
		return values;
	}

	public BufferHandle[] CreateTnArray(int index, int length)
	{
		var values = new BufferHandle[length];
		this.FillTnArray(index, length, values);
		return values;
	}

	public ComObjectWrapper3[] CreateBjbArray(int index, int length)
	{
		var values = new ComObjectWrapper3[length];
		this.FillBjbArray(index, length, values);
		return values;
	}

	public unsafe void SetBfxPointer(int index, GpuBuffer value)
	{
		// The handle is copied into a local so that its address can serve as a one-element block.
		// That pointer is valid only during this call.
		var intPtr = (value == null) ? IntPtr.Zero : value.GetHandle();
		this.SetBfxPointers(index, 1, new IntPtr(&intPtr));
	}

	public void SetBfxPointers(int index, GpuBuffer[] values)
	{
		// A null array becomes length 0, which reaches the array overload below and passes a null
		// pointer.
		this.SetBfxPointers(index, (values == null) ? 0 : values.Length, values);
	}

	public void SetBfxPointers(int index, TypedList<GpuBuffer> values)
	{
		// kzi supplies the count and kzh the pointer, which is handed on unchanged. A null list
		// sends 0 and IntPtr.Zero.
		this.SetBfxPointers(index, (values == null) ? 0 : values.kzi(), (values == null) ? IntPtr.Zero : values.kzh());
	}

	public unsafe void SetTnPointer(int index, BufferHandle value)
	{
		var intPtr = (value == null) ? IntPtr.Zero : value.GetHandle();
		this.SetTnPointers(index, 1, new IntPtr(&intPtr));
	}

	public void SetTnPointers(int index, BufferHandle[] values)
	{
		this.SetTnPointers(index, (values == null) ? 0 : values.Length, values);
	}

	public void SetTnPointers(int index, TypedList<BufferHandle> values)
	{
		this.SetTnPointers(index, (values == null) ? 0 : values.kzi(), (values == null) ? IntPtr.Zero : values.kzh());
	}

	public unsafe void SetBjbPointer(int index, ComObjectWrapper3 value)
	{
		var intPtr = (value == null) ? IntPtr.Zero : value.GetHandle();
		this.SetBjbPointers(index, 1, new IntPtr(&intPtr));
	}

	public void SetBjbPointers(int index, ComObjectWrapper3[] values)
	{
		// Unlike the Bfx and Tn array overloads, values must not be null here, because Length is
		// read directly.
		this.SetBjbPointers(index, values.Length, values);
	}

	public void SetBjbPointers(int index, TypedList<ComObjectWrapper3> values)
	{
		// This resolves to the (index, length, TypedList) overload below, which passes
		// values.kzh() as the pointer.
		this.SetBjbPointers(index, values.kzi(), values);
	}

	public unsafe void SetBjbPointers(int index, int length, ComObjectWrapper3[] values)
	{
		// With length 0 no buffer is allocated and a null pointer is passed. Otherwise the handles
		// are gathered into stack memory, which is released when this method returns, so the
		// abstract setter must use them before it returns.
		IntPtr* intPtrArray = null;
		if (length > 0)
		{
			IntPtr* buffer = stackalloc IntPtr[length];
			intPtrArray = buffer;
			for (var i = 0; i < length; i++)
			{
				intPtrArray[i] = (values[i] != null) ? values[i].GetHandle() : IntPtr.Zero;
			}
		}
		this.SetBjbPointers(index, length, (IntPtr)intPtrArray);
	}

	public void SetBjbPointers(int index, int length, TypedList<ComObjectWrapper3> values)
	{
		SetBjbPointers(index, length, values.kzh());
	}

	public unsafe void SetTnPointers(int index, int length, BufferHandle[] values)
	{
		IntPtr* intPtrArray = null;
		if (length > 0)
		{
			IntPtr* buffer = stackalloc IntPtr[length];
			intPtrArray = buffer;
			for (var i = 0; i < length; i++)
			{
				intPtrArray[i] = (values[i] != null) ? values[i].GetHandle() : IntPtr.Zero;
			}
		}
		this.SetTnPointers(index, length, (IntPtr)intPtrArray);
	}

	public void SetTnPointers(int index, int length, TypedList<BufferHandle> values)
	{
		SetTnPointers(index, length, values.kzh());
	}

	public unsafe void SetBfxPointers(int index, int length, GpuBuffer[] values)
	{
		IntPtr* intPtrArray = null;
		if (length > 0)
		{
			IntPtr* buffer = stackalloc IntPtr[length];
			intPtrArray = buffer;
			for (var i = 0; i < length; i++)
			{
				intPtrArray[i] = (values[i] != null) ? values[i].GetHandle() : IntPtr.Zero;
			}
		}
		this.SetBfxPointers(index, length, (IntPtr)intPtrArray);
	}

	public void SetBfxPointers(int index, int length, TypedList<GpuBuffer> values)
	{
		SetBfxPointers(index, length, values.kzh());
	}
}
