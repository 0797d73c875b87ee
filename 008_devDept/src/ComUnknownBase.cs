internal abstract partial class ComUnknownBase : NativeDisposable {
    /// <summary>
    /// Starts at one so the creating reference is already counted. AddRef and Release change it
    /// atomically through Interlocked.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private int refCount = 1;
    protected ComUnknownBase() {
    }
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public static System.Guid InterfaceId = new System.Guid(ResourceStrings.GetString(984714644));
    /// <summary>
    /// Answers an interface request by looking up the object registered for the requested GUID in
    /// the owner's registry, not by testing this instance. On a match it increments the match's
    /// count and returns its native pointer with the Ok code. Otherwise it writes a zero pointer
    /// and returns the NoInterface code.
    /// </summary>
    protected int QueryInterface(System.IntPtr thisPointer, ref System.Guid interfaceGuid, out System.IntPtr result) {
        ComUnknownBase match = (ComUnknownBase)(object)((ComObjectRegistry)(object)GetOwner().GetRegistry()).FindComObject(interfaceGuid);
        if (match != null) {
            match.AddRef(thisPointer);
            result = match.GetNativePointer();
            return ResourceOwner.Ok.GetCode();
        }
        result = System.IntPtr.Zero;
        return ResourceOwner.NoInterface.ToCode();
    }
    protected virtual int AddRef(System.IntPtr thisPointer) {
        return System.Threading.Interlocked.Increment(ref refCount);
    }
    protected virtual int Release(System.IntPtr thisPointer) {
        // Only decrements and returns the new count; this method does not free the object when the
        // count reaches zero.
        return System.Threading.Interlocked.Decrement(ref refCount);
    }
    internal partial class VTable : CallbackTable {
        /// <summary>
        /// Adds three slots to the requested count. QueryInterface, AddRef and Release are
        /// registered first, in that order, which fixes their positions at the start of the table.
        /// </summary>
        public VTable(int count) : base(count + 3) {
            RegisterCallback(new ComUnknownBase.VTable.QueryInterfaceDelegate(QueryInterfaceImpl));
            RegisterCallback(new ComUnknownBase.VTable.AddRefDelegate(AddRefImpl));
            RegisterCallback(new ComUnknownBase.VTable.ReleaseDelegate(ReleaseImpl));
        }
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
        public delegate int QueryInterfaceDelegate(System.IntPtr thisPointer, System.IntPtr interfaceGuid, out System.IntPtr result);
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
        public delegate int ReleaseDelegate(System.IntPtr thisPointer);
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
        public delegate int AddRefDelegate(System.IntPtr thisPointer);
    }
}
