/*
 * Managed view of a native variant, laid out as a 16-bit type code, three reserved 16-bit words
 * and a value union. The type code packs a variant type into its low 12 bits and flags into its
 * high 4 bits. GetValue reads the flags first to choose between a scalar stored in the union and a
 * counted array reached through ArrayValue. SetValue only ever writes scalars. Sequential layout
 * keeps the fields in declaration order, so the struct matches the native field order when passed
 * across interop.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;

#nullable enable

[StructLayout(LayoutKind.Sequential)]
internal struct ComVariant
{
    /// <summary>
    /// The low 12 bits hold the variant type and the high 4 bits hold the flags. Each getter and
    /// setter masks its own half so the other half survives.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ushort _typeCode;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ushort _wReserved1;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ushort _wReserved2;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ushort _wReserved3;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private VariantUnion _valueUnion;

    /// <summary>
    /// For a type code of 0x1003, this returns 0x0003 and GetFlags returns 0x1000.
    /// </summary>
    public VarType GetVarType()
    {
        return (VarType)(_typeCode & 0x0FFF);
    }

    /// <summary>
    /// Only the low 12 bits are cleared before the new type is OR-ed in, so the type passed must
    /// fit in 12 bits; any higher bits would mix into the flags.
    /// </summary>
    public void SetVarType(VarType typeCode)
    {
        _typeCode = (ushort)((_typeCode & 0xF000) | (ushort)typeCode);
    }

    public VarFlags GetFlags()
    {
        return (VarFlags)(_typeCode & 0xF000);
    }

    /// <summary>
    /// Keeps the type bits and replaces the flag bits, so SetFlags and SetVarType can be called in
    /// either order.
    /// </summary>
    public void SetFlags(VarFlags arrayDirective)
    {
        _typeCode = (ushort)((_typeCode & 0x0FFF) | (ushort)arrayDirective);
    }

    /// <summary>
    /// Marked unsafe because string, object and FILETIME arrays are read by indexing the native
    /// data pointer directly. Any flag or type combination not listed falls through to the final
    /// null, the same result as VT_EMPTY.
    /// </summary>
    public unsafe object? GetValue()
    {
        switch (GetFlags())
        {
            case VarFlags.Single:
                switch (GetVarType())
                {
                    case VarType.VT_EMPTY:
                    case VarType.VT_NULL:
                        return null;
                    case VarType.VT_BLOB:
                        // The blob size comes from the array part of the union, so a zero count
                        // yields an empty array and skips the copy.
                        var vt_blob_bytes = new byte[(int)_valueUnion.ArrayValue.ElementCount];
                        if (vt_blob_bytes.Length > 0)
                        {
                            StringMarshaller.Copy<byte>(_valueUnion.ArrayValue.DataPointer, vt_blob_bytes, 0, vt_blob_bytes.Length);
                        }
                        return vt_blob_bytes;
                    case VarType.VT_BOOL:
                        // Reads the first four bytes of the union and treats any non-zero value as
                        // true.
                        return _valueUnion.IntValue != 0;
                    case VarType.VT_I1:
                        return _valueUnion.SByteValue;
                    case VarType.VT_UI1:
                        return _valueUnion.ByteValue;
                    case VarType.VT_UI2:
                        return _valueUnion.UShortValue;
                    case VarType.VT_I2:
                        return _valueUnion.ShortValue;
                    case VarType.VT_UI4:
                    case VarType.VT_UINT:
                        return _valueUnion.UIntValue;
                    case VarType.VT_I4:
                    case VarType.VT_INT:
                        return _valueUnion.IntValue;
                    case VarType.VT_UI8:
                        return _valueUnion.ULongValue;
                    case VarType.VT_I8:
                        return _valueUnion.LongValue;
                    case VarType.VT_R4:
                        return _valueUnion.FloatValue;
                    case VarType.VT_R8:
                        return _valueUnion.DoubleValue;
                    case VarType.VT_BSTR:
                        // BSTR values are rejected in both scalar and array form.
                        throw new System.NotSupportedException();
                    case VarType.VT_LPSTR:
                        // The union holds a pointer to a null-terminated string, and the text is
                        // copied into a new managed string.
                        return System.Runtime.InteropServices.Marshal.PtrToStringAnsi(_valueUnion.PointerValue);
                    case VarType.VT_LPWSTR:
                        return System.Runtime.InteropServices.Marshal.PtrToStringUni(_valueUnion.PointerValue);
                    case VarType.VT_DISPATCH:
                    case VarType.VT_UNKNOWN:
                        // Wraps the raw interface pointer in a new ComObject for both the dispatch
                        // and unknown types.
                        return new ComObject(_valueUnion.PointerValue);
                    case VarType.VT_PTR:
                    case VarType.VT_INT_PTR:
                        // Pointer types return the raw IntPtr without dereferencing it.
                        return _valueUnion.PointerValue;
                    case VarType.VT_FILETIME:
                        // FromFileTime converts the stored UTC file time to local time.
                        return DateTime.FromFileTime(_valueUnion.LongValue);
                }
                break;
            case VarFlags.Array:
                // For arrays, ElementCount is the number of items and DataPointer addresses the
                // first item; the count is converted to int for the managed array sizes.
                int num = (int)_valueUnion.ArrayValue.ElementCount;
                switch (GetVarType())
                {
                    case VarType.VT_BOOL:
                        // Booleans are first copied as Handle-sized elements and then turned into
                        // bool values by ToBooleanArray.
                        var vt_bool_handles = new Handle[num];
                        StringMarshaller.Copy<Handle>(_valueUnion.ArrayValue.DataPointer, vt_bool_handles, 0, num);
                        return StringMarshaller.ToBooleanArray(vt_bool_handles);
                    case VarType.VT_I1:
                        var vt_i1_vt_array_sbyts = new sbyte[num];
                        StringMarshaller.Copy<sbyte>(_valueUnion.ArrayValue.DataPointer, vt_i1_vt_array_sbyts, 0, num);
                        return vt_i1_vt_array_sbyts;
                    case VarType.VT_UI1:
                        var vt_ui1_vt_array_bytes = new byte[num];
                        StringMarshaller.Copy<byte>(_valueUnion.ArrayValue.DataPointer, vt_ui1_vt_array_bytes, 0, num);
                        return vt_ui1_vt_array_bytes;
                    case VarType.VT_UI2:
                        var vt_ui2_vt_array_ushorts = new ushort[num];
                        StringMarshaller.Copy<ushort>(_valueUnion.ArrayValue.DataPointer, vt_ui2_vt_array_ushorts, 0, num);
                        return vt_ui2_vt_array_ushorts;
                    case VarType.VT_I2:
                        var vt_i2_vt_array_shorts = new short[num];
                        StringMarshaller.Copy<short>(_valueUnion.ArrayValue.DataPointer, vt_i2_vt_array_shorts, 0, num);
                        return vt_i2_vt_array_shorts;
                    case VarType.VT_UI4:
                    case VarType.VT_UINT:
                        var vt_ui4_vt_array_uints = new uint[num];
                        StringMarshaller.Copy<uint>(_valueUnion.ArrayValue.DataPointer, vt_ui4_vt_array_uints, 0, num);
                        return vt_ui4_vt_array_uints;
                    case VarType.VT_I4:
                    case VarType.VT_INT:
                        var vt_i4_vt_array_ints = new int[num];
                        StringMarshaller.Copy<int>(_valueUnion.ArrayValue.DataPointer, vt_i4_vt_array_ints, 0, num);
                        return vt_i4_vt_array_ints;
                    case VarType.VT_UI8:
                        var vt_ui8_vt_array_ulongs = new ulong[num];
                        StringMarshaller.Copy<ulong>(_valueUnion.ArrayValue.DataPointer, vt_ui8_vt_array_ulongs, 0, num);
                        return vt_ui8_vt_array_ulongs;
                    case VarType.VT_I8:
                        var vt_i8_vt_array_longs = new long[num];
                        StringMarshaller.Copy<long>(_valueUnion.ArrayValue.DataPointer, vt_i8_vt_array_longs, 0, num);
                        return vt_i8_vt_array_longs;
                    case VarType.VT_R4:
                        var vt_r4_vt_array_floats = new float[num];
                        StringMarshaller.Copy<float>(_valueUnion.ArrayValue.DataPointer, vt_r4_vt_array_floats, 0, num);
                        return vt_r4_vt_array_floats;
                    case VarType.VT_R8:
                        var vt_r8_vt_array_doubles = new double[num];
                        StringMarshaller.Copy<double>(_valueUnion.ArrayValue.DataPointer, vt_r8_vt_array_doubles, 0, num);
                        return vt_r8_vt_array_doubles;
                    case VarType.VT_BSTR:
                        throw new System.NotSupportedException();
                    case VarType.VT_LPSTR:
                        var vt_lpstr_array_a5_strings = new string?[num];
                        for (int i = 0; i < num; i++)
                        {
                            // Here DataPointer addresses an array of string pointers, and each
                            // pointer is converted separately. The same pattern serves wide
                            // strings and COM objects below.
                            vt_lpstr_array_a5_strings[i] = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(((IntPtr*)_valueUnion.ArrayValue.DataPointer.ToPointer())[i]);
                        }
                        return vt_lpstr_array_a5_strings;
                    case VarType.VT_LPWSTR:
                        var vt_lpwstr_array_b5_strings = new string?[num];
                        for (int i = 0; i < num; i++)
                        {
                            vt_lpwstr_array_b5_strings[i] = System.Runtime.InteropServices.Marshal.PtrToStringUni(((IntPtr*)_valueUnion.ArrayValue.DataPointer.ToPointer())[i]);
                        }
                        return vt_lpwstr_array_b5_strings;
                    case VarType.VT_DISPATCH:
                    case VarType.VT_UNKNOWN:
                        var vt_dispatch_vt_array_nativeObjects = new ComObject[num];
                        for (int i = 0; i < num; i++)
                        {
                            vt_dispatch_vt_array_nativeObjects[i] = new ComObject(((IntPtr*)_valueUnion.ArrayValue.DataPointer.ToPointer())[i]);
                        }
                        return vt_dispatch_vt_array_nativeObjects;
                    case VarType.VT_PTR:
                    case VarType.VT_INT_PTR:
                        var vt_ptr_vt_array_objects = new System.IntPtr[num];
                        StringMarshaller.Copy<System.IntPtr>(_valueUnion.ArrayValue.DataPointer, vt_ptr_vt_array_objects, 0, num);
                        return vt_ptr_vt_array_objects;
                    case VarType.VT_FILETIME:
                        var vt_filetime_vt_array_dates = new DateTime[num];
                        for (int i = 0; i < num; i++)
                        {
                            // Each element is read as a 64-bit file time and converted to local
                            // time.
                            vt_filetime_vt_array_dates[i] = DateTime.FromFileTime(((long*)_valueUnion.ArrayValue.DataPointer.ToPointer())[i]);
                        }
                        return vt_filetime_vt_array_dates;
                }
                break;
        }
        // Reached when the flags are neither Single nor Array, or when the type has no case under
        // them.
        return null;
    }

    /// <summary>
    /// Stores a scalar only: the flags are always set to Single. Values without a matching branch
    /// throw an ArgumentException that names their type.
    /// </summary>
    public void SetValue(object? target)
    {
        // Null becomes VT_NULL, which GetValue maps back to null.
        if (target == null)
        {
            SetFlags(VarFlags.Single);
            SetVarType(VarType.VT_NULL);
            return;
        }

        var targetType = target.GetType();

        SetFlags(VarFlags.Single);
        // Only the eight primitive types tested below are accepted. Other primitives, such as
        // bool, byte or char, skip the else branch and reach the exception.
        if (targetType.GetTypeInfo().IsPrimitive)
        {
            if (targetType == typeof(int))
            {
                SetVarType(VarType.VT_I4);
                // Each branch writes through the union field that GetValue reads for the same
                // type, so the value round-trips unchanged.
                _valueUnion.IntValue = (int)target;

                return;
            }
            if (targetType == typeof(uint))
            {
                SetVarType(VarType.VT_UI4);
                _valueUnion.UIntValue = (uint)target;

                return;
            }
            if (targetType == typeof(long))
            {
                SetVarType(VarType.VT_I8);
                _valueUnion.LongValue = (long)target;

                return;
            }
            if (targetType == typeof(ulong))
            {
                SetVarType(VarType.VT_UI8);
                _valueUnion.ULongValue = (ulong)target;

                return;
            }
            if (targetType == typeof(short))
            {
                SetVarType(VarType.VT_I2);
                _valueUnion.ShortValue = (short)target;

                return;
            }
            if (targetType == typeof(ushort))
            {
                SetVarType(VarType.VT_UI2);
                _valueUnion.UShortValue = (ushort)target;

                return;
            }
            if (targetType == typeof(float))
            {
                SetVarType(VarType.VT_R4);
                _valueUnion.FloatValue = (float)target;

                return;
            }
            if (targetType == typeof(double))
            {
                SetVarType(VarType.VT_R8);
                _valueUnion.DoubleValue = (double)target;

                return;
            }
        }
        else
        {
            if (target is SharpDX.ComObject nativeObject)
            {
                SetVarType(VarType.VT_UNKNOWN);
                // Any ComObject, whatever its interface, is tagged VT_UNKNOWN and stored as its
                // raw NativePointer.
                _valueUnion.PointerValue = nativeObject.NativePointer;
                return;
            }
            if (target is DateTime)
            {
                SetVarType(VarType.VT_FILETIME);
                // ToFileTime converts the DateTime to a UTC file time, mirroring the local-time
                // conversion in GetValue.
                _valueUnion.LongValue = ((DateTime)target).ToFileTime();
                return;
            }
            if (target is string)
            {
                SetVarType(VarType.VT_LPWSTR);
                // The string is copied into COM task memory as UTF-16 text. That block must be
                // released with Marshal.FreeCoTaskMem once the variant is no longer in use.
                _valueUnion.PointerValue = System.Runtime.InteropServices.Marshal.StringToCoTaskMemUni((string)target);
                return;
            }
        }

        throw new System.ArgumentException(string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString(984739952), targetType.Name));
    }

    /// <summary>
    /// All members overlap at offset zero, so writing one field overwrites the others. The union is
    /// as large as its biggest member, ArrayData, which has two pointer-sized fields.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    private struct VariantUnion
    {
        [FieldOffset(0)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte ByteValue;
        [FieldOffset(0)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public sbyte SByteValue;
        [FieldOffset(0)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ushort UShortValue;
        [FieldOffset(0)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public short ShortValue;
        [FieldOffset(0)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public uint UIntValue;
        [FieldOffset(0)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int IntValue;
        [FieldOffset(0)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ulong ULongValue;
        [FieldOffset(0)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public long LongValue;
        [FieldOffset(0)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public float FloatValue;
        [FieldOffset(0)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public double DoubleValue;
        [FieldOffset(0)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IntPtr PointerValue;
        [FieldOffset(0)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public DecimalUnion DecimalValue;
        [FieldOffset(0)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ArrayData ArrayValue;

        /// <summary>
        /// Two views of the same eight bytes: split low and high parts, or one 64-bit value.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public struct DecimalUnion
        {
            [FieldOffset(0)]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public DecimalParts Parts;
            [FieldOffset(0)]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public long Int64Value;
        }

        public struct DecimalParts
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public uint LowPart;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public int HighPart;
        }

        /// <summary>
        /// The count comes first and the data pointer second, matching the order GetValue reads for
        /// blobs and arrays.
        /// </summary>
        public struct ArrayData
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public IntPtr ElementCount;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public IntPtr DataPointer;
        }
    }
}
