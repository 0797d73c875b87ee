using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

/// <summary>
/// Stream over a Win32 file handle opened with CreateFile. position is tracked in a field alongside
/// the OS file pointer, and data moves through native memory in ReadBuffer and WriteBuffer.
/// </summary>
internal sealed class NativeFileStream : System.IO.Stream
{
    [System.Diagnostics.DebuggerBrowsable(
            System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool canRead;

    [System.Diagnostics.DebuggerBrowsable(
            System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool canWrite;

    [System.Diagnostics.DebuggerBrowsable(
            System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool canSeek;

    [System.Diagnostics.DebuggerBrowsable(
            System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.IntPtr handle;

    [System.Diagnostics.DebuggerBrowsable(
            System.Diagnostics.DebuggerBrowsableState.Never)]
    private long position;

    public NativeFileStream(string path, le mode, bus access, bsm share = bsm.Read)
    {
        handle = NativeFile.CreateFile(
                path,
                access,
                share,
                System.IntPtr.Zero,
                mode,
                bjo.None,
                System.IntPtr.Zero);
        // CreateFile signals failure with the invalid-handle value -1, not with zero. The error
        // code is read straight away, before any other call can overwrite it.
        if (handle == new System.IntPtr(-1))
        {
            var error = GetLastError();
            // Win32 error 2 is "file not found" and gets its own exception type. Every other code
            // becomes an IOException wrapping the exception built from that code.
            if (error == 2)
            {
                throw new System.IO.FileNotFoundException(
                        ResourceStrings.GetString(984716654),
                        path);
            }

            var execptionInner =
                    ResourceOwner
                            .adpi(error);
            throw new System.IO.IOException(
                    string.Format(
                            System.Globalization.CultureInfo.InvariantCulture,
                            ResourceStrings.GetString(984716560),
                            path),
                    execptionInner.adpd());
        }

        canRead = (access & bus.GenericRead) != 0;
        canWrite = (access & bus.GenericWrite) != 0;
        // Seeking is reported as available for any handle CreateFile returns, whatever kind of
        // file it names.
        canSeek = true;
    }

    public System.IntPtr GetHandle()
    {
        return handle;
    }

    private static int GetLastError()
    {
        return System.Runtime.InteropServices.Marshal.GetLastWin32Error();
    }

    public override void Flush()
    {
        if (!NativeFile.FlushFileBuffers(handle))
        {
            throw new System.IO.IOException(
                    ResourceStrings.GetString(984716598),
                    GetLastError());
        }
    }

    public override long Seek(long offset, System.IO.SeekOrigin origin)
    {
        if (!NativeFile.SetFilePointerEx(handle, offset, out var pos, origin))
        {
            throw new System.IO.IOException(
                    ResourceStrings.GetString(984716757),
                    GetLastError());
        }

        position = pos;
        return position;
    }

    public override void SetLength(long value)
    {
        // SetFilePointerEx moves the OS file pointer without updating position, so the old
        // position is restored further down.
        if (!NativeFile.SetFilePointerEx(handle, value, out _, System.IO.SeekOrigin.Begin))
        {
            throw new System.IO.IOException(
                    ResourceStrings.GetString(984716757),
                    GetLastError());
        }

        if (!NativeFile.SetEndOfFile(handle))
        {
            throw new System.IO.IOException(
                    ResourceStrings.GetString(984716787),
                    GetLastError());
        }

        // A position inside the new length is kept; otherwise the stream ends up at the new end.
        // With position 100, SetLength(50) leaves it at 50 and SetLength(200) leaves it at 100.
        if (position < value)
        {
            Seek(position, System.IO.SeekOrigin.Begin);
        }
        else
        {
            Seek(0, System.IO.SeekOrigin.End);
        }
    }

    public unsafe int ReadBuffer(System.IntPtr buffer, int offset, int count)
    {
        if (buffer == System.IntPtr.Zero)
        {
            throw new System.ArgumentNullException(ResourceStrings.GetString(984716673));
        }

        // offset is a byte offset added to the pointer without a check. The caller must keep
        // offset + count inside the native block.
        var ptr = (void*)((byte*)(void*)buffer + offset);

        if (!NativeFile.ReadFile(handle, new System.IntPtr(ptr), count, out var bytesRead, System.IntPtr.Zero))
        {
            throw new System.IO.IOException(
                    ResourceStrings.GetString(984716730),
                    GetLastError());
        }

        // position advances by the bytes actually read, which can be fewer than count. A
        // successful read of 0 bytes means end of file.
        position = position + bytesRead;
        return bytesRead;
    }

    public unsafe void WriteBuffer(System.IntPtr buffer, int offset, int count)
    {
        if (buffer == System.IntPtr.Zero)
        {
            throw new System.ArgumentNullException(ResourceStrings.GetString(984716876));
        }

        var ptr = (void*)((byte*)(void*)buffer + offset);

        if (!NativeFile.WriteFile(handle, new System.IntPtr(ptr), count, out var bytesWritten, System.IntPtr.Zero))
        {
            throw new System.IO.IOException(
                    ResourceStrings.GetString(984716865),
                    GetLastError());
        }

        // position advances by the bytes the OS reports as written.
        position = position + bytesWritten;
    }

    public override bool CanRead => canRead;

    public override bool CanSeek => canSeek;

    public override bool CanWrite => canWrite;

    public override long Length
    {
        get
        {
            // Asked of the OS on every access, not cached.
            if (!NativeFile.GetFileSizeEx(handle, out var length))
            {
                throw new System.IO.IOException(
                        ResourceStrings.GetString(984716903),
                        GetLastError());
            }

            return length;
        }
    }

    public override long Position
    {
        get => position;
        set
        {
            // Seek already stores the OS result in position; the assignment after it repeats that
            // value.
            Seek(value, System.IO.SeekOrigin.Begin);
            position = value;
        }
    }

    protected override void Dispose(bool disposing)
    {
        // The handle is zeroed after closing, so later calls see IntPtr.Zero rather than the
        // closed value.
        StringMarshaller.abty(handle);
        handle = System.IntPtr.Zero;
        base.Dispose(disposing);
    }
}
