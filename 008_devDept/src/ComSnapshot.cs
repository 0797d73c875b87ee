/// <summary>
/// Pairs a COM wrapper with a Guid that are filled from, and released through, the nested data
/// struct.
/// </summary>
internal struct ComSnapshot {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public ComWrapper Wrapper;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public System.Guid Id;
    /// <summary>
    /// Touches none of this instance's fields and only releases the passed data, which releases its
    /// wrapper payload.
    /// </summary>
    internal void Release(ref ComSnapshot.ComSnapshotData data) {
        data.Release();
    }
    internal void Load(ref ComSnapshot.ComSnapshotData data) {
        // Resetting the wrapper first means no earlier contents remain before it loads from the
        // data.
        Wrapper = default(ComWrapper);
        Wrapper.Load(ref data.Data);
        Id = data.Id;
    }
    internal struct ComSnapshotData {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public ComWrapper.ComWrapperData Data;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public System.Guid Id;
        internal void Release() {
            Data.Release();
        }
    }
}
