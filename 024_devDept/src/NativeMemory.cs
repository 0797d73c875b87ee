using System;
using System.IO;
using System.Runtime.InteropServices;

/// <summary>
/// Helpers for unmanaged memory: struct sizes, interface ids, aligned blocks, copies between
/// arrays and pointers, ANSI strings and Win32 handles.
/// </summary>
internal static class NativeMemory
{
    public static Guid GetGuid(Type type)
    {
        return type.GUID;
    }

    public static int SizeOf<T>()
    {
        return Marshal.SizeOf(typeof(T));
    }

    /// <summary>
    /// Allocates sizeInBytes bytes starting on an align-byte boundary (align a power of two). The
    /// block really allocated starts before it; its address is kept just in front of the aligned
    /// start so Free can release it.
    /// </summary>
    public static IntPtr Allocate(int sizeInBytes, int align)
    {
        int mask = align - 1;
        IntPtr block = Marshal.AllocHGlobal(sizeInBytes + mask + IntPtr.Size);
        long aligned = (block.ToInt64() + IntPtr.Size + mask) & ~(long)mask;
        Marshal.WriteIntPtr(new IntPtr(aligned - IntPtr.Size), block);
        return new IntPtr(aligned);
    }

    /// <summary>
    /// Releases a block from Allocate; zero is ignored.
    /// </summary>
    public static void Free(IntPtr alignedBuffer)
    {
        if (alignedBuffer == IntPtr.Zero)
        {
            return;
        }
        Marshal.FreeHGlobal(Marshal.ReadIntPtr(new IntPtr(alignedBuffer.ToInt64() - IntPtr.Size)));
    }

    public static bool IsAligned(IntPtr pointer, int align)
    {
        return (pointer.ToInt64() & (align - 1)) == 0;
    }

    /// <summary>
    /// Copies count elements from unmanaged memory at source into data, starting at data[offset].
    /// </summary>
    public static void Copy<T>(IntPtr source, T[] data, int offset, int count)
    {
        GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
        try
        {
            int size = SizeOf<T>();
            CopyBytes(source, new IntPtr(handle.AddrOfPinnedObject().ToInt64() + (long)offset * size), (long)count * size);
        }
        finally
        {
            handle.Free();
        }
    }

    /// <summary>
    /// Copies count elements of data, starting at data[offset], to unmanaged memory at destination.
    /// </summary>
    public static void Write<T>(IntPtr destination, T[] data, int offset, int count)
    {
        GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
        try
        {
            int size = SizeOf<T>();
            CopyBytes(new IntPtr(handle.AddrOfPinnedObject().ToInt64() + (long)offset * size), destination, (long)count * size);
        }
        finally
        {
            handle.Free();
        }
    }

    private static unsafe void CopyBytes(IntPtr source, IntPtr destination, long byteCount)
    {
        Buffer.MemoryCopy(source.ToPointer(), destination.ToPointer(), byteCount, byteCount);
    }

    public static bool[] ToBooleanArray(NativeBool[] values)
    {
        bool[] result = new bool[values.Length];
        for (int i = 0; i < values.Length; i++)
        {
            result[i] = values[i];
        }
        return result;
    }

    /// <summary>
    /// The text as a zero-terminated ANSI string in unmanaged memory (Marshal.FreeHGlobal frees it).
    /// </summary>
    public static IntPtr ToAnsiPointer(string text)
    {
        return Marshal.StringToHGlobalAnsi(text);
    }

    public static byte[] ReadAll(Stream stream)
    {
        using (MemoryStream memory = new MemoryStream())
        {
            stream.CopyTo(memory);
            return memory.ToArray();
        }
    }

    [DllImport("kernel32.dll", SetLastError = true)]
    public static extern bool CloseHandle(IntPtr handle);
}
