/*
 * A sealed ComObject that either wraps an existing native pointer or registers itself under a name
 * in an ObjectRegistry. The registry is required, and the unnamed constructor passes an empty
 * name.
 */
using System;
using System.Runtime.InteropServices;

[Guid("469E07F7-045A-48D5-AA12-68A478CDF75D")]
internal sealed class ManagedComObject : SharpDX.ComObject {

	public ManagedComObject(ObjectRegistry parentCollection) : this(string.Empty, parentCollection) {
	}

	public ManagedComObject(string name, ObjectRegistry parentCollection) {
		if (parentCollection == null) {
			throw new ArgumentNullException(nameof(parentCollection));
		}

		// The object hands itself, together with the name, to the registry's mcz during
		// construction.
		parentCollection.mcz(name, this);
	}

	public ManagedComObject(IntPtr ptr) : base(ptr) {
	}

	public static explicit operator ManagedComObject(IntPtr ptr) {
		return ptr == IntPtr.Zero ? null : new ManagedComObject(ptr);
	}
}
