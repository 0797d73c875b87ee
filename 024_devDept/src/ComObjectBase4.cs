/*
 * A base for COM-style objects whose IUnknown calls are all forwarded to an owner object.
 * QueryInterfaceCore asks the owner's inner object for the requested interface id. On a match it
 * makes the same owner GetRefCount call that AddRef makes and returns the found object's handle.
 * AddRef and Release delegate straight to the owner. ComVTable puts three extra callback slots for
 * QueryInterface, AddRef and Release ahead of the interface's own methods.
 */
using System;
using System.Runtime.InteropServices;

internal abstract partial class ComObjectBase4 : NativeObjectBase2 {

	protected ComObjectBase4() : base() {
	}

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static Guid InterfaceId = new Guid("52E1F000-CAB9-4CD6-ACAF-19928FB400D7");

	protected int QueryInterfaceCore(ref Guid iid, out IntPtr pV) {
		// The cast throws if the owner's inner object is not a ComInterface, or if mdv returns a
		// non-null value of another type. A null result means the interface id is not supported.
		ComObjectBase4 cons = (ComObjectBase4)((ComInterface)GetOwner().GetInner()).mdv(iid);
		if (cons != null) {
			((IHandleProvider)GetOwner()).GetRefCount();

			pV = cons.GetHandle();
			return ComInterface2.Ok.aitm();
		}

		// On no match, pV is zeroed so the caller never sees a stale pointer.
		pV = IntPtr.Zero;

		return ComInterface2.NoInterface.GetNumericCode();
	}


	protected virtual int AddRef() {
		return ((IHandleProvider)GetOwner()).GetRefCount();
	}


	protected virtual int Release() {
		return ((IHandleProvider)GetOwner()).Release();
	}


	internal partial class ComVTable : CallbackTable {
		/// <summary>
		/// The three extra slots hold the IUnknown callbacks below. The base constructor runs
		/// before any derived one, so these three are registered before any interface-specific
		/// callback.
		/// </summary>
		public ComVTable(int methodCount) : base(methodCount + 3) {
			RegisterCallback(new QueryInterfaceDelegate(zto));
			RegisterCallback(new AddRefDelegate(ztp));
			RegisterCallback(new ReleaseDelegate(ztq));
		}

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int AddRefDelegate(IntPtr ptr);

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int ReleaseDelegate(IntPtr ptr);

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int QueryInterfaceDelegate(IntPtr pStruct, IntPtr userData, out IntPtr pV);
	}
}
