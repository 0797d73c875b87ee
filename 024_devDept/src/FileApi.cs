/*
 * Wraps kernel32 file functions through P/Invoke and builds a few helpers on them. The existence
 * check and the last-write-time lookup both query GetFileAttributesExW with info level 0.
 * Whole-file reads open the path through SafeFileStream as existing and read-only, with shared
 * read access by default. FileTime joins two 32-bit halves into a UTC DateTime that
 * GetLastWriteTime then converts to local time.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using System.Diagnostics;
using System.Security.Cryptography;

internal static class FileApi
{
    [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
    internal static extern bool ReadFile(IntPtr hFile, IntPtr lpBuffer, Int32 nNumberOfBytesToRead,
        out Int32 lpNumberOfBytesRead, IntPtr lpOverlapped);

    [DllImport("kernel32.dll", SetLastError = true)]
    internal static extern bool FlushFileBuffers(IntPtr hFile);

    [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
    internal static extern bool WriteFile(IntPtr hFile, IntPtr lpBuffer, Int32 nNumberOfBytesToWrite,
        out Int32 lpNumberOfBytesWritten, IntPtr lpOverlapped);

    [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
    internal static extern bool SetFilePointerEx(IntPtr hFile, Int64 liDistanceToMove,
        out Int64 lpNewFilePointer, SeekOrigin dwMoveMethod);

    [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
    internal static extern bool SetEndOfFile(IntPtr hFile);

    [StructLayout(LayoutKind.Sequential)]
    internal struct FileTime
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] public UInt32 LowDateTime;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] public UInt32 HighDateTime;

        public DateTime ToDateTime()
        {
            // The high half is cast to Int64 before shifting, because a shift on UInt32 uses only
            // five bits of the count, so << 32 would not move it at all. For example, High=1 and
            // Low=5 give 4294967301 ticks of 100 ns.
            return DateTime.FromFileTimeUtc(((Int64)this.HighDateTime) << 32 | this.LowDateTime);
        }
    }

    /// <summary>
    /// Field order must match what GetFileAttributesExW writes for info level 0, which puts the
    /// high size half before the low one.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct FileAttributeData
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] public UInt32 FileAttributes;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] public FileTime CreationTime;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] public FileTime LastAccessTime;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] public FileTime LastWriteTime;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] public UInt32 FileSizeHigh;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] public UInt32 FileSizeLow;
    }

    [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
    internal static extern bool GetFileAttributesExW(String lpFileName, Int32 fInfoLevelId,
        out FileAttributeData lpFileInformation);

    [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
    internal static extern IntPtr CreateFile(String lpFileName, FileDesiredAccess dwDesiredAccess,
        FileShareMode dwShareMode, IntPtr lpSecurityAttributes, FileCreationDisposition dwCreationDisposition,
        FileFlagsAndAttributes dwFlagsAndAttributes, IntPtr hTemplateFile);

    [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
    internal static extern bool GetFileSizeEx(IntPtr hFile, out Int64 lpFileSize);

    public static Boolean FileExists(String path)
    {
        try
        {
            FileAttributeData data;
            // Info level 0 is the standard attribute level; any failure, whether the file is
            // missing or access is denied, gives false.
            if (GetFileAttributesExW(path, 0, out data))
                return true;
        }
        catch
        {
            // Something unexpected. Be robust and don't propogate the failure...
        }
        return false;
    }

    public static Byte[] ReadAllBytes(String path)
    {
        Int32 numRead;
        Int32 index;
        using (SafeFileStream file = new SafeFileStream(path, FileCreationDisposition.OpenExisting, FileDesiredAccess.GenericRead, FileShareMode.Read))
        {
            index = 0;
            Int64 length = file.Length;
            // The byte array and the Read count are Int32, so a file over 2 GB cannot be returned
            // whole.
            if (length > Int32.MaxValue)
                throw new IOException(StringTable.GetString(873898717));
            Int32 countToRead = (Int32)length;
            Byte[] bytes = new Byte[countToRead];
            // Read may return fewer bytes than asked, so it loops until the buffer is full. A zero
            // return before that means the file shrank after Length was read.
            while (countToRead > 0)
            {
                numRead = file.Read(bytes, index, countToRead);
                if (numRead == 0)
                    throw new EndOfStreamException();
                index += numRead;
                countToRead -= numRead;
            }
            return bytes;
        }
    }

    public static String ReadAllText(String path)
    {
        return FileApi.ReadAllText(path, Encoding.UTF8, FileShareMode.Read);
    }

    public static String ReadAllText(String path, Encoding encoding, FileShareMode share)
    {
        using (SafeFileStream file = new SafeFileStream(path, FileCreationDisposition.OpenExisting, FileDesiredAccess.GenericRead, share))
        {
            // The true argument lets a byte order mark override the given encoding. 1024 is the
            // reader's buffer size.
            using (StreamReader reader = new StreamReader(file, encoding, true, 1024))
            {
                return reader.ReadToEnd();
            }
        }
    }

    public static DateTime GetLastWriteTime(String path)
    {
        FileApi.FileAttributeData data;
        if (FileApi.GetFileAttributesExW(path, 0, out data))
        {
            // On failure it returns a zero-tick DateTime instead of throwing, so callers must
            // treat that value as "unknown".
            return data.LastWriteTime.ToDateTime().ToLocalTime();
        }
        else
            return new DateTime(0);
    }
}
