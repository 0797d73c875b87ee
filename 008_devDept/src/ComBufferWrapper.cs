/*
 * Wraps a native COM interface pointer and turns its calls into typed .NET methods that forward to
 * the class's native methods. Items are read by name, either one at a time or all at once, and the
 * SetValue overloads write booleans, floats, integers, matrices, vectors, arrays of these, or raw
 * unmanaged data under a name for a given document handle. A zero pointer converts to null rather
 * than to a wrapper.
 */
using SharpDX.Mathematics.Interop;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

[Guid("ab3c758f-093e-4356-b762-4db18f1b3a01")]
internal sealed partial class ComBufferWrapper : SharpDX.ComObject {
	public ComBufferWrapper(IntPtr scope)
		: base(scope) {
	}

	public BufferView CreateBufferView() {
		return new BufferView(GetHandle(), (long)GetCount(), true, true);
	}

	public MarshalledRecord GetItem(NativeAnsiString name) {
		// Asks the native call for exactly one item; the count is passed by reference and the
		// one-slot array receives the result.
		int n = 1;
		MarshalledRecord[] numArray = new MarshalledRecord[1];
		ReadItems(name, numArray, ref n);
		return numArray[0];
	}

	public MarshalledRecord[] GetItems(NativeAnsiString name) {
		int length = 0;
		// The first call passes no array and only learns the item count into length; the second
		// call fills an array of that size.
		ReadItems(name, null, ref length);
		MarshalledRecord[] numArray1 = new MarshalledRecord[length];
		ReadItems(name, numArray1, ref length);
		return numArray1;
	}

	public void SetValue(DocumentHandle3 document, NativeAnsiString name, bool value) {
		SetBoolNative(document, name, (RawBool)value);
	}

	public void SetValue(DocumentHandle3 document, NativeAnsiString name, Single value) {
		SetFloatNative(document, name, value);
	}

	public void SetValue(DocumentHandle3 document, NativeAnsiString name, Int32 value) {
		SetIntNative(document, name, value);
	}

	public void SetValue(DocumentHandle3 document, NativeAnsiString name, Matrix4Data value) {
		SetMatrixNative(document, name, ref value);
	}

	public void SetValue(DocumentHandle3 document, NativeAnsiString name, VectorData value) {
		SetVectorNative(document, name, value);
	}

	public void SetValue(DocumentHandle3 document, NativeAnsiString name, bool[] values) {
		// Booleans are converted to handles first, since the native array call takes that element
		// type.
		Handle[] handles = StringMarshaller.ToHandles(values);
		SetBoolArrayNative(document, name, handles, values.Length);
	}

	public void SetValue(DocumentHandle3 document, NativeAnsiString name, Single[] values) {
		SetFloatArrayNative(document, name, values, values.Length);
	}

	public void SetValue(DocumentHandle3 document, NativeAnsiString name, Int32[] values) {
		SetIntArrayNative(document, name, values, values.Length);
	}

	public void SetValue(DocumentHandle3 document, NativeAnsiString name, Matrix4Data[] values) {
		SetMatrixArrayNative(document, name, values, values.Length);
	}

	public void SetValue(DocumentHandle3 document, NativeAnsiString name, VectorData[] values) {
		SetVectorArrayNative(document, name, values, values.Length);
	}

	public unsafe void SetValue<T>(DocumentHandle3 document, NativeAnsiString name, T[] values) where T : unmanaged {
	    // The first element is pinned, so values needs at least one element; the size passed is
	    // SizeOf<T> multiplied by the element count.
	    fixed (T* n = &values[0]) {
			{
				SetValue(document, name, (IntPtr)n, (StringMarshaller.SizeOf<T>() * values.Length));
			}
		}
	}

	public static explicit operator ComBufferWrapper (IntPtr pointer) {
		return (pointer == IntPtr.Zero) ? null : new ComBufferWrapper(pointer);
	}

	public IntPtr GetHandle() {
		return GetHandleNative();
	}

	public int GetCount() {
		return GetCountNative();
	}

	public NativeNameRecord GetState() {
		NativeNameRecord state;
		GetStateNative(out state);
		return state;
	}
}
