using System;

internal sealed class ElementSizeCache<T0>
{
	public ElementSizeCache()
	{
	}

	/// <summary>
	/// Buffer.ByteLength accepts only arrays of primitive types. Any other T0 makes the type
	/// initializer throw on first use.
	/// </summary>
	public static readonly int Size = Buffer.ByteLength(new T0[1]);
}
