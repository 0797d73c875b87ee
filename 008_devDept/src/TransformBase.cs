/*
 * Abstract contract for transforms that write blocks into a caller's array or turn a final block
 * into a new array; Dispose does nothing unless overridden.
 */
using System;

internal abstract class TransformBase : IDisposable {
	public abstract bool CanReuseTransform();
	public abstract int OutputBlockSize();
	public abstract int TransformBlock(byte[] input, int inOff, int length, byte[] output, int outOff);
	public abstract byte[] TransformFinalBlock(byte[] input, int inOff, int length);

	protected TransformBase() {
	}

	public virtual void Dispose() {
	}
}
