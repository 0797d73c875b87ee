/*
 * Wraps a native event object and reads its key, stream, target, size and completion state through
 * native calls, converting a zero pointer to null.
 */
using SharpDX.Mathematics.Interop;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

[Guid("310d36a0-d2e7-4c0a-aa04-6a9d23b8886a")]
internal partial class ComEventWrapper : NativeHandleBase {
	public ComEventWrapper(IntPtr scope)
		: base(scope) {
	}

	public ComEventWrapper(EventFactory factory, ComObject owner, EventKey key)
		: base(IntPtr.Zero) {
		// The wrapper starts with no native pointer and lets the factory create the object for
		// owner and key into this instance.
		factory.Create(owner, ref key, this);
	}

	public static explicit operator ComEventWrapper (IntPtr pointer) {
		return (pointer == IntPtr.Zero) ? null : new ComEventWrapper(pointer);
	}

	public EventKey GetKey() {
		EventKey key;
		GetKeyNative(out key);
		return key;
	}

	public NativeStream GetStream() {
		NativeStream stream;
		GetStreamNative(out stream);
		return stream;
	}

	public EventTarget GetTarget() {
		EventTarget target;
		GetTargetNative(out target);
		return target;
	}

	public Int32 GetSize() {
		Int32 size;
		GetSizeNative(out size);
		return size;
	}

	public bool IsCompleted() {
		Handle completed;
		NativeStream stream;
		GetCompletionNative(out completed, out stream);
		// The stream returned alongside the completion flag is not needed here and is disposed at
		// once.
		if (stream != null) {
			stream.Dispose();
		}

		return (bool)completed;
	}

	public void SetEnabled(bool enabled) {
		SetEnabledNative((RawBool)enabled, null);
	}
}
