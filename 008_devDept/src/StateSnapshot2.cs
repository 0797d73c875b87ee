/*
 * Pairs a snapshot struct with a raw data struct. Capture copies the block data, resource, handle
 * and target flag out of a data instance. Restore hands control to that data instance, whose Apply
 * releases its block data. Because the data is passed by reference, the release acts on the
 * caller's own instance.
 */
using SharpDX.Mathematics.Interop;
using System;
using System.Diagnostics;

internal struct StateSnapshot2
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ComWrapper StateBlock;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ResourceHandle Resource;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public IntPtr Handle;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public RawBool Target;

    internal void Restore(ref StateSnapshotData data)
    {
        data.Apply();
    }

    internal void Capture(ref StateSnapshotData data)
    {
        // The block is reset to default before CopyFrom, so nothing from an earlier capture
        // carries over. Since this is a struct, Capture must run on the stored instance rather
        // than a copy.
        StateBlock = default(ComWrapper);
        StateBlock.CopyFrom(ref data.BlockData);
        Resource = data.Resource;
        Handle = data.Handle;
        Target = data.Target;
    }

    internal struct StateSnapshotData
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ComWrapper.ComWrapperData BlockData;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ResourceHandle Resource;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IntPtr Handle;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public RawBool Target;

        internal void Apply()
        {
            BlockData.Release();
        }
    }
}
