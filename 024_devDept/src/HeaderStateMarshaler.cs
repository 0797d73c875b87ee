/*
 * Pairs a HeaderCodec with a HandleUnion to move a StateRecord between native and managed form.
 * Load only passes the native part to LoadHandle. Fetch reads it and copies the record's managed
 * value into ManagedState, and Save writes it and copies ManagedState back into the record.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;


internal struct HeaderStateMarshaler
{
    /// <summary>
    /// Sequential layout keeps NativeData first, matching declaration order.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct StateRecord
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public HeaderCodec.HeaderData NativeData;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public HandleUnion ManagedValue;
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public HeaderCodec NativeMarshaler;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public HandleUnion ManagedState;

    internal void Load(ref StateRecord record)
    {
        NativeMarshaler.LoadHandle(ref record.NativeData);
    }

    internal void Fetch(ref StateRecord record)
    {
        NativeMarshaler.ReadFrom(ref record.NativeData);
        ManagedState = record.ManagedValue;
    }

    internal void Save(ref StateRecord record)
    {
        NativeMarshaler.WriteTo(ref record.NativeData);
        record.ManagedValue = ManagedState;
    }
}
