/*
 * Pairs a ComWrapper with an offset and a count, and nests ResourceState, which holds the same
 * data as ComWrapper.ComWrapperData. Restore resets Handle to its default before abxq reads the
 * state's reference, then copies the offset and count. Release only calls abxv on the state's
 * reference.
 */
using System.Diagnostics;

internal struct ResourceHandle3
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ComWrapper Handle;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Offset;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Count;

    internal void Release(ref ResourceState state)
    {
        state.Release();
    }

    internal void Restore(ref ResourceState state)
    {
        Handle = default(ComWrapper);
        Handle.abxq(ref state.Reference);
        Offset = state.Offset;
        Count = state.Count;
    }

    internal struct ResourceState
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ComWrapper.ComWrapperData Reference;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Offset;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Count;

        internal void Release()
        {
            Reference.abxv();
        }
    }
}
