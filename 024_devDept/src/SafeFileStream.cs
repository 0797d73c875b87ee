/*
 * Implements Stream directly over a Win32 file handle opened with CreateFile. A failed native call
 * throws an IOException carrying the last Win32 error. The class keeps its own position counter,
 * updated by Seek and by each buffer read and write, so Position needs no native call, while
 * Length asks the OS on every read. Dispose closes the handle and zeroes the field.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;

internal sealed partial class SafeFileStream : Stream
{
    private bool canRead;

    private bool canWrite;

    private bool canSeek;

    private IntPtr handle;

    /// <summary>
    /// Cached file pointer. It stays correct only while all movement goes through this class's
    /// Seek, ReadBuffer and WriteBuffer.
    /// </summary>
    private long position;

    public SafeFileStream(string path, CreationDisposition disposition, FileAccess2 access, FileShareMode share = FileShareMode.Read)
    {
        handle = FileApi.CreateFile(path, access, share, IntPtr.Zero, disposition, FileFlags.None, IntPtr.Zero);
        // CreateFile reports failure with INVALID_HANDLE_VALUE, which is -1 rather than zero.
        if (handle == new IntPtr(-1))
        {
            var error = GetLastError();
            // Win32 error 2 (file not found) gets its own exception type; every other code becomes
            // an IOException whose HResult is derived from the Win32 error.
            if (error == 2)
            {
                throw new FileNotFoundException(StringTable.GetString(873898801), path);
            }
            ComInterface2 result = ComInterface2.FromWin32(error);
            throw new IOException(string.Format((IFormatProvider)CultureInfo.InvariantCulture, StringTable.GetString(873898799), new[] { path }), result.ToHResult());
        }
        canRead = (access & FileAccess2.GenericRead) != 0;
        canWrite = (access & FileAccess2.GenericWrite) != 0;
        // Seeking is always reported as supported, whatever access was requested.
        canSeek = true;
    }

    public IntPtr GetHandle()
    {
        return handle;
    }

    private static int GetLastError()
    {
        return Marshal.GetLastWin32Error();
    }

    public override void Flush()
    {
        if (!FileApi.FlushFileBuffers(handle))
        {
            throw new IOException(StringTable.GetString(873898761), GetLastError());
        }
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
        if (!FileApi.SetFilePointerEx(handle, offset, out var lpNewFilePointer, origin))
        {
            throw new IOException(StringTable.GetString(873898858), GetLastError());
        }
        position = lpNewFilePointer;
        return position;
    }

    public override void SetLength(long value)
    {
        // SetEndOfFile truncates or extends at the current native pointer, so the pointer is moved
        // to the new length first.
        if (!FileApi.SetFilePointerEx(handle, value, out var _, SeekOrigin.Begin))
        {
            throw new IOException(StringTable.GetString(873898858), GetLastError());
        }
        if (!FileApi.SetEndOfFile(handle))
        {
            throw new IOException(StringTable.GetString(873898828), GetLastError());
        }
        // Restores the cached position if it still lies inside the new length; otherwise the
        // pointer goes to the new end. For example, position 100 with a new length of 40 leaves
        // the stream at 40.
        if (position < value)
        {
            Seek(position, SeekOrigin.Begin);
        }
        else
        {
            Seek(0L, SeekOrigin.End);
        }
    }

    public int ReadBuffer(IntPtr buffer, int offset, int count)
    {
        if (buffer == IntPtr.Zero)
        {
            throw new ArgumentNullException(StringTable.GetString(873898910));
        }
        unsafe
        {
            // The offset is applied to the raw pointer, so the caller must ensure buffer plus
            // offset plus count stays within its memory.
            var ptr = (void*)((byte*)(void*)buffer + offset);
            if (!FileApi.ReadFile(handle, (IntPtr)ptr, count, out var lpNumberOfBytesRead, IntPtr.Zero))
            {
                throw new IOException(StringTable.GetString(873898885), GetLastError());
            }
            // Advances by the bytes actually read, which can be fewer than count; a return of 0
            // means nothing more was read.
            position = position + lpNumberOfBytesRead;
            return lpNumberOfBytesRead;
        }
    }

    public void WriteBuffer(IntPtr buffer, int offset, int count)
    {
        if (buffer == IntPtr.Zero)
        {
            throw new ArgumentNullException(StringTable.GetString(873898963));
        }
        unsafe
        {
            var ptr = (void*)((byte*)(void*)buffer + offset);
            if (!FileApi.WriteFile(handle, (IntPtr)ptr, count, out var lpNumberOfBytesWritten, IntPtr.Zero))
            {
                throw new IOException(StringTable.GetString(873898974), GetLastError());
            }
            // Advances by the bytes the OS reports as written.
            position = position + lpNumberOfBytesWritten;
        }
    }

    public override bool CanRead => canRead;

    public override bool CanSeek => canSeek;

    public override bool CanWrite => canWrite;

    public override long Length
    {
        get
        {
            if (!FileApi.GetFileSizeEx(handle, out var lpFileSize))
            {
                throw new IOException(StringTable.GetString(873898040), GetLastError());
            }
            return lpFileSize;
        }
    }

    public override long Position
    {
        get
        {
            return position;
        }
        set
        {
            // Seek already stores the new position; the assignment below sets the same value
            // again.
            Seek(value, SeekOrigin.Begin);
            position = value;
        }
    }

    protected override void Dispose(bool disposing)
    {
        // The handle is closed whether or not disposing is true, so the finalizer path releases it
        // too.
        NativeMemory.CloseHandle(handle);
        handle = IntPtr.Zero;
        base.Dispose(disposing);
    }
}
