/*
 * Wraps a native handle object whose instances link to neighbours through Next and Previous. Each
 * Can method performs the native attach, detach or move with the other handle and returns true
 * only when the result equals ResourceOwner.Success.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

[Guid("6E6FFA6A-9BAE-4613-A51E-91652D508C21")]
internal sealed partial class ComHandleWrapper : SharpDX.CppObject {
	public ComHandleWrapper(IntPtr scope)
		: base(scope) {
	}

	public static explicit operator ComHandleWrapper (IntPtr pointer) {
		return (pointer == IntPtr.Zero) ? null : new ComHandleWrapper(pointer);
	}

	public HandleInfo QueryInfo() {
		HandleInfo info;
		QueryInfoNative(out info);
		return info;
	}

	public ComHandleWrapper Next() {
		return NextNative();
	}

	public ComHandleWrapper Previous() {
		return PreviousNative();
	}

	public Int32 GetCount() {
		return GetCountNative();
	}

	public bool CanAttach(ComHandleWrapper other) {
		return AttachNative(other) == ResourceOwner.Success;
	}

	public bool CanDetach(ComHandleWrapper other) {
		return DetachNative(other) == ResourceOwner.Success;
	}

	public bool CanMove(ComHandleWrapper other) {
		return MoveNative(other) == ResourceOwner.Success;
	}
}
