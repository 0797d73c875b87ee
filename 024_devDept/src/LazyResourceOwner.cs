/*
 * Wraps a native pointer and creates its Resource only on the first GetResource call, then caches
 * it. Disposing with disposing set releases the cached resource before the base cleanup.
 */
using System;
using System.Runtime.InteropServices;

[Guid("A05C8C37-D2C6-4732-B3A0-9CE0B0DC9AE6")]
internal partial class LazyResourceOwner : NativeHandleBase {
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]	protected internal NativeHandleBase4 Resource;

	public LazyResourceOwner(IntPtr ptr) : base(ptr) {
	}

	protected override void Dispose(bool disposing) {

		if (disposing && Resource != null)
		{
			Resource.Dispose();
			Resource = null;
		}

		base.Dispose(disposing);
	}

	public static explicit operator LazyResourceOwner(IntPtr ptr) {
		// A zero pointer converts to null instead of a wrapper around an empty handle.
		return ptr == IntPtr.Zero ? null : new LazyResourceOwner(ptr);
	}

	public NativeHandleBase4 GetResource() {
		if (Resource == null) {
			// zuy fills the field directly, so later calls return the same cached instance.
			zuy(out Resource);
		}
		return Resource;
	}

}
