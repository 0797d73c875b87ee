/// <summary>
/// Pairs a proxy wrapper with an Identifier, filled from and released through the nested data
/// struct. Load resets the proxy to its default before loading it from the data's wrapper payload,
/// then copies the identifier. Release ignores this instance and only releases the passed data.
/// </summary>
internal struct ProxySnapshot {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public ProxyWrapper Proxy;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public Identifier Identifier;
    internal void Release(ref ProxySnapshot.ProxySnapshotData data) {
        data.Release();
    }
    internal void Load(ref ProxySnapshot.ProxySnapshotData data) {
        Proxy = default(ProxyWrapper);
        Proxy.Load(ref data.Data);
        Identifier = data.Identifier;
    }
    internal struct ProxySnapshotData {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public ProxyWrapper.ProxyWrapperData Data;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Identifier Identifier;
        internal void Release() {
            Data.Release();
        }
    }
}
