/*
 * Wraps a native object pointer, converting zero to null, and exposes two queries that read a
 * decoder state and an integer matrix through out parameters.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

[Guid("31627037-53AB-4200-9061-05FAA9AB45F9")]
internal partial class ComObjectWrapper : DocumentHandle2 {
	public ComObjectWrapper(IntPtr scope)
		: base(scope) {
	}

	public static explicit operator ComObjectWrapper(IntPtr pointer) {
		return (pointer == IntPtr.Zero) ? null : new ComObjectWrapper(pointer);
	}

	public DecoderState QueryAde() {
		DecoderState state;
		ReadDecoderState(out state);
		return state;
	}

	public IntMatrix3 QueryBnw() {
		IntMatrix3 matrix;
		ReadMatrix(out matrix);
		return matrix;
	}
}
