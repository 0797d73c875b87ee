/*
 * Reads and writes named properties through a COM interface held in the accessor field. Each
 * public call first checks that accessor is set and throws otherwise. Names go to the interface
 * inside a PropVariant whose string is allocated with StringToCoTaskMemUni, and GetNames reads
 * them back one index at a time. SetValue first reads the current value so the new value can be
 * converted to the existing type before it is written.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;

internal sealed partial class PropertyStoreWrapper : ComObjectBase
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    private partial struct PropVariant : IDisposable
    {
        internal uint VarType;
        internal ushort Reserved1;
        internal ushort Reserved2;
        internal nint Reserved3;
        /// <summary>
        /// Pointer to a UTF-16 string, which SetString allocates from the COM task allocator.
        /// </summary>
        internal nint StringPointer;
        internal Guid FormatId;
        public string GetString()
        {
            return Marshal.PtrToStringUni(StringPointer);
        }

        public void SetString(string value)
        {
            StringPointer = Marshal.StringToCoTaskMemUni(value);
        }
    }

    [ComImport]
    [Guid("22F55882-280B-11D0-A8A9-00A0C90C2004")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    private interface IPropertyAccessor
    {
        /// <summary>
        /// PreserveSig keeps the result code as the return value instead of raising an exception,
        /// so callers must check it themselves.
        /// </summary>
        [PreserveSig]
        ComInterface2 GetValue([In] int count, [In] ref PropVariant name, nint errorLog, out object value, out ComInterface2 error);

        [PreserveSig]
        ComInterface2 SetValue([In] int count, [In] ref PropVariant name, ref object value);

        [PreserveSig]
        ComInterface2 GetCount(out int count);

        [PreserveSig]
        ComInterface2 GetAt([In] int index, [In] int count, out PropVariant info, out int fetched);

        [PreserveSig]
        ComInterface2 LoadObject([In] [MarshalAs(UnmanagedType.LPWStr)] string name, [In] uint hint, [In] [MarshalAs(UnmanagedType.IUnknown)] object unknown, nint errorLog);
    }

    public PropertyStoreWrapper(nint nativePointer) : base(nativePointer)
    {
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private IPropertyAccessor accessor;
    private void EnsureAccessor()
    {
        if (accessor == null)
            throw new InvalidOperationException(StringTable.GetString(873908680));
    }

    public int GetCount()
    {
        EnsureAccessor();
        accessor.GetCount(out int result);
        return result;
    }

    public string[] GetNames()
    {
        EnsureAccessor();
        var list = new List<string>();
        // GetCount is queried again on every iteration, so each pass makes an extra native call.
        for (int index = 0; index < GetCount(); index++)
        {
            // Fetches one entry per call, by index, and keeps only its name string.
            accessor.GetAt(index, 1, out PropVariant variant, out int fetched);
            list.Add(variant.GetString());
            variant.Dispose();
        }

        return list.ToArray();
    }

    public object GetValue(string name)
    {
        EnsureAccessor();
        PropVariant variant = default;
        variant.SetString(name);
        PropVariant key = variant;
        ComInterface2 result = accessor.GetValue(1, ref key, nint.Zero, out object value, out ComInterface2 error);
        // The call fails if either the overall result or the per-property error reports failure.
        // The message includes the requested name.
        if (result.IsFailure() || error.IsFailure())
            throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, StringTable.GetString(873909771), name));
        key.Dispose();
        return value;
    }

    public T1 GetValue<T1, T2>(NameHolder<T1, T2> holder)
    {
        // Looks up the value by the holder's name and converts it to T1 with Convert.ChangeType,
        // so the stored value must be convertible to T1.
        return (T1)Convert.ChangeType(GetValue(holder.GetName()), typeof(T1));
    }

    public void SetValue(string name, object value)
    {
        EnsureAccessor();
        // GetValue throws for an unknown name, so only existing properties can be written. If the
        // stored value is an int and value is the string "5", it is written as int 5. If the
        // stored value is null, value keeps its own type.
        object current = GetValue(name);
        value = Convert.ChangeType(value, current == null ? value.GetType() : current.GetType());
        PropVariant variant = default;
        variant.SetString(name);
        PropVariant key = variant;
        // ThrowOnFailure turns a failing result into an exception.
        accessor.SetValue(1, ref key, ref value).ThrowOnFailure();
        key.Dispose();
    }

    public void SetValue<T1, T2>(NameHolder<T1, T2> holder, T1 value)
    {
        SetValue(holder.GetName(), value);
    }
}
