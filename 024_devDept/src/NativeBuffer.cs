/*
 * Pairs a native pointer with a byte length and copies data between that memory and managed arrays
 * through NativeMemory. Every accessor first rejects a zero pointer with
 * InvalidOperationException, and the typed copies also check that count elements of T fit within
 * Length. Equality compares pointer and length together, and Empty is the zero pointer with length
 * zero.
 */
using System;

internal struct NativeBuffer : IEquatable<NativeBuffer>
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public IntPtr Pointer;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Length;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public static readonly NativeBuffer Empty = new NativeBuffer(IntPtr.Zero, 0);

    public NativeBuffer(IntPtr pointer, int length)
    {
        Pointer = pointer;
        Length = length;
    }

    public unsafe NativeBuffer(void* pointer, int length)
    {
        Pointer = (IntPtr)pointer;
        Length = length;
    }

    /// <summary>
    /// A zero pointer with a nonzero length is not empty here, yet it still fails the zero-pointer
    /// checks of the other members.
    /// </summary>
    public bool IsEmpty()
    {
        return Equals(Empty);
    }

    public bool Equals(NativeBuffer other)
    {
        return Pointer.Equals(other.Pointer) && Length == other.Length;
    }

    public override bool Equals(object obj)
    {
        if (ReferenceEquals(null, obj)) return false;
        return obj is NativeBuffer && Equals((NativeBuffer)obj);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            // unchecked lets the product wrap instead of throwing when the project compiles with
            // overflow checks.
            return (Pointer.GetHashCode() * 397) ^ Length;
        }
    }

    public MemoryHandle AsMemoryHandle()
    {
        if (Pointer == IntPtr.Zero)
        {
            throw new InvalidOperationException(StringTable.lha(873901007));
        }
        // The handle receives a copy of this struct, so later changes to this variable do not
        // reach it.
        return new MemoryHandle(this);
    }

    public StreamHandle AsStreamHandle()
    {
        if (Pointer == IntPtr.Zero)
        {
            throw new InvalidOperationException(StringTable.lha(873901007));
        }
        return new StreamHandle(this);
    }

    public byte[] ToArray()
    {
        if (Pointer == IntPtr.Zero)
        {
            throw new InvalidOperationException(StringTable.lha(873901007));
        }
        if (Length < 0)
        {
            throw new InvalidOperationException(StringTable.lha(873900069));
        }
        // Length counts bytes here, so the array has exactly Length bytes, and a length of zero
        // yields an empty array.
        byte[] array = new byte[Length];
        NativeMemory.Copy(Pointer, array, 0, Length);
        return array;
    }

    public T[] ToArray<T>() where T : struct
    {
        if (Pointer == IntPtr.Zero)
        {
            throw new InvalidOperationException(StringTable.lha(873901007));
        }
        // Integer division drops a trailing partial element: Length 10 with a 4-byte T gives 2
        // elements, and the last 2 bytes are not copied. A Length below one element gives 0, which
        // CopyTo rejects through its count check.
        T[] array = new T[Length / NativeMemory.SizeOf<T>()];
        CopyTo(array, 0, array.Length);
        return array;
    }

    public void CopyTo<T>(T[] array, int offset, int count) where T : struct
    {
        if (array == null)
        {
            throw new ArgumentNullException(StringTable.lha(873900034));
        }
        if (Pointer == IntPtr.Zero)
        {
            throw new InvalidOperationException(StringTable.lha(873901007));
        }
        if (offset < 0)
        {
            throw new ArgumentOutOfRangeException(StringTable.lha(873900041), StringTable.lha(873900148));
        }
        if (count <= 0)
        {
            throw new ArgumentOutOfRangeException(StringTable.lha(873900139), StringTable.lha(873900118));
        }
        // Only the byte total is checked against Length, and offset indexes into array, not into
        // native memory. With Length 16 and a 4-byte T, count may be up to 4, while count 5 needs
        // 20 bytes and throws.
        if (count * NativeMemory.SizeOf<T>() > Length)
        {
            throw new ArgumentOutOfRangeException(StringTable.lha(873900100), StringTable.lha(873900211));
        }
        NativeMemory.Copy(Pointer, array, offset, count);
    }

    public void CopyFrom<T>(T[] array) where T : struct
    {
        if (array == null)
        {
            throw new ArgumentNullException(StringTable.lha(873900283));
        }
        if (Pointer == IntPtr.Zero)
        {
            throw new InvalidOperationException(StringTable.lha(873901007));
        }
        // An empty array means count 0, which the overload rejects.
        CopyFrom(array, 0, array.Length);
    }

    public void CopyFrom<T>(T[] array, int offset, int count) where T : struct
    {
        if (array == null)
        {
            throw new ArgumentNullException(StringTable.lha(873900262));
        }
        if (Pointer == IntPtr.Zero)
        {
            throw new InvalidOperationException(StringTable.lha(873901007));
        }
        if (offset < 0)
        {
            throw new ArgumentOutOfRangeException(StringTable.lha(873900269), StringTable.lha(873900148));
        }
        if (count <= 0)
        {
            throw new ArgumentOutOfRangeException(StringTable.lha(873900248), StringTable.lha(873900118));
        }
        if (count * NativeMemory.SizeOf<T>() > Length)
        {
            throw new ArgumentOutOfRangeException(StringTable.lha(873900231), StringTable.lha(873900211));
        }
        NativeMemory.Write(Pointer, array, offset, count);
    }

    public static bool operator ==(NativeBuffer left, NativeBuffer right) { return left.Equals(right); }

    public static bool operator !=(NativeBuffer left, NativeBuffer right) { return !left.Equals(right); }
}
