/*
 * Pairs a NativeState with a ManagedBuffer to move a BufferRecord between native and managed form.
 * Load only forwards the native part. Fetch forwards it and then copies the record's managed value
 * into ManagedTarget. Save forwards it and copies ManagedTarget back into the record, so Fetch and
 * Save are the two directions of one round trip.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;


internal struct BufferMarshaler
{
    /// <summary>
    /// Sequential layout keeps NativeData ahead of ManagedValue, in declaration order.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct BufferRecord
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public NativeState.Node NativeData;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ManagedBuffer ManagedValue;
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public NativeState NativeSource;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ManagedBuffer ManagedTarget;

    internal void Load(ref BufferRecord record)
    {
        NativeSource.ywu(ref record.NativeData);
    }

    internal void Fetch(ref BufferRecord record)
    {
        NativeSource.ywv(ref record.NativeData);
        ManagedTarget = record.ManagedValue;
    }

    internal void Save(ref BufferRecord record)
    {
        NativeSource.yww(ref record.NativeData);
        record.ManagedValue = ManagedTarget;
    }
}
