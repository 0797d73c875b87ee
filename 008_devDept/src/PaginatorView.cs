/*
 * Defines an attribute that carries an optional lookup name for methods and parameters, and a
 * key/value string pair that converts to and from a native pair of ANSI string pointers. WriteTo
 * allocates unmanaged copies, ReadFrom reads them back, and Free releases them through the nested
 * struct. A null string maps to a zero pointer in both directions.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

[AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
internal sealed class LookupNameAttribute2 : Attribute
{
    /// <summary>
    /// With this constructor, LookupName stays null.
    /// </summary>
    public LookupNameAttribute2()
    {
    }

    public LookupNameAttribute2([PreserveAttribute] string lookupName)
    {
        LookupName = lookupName;
    }

    [DisplayAttribute]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string LookupName { get; private set; }
}

internal struct MarshaledStringPair
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string Key;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string Value;

    public MarshaledStringPair(string key, string value)
    {
        Key = key;
        Value = value;
    }

    internal void Free(ref NativePair native)
    {
        native.Release();
    }

    internal void ReadFrom(ref NativePair native)
    {
        Key = native.KeyPointer == IntPtr.Zero ? null : Marshal.PtrToStringAnsi(native.KeyPointer);
        Value = native.ValuePointer == IntPtr.Zero ? null : Marshal.PtrToStringAnsi(native.ValuePointer);
    }

    internal void WriteTo(ref NativePair native)
    {
        // Each non-null string gets its own unmanaged allocation, which Free later releases
        // through Marshal.FreeHGlobal.
        native.KeyPointer = Key == null ? IntPtr.Zero : SharpDX.Utilities.StringToHGlobalAnsi(Key);
        native.ValuePointer = Value == null ? IntPtr.Zero : SharpDX.Utilities.StringToHGlobalAnsi(Value);
    }

    internal struct NativePair
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IntPtr KeyPointer;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IntPtr ValuePointer;

        /// <summary>
        /// Zero pointers are skipped, so a pair written with a null key or value frees only what
        /// was actually allocated.
        /// </summary>
        internal void Release()
        {
            if (KeyPointer != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(KeyPointer);
            }

            if (ValuePointer != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(ValuePointer);
            }
        }
    }
}
