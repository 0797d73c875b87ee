/*
 * Keeps a managed copy of a NativeState. Capture loads the header into a ProxyWrapper and copies
 * the handle, the data pointer and the length; Release asks the native state to release its
 * header.
 */
using System;

internal struct StateMarshaler
{
    public ProxyWrapper Wrapped;
    public IntPtr Handle;
    public IntPtr Data;
    public int Length;

    internal void Release(ref NativeState state)
    {
        state.Finish();
    }

    internal void Capture(ref NativeState state)
    {
        // Wrapped is reset first so that nothing from an earlier capture remains before Load fills
        // it.
        Wrapped = default(ProxyWrapper);
        Wrapped.Load(ref state.Header);
        Handle = state.Handle;
        Data = state.Data;
        Length = state.Length;
    }

    internal struct NativeState
    {
        public ProxyWrapper.ProxyWrapperData Header;
        public IntPtr Handle;
        public IntPtr Data;
        public int Length;

        internal void Finish()
        {
            Header.Release();
        }
    }
}
