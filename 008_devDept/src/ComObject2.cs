/*
 * Wraps a native COM object through SharpDX and adds convenience overloads over the class's other
 * members. Array arguments are passed with their length as the count. Fixed defaults fill
 * arguments the caller omits. Status codes from the native result call are turned into exceptions.
 */
using System;
using System.Runtime.InteropServices;

[Guid("54133220-1CE8-43D3-8236-9855C5CEECFF")]
internal sealed partial class ComObject2 : SharpDX.ComObject
{
	public ComObject2()
	{
		ComActivator.Activate(0, this);
	}

	public ComObject2(IntPtr nativePointer) : base(nativePointer)
	{
	}

	public NativeSurface3 FindByKeys(SignatureParameter[] keys)
	{
		NativeSurface3 result;
		// The count comes from the array itself, so a null array fails here before any native
		// call.
		FindByKeys(keys, keys.Length, out result);
		return result;
	}

	public NativeSurface3 FindByValues(SignatureParameter[] values)
	{
		NativeSurface3 result;
		FindByValues(values, values.Length, out result);
		return result;
	}

	public ResultObject GetResult()
	{
		ResultObject result;
		SharpDX.Direct3D.Blob errors;
		// On failure, the error blob's text goes into the exception when a blob is returned.
		// Without one, only the status is reported.
		ResourceOwner status = GetResult(out result, out errors);
		if (status.IsFailure())
		{
			if (errors != null)
				throw new ComCallException(status, StringMarshaller.ToManagedString(errors));
			throw new InvalidStateException(status);
		}
		return result;
	}

	public string GetMessage()
	{
		return StringMarshaller.ToManagedString(GetData());
	}

	public NativeSurface3 CreateNamed(FactoryPointer factory, string name)
	{
		// An empty string is supplied as the first argument of the fuller overload.
		return CreateNamed(string.Empty, factory, name);
	}

	public void Connect(NativeSurface3 source, NativeSurface3 target, int targetIndex)
	{
		// -1 is passed as the source index, with the caller giving only the target index.
		Connect(source, -1, target, targetIndex);
	}

	/// <summary>
	/// A zero pointer gives null rather than a wrapper around nothing.
	/// </summary>
	public static explicit operator ComObject2(IntPtr nativePointer)
	{
		if (nativePointer == IntPtr.Zero)
			return null;
		return new ComObject2(nativePointer);
	}

	public SharpDX.Direct3D.Blob GetData()
	{
		SharpDX.Direct3D.Blob data;
		ReadData(out data);
		return data;
	}
}
