/*
 * Holds bytes inside a SecureString, one char per byte, with each char encoded as the byte value
 * plus one. Each read copies the whole string to unmanaged memory, takes one char, then zeroes and
 * frees the copy. The BufferBase members map onto these methods: position is the length, commit
 * clears, and slice returns a new empty buffer.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

internal sealed class SecureCharBuffer : BufferBase, IDisposable
{
    #region Fields
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private SecureString storage = new SecureString();
    #endregion

    #region Constructors and Destructors

    public SecureCharBuffer()
    {
    }
    #endregion

    #region Public Methods and Operators
    [SpecialName]
    public int Length()
    {
        return this.storage.Length;
    }
    /// <summary>
    /// Returns a new empty buffer, not a copy of the stored chars.
    /// </summary>
    public BufferBase Clone()
    {
        return new SecureCharBuffer();
    }
    public void GetByte(int index, out byte value)
    {
        // Valid indexes run from 0 to Length()-1.
        if (index < 0 || index >= this.Length())
        {
            throw new ArgumentOutOfRangeException();
        }

        IntPtr pointer = IntPtr.Zero;
        char character = '\0';
        try
        {
            pointer = Marshal.SecureStringToGlobalAllocUnicode(this.storage);

            // Unicode chars are two bytes wide, so index i starts at byte offset 2*i.
            character = (char)Marshal.ReadInt16(pointer, index * 2);

            value = DecodeChar(character, index);
        }
        finally
        {
            // Runs even if reading throws, so the local char is wiped and the unmanaged copy is
            // zeroed and freed.
            SharedScratch.WipeChar(ref character);
            if (pointer != IntPtr.Zero)
            {
                Marshal.ZeroFreeGlobalAllocUnicode(pointer);
            }
        }
    }

    public void SetByte(int index, ref byte value)
    {
        // Writing past the end pads the gap. With length 2 and index 4, encoded zeros are appended
        // at 2 and 3, then the value at 4.
        int i = this.storage.Length;

        while (true)
        {
            if (i > index)
            {
                this.storage.SetAt(index, EncodeChar(value, index));

                return;
            }

            if (i == index)
            {
                this.storage.AppendChar(EncodeChar(value, i));

                return;
            }

            this.storage.AppendChar(EncodeChar(0, i));

            i++;
        }
    }
    #endregion

    #region Methods
    private static char EncodeChar(byte value, int position)
    {
        // A zero byte becomes char 1, never '\0'; the position argument is unused.
        return (char)(value + 1);
    }

    private static byte DecodeChar(char character, int position)
    {
        return (byte)(character - 1);
    }
    #endregion

    #region Public Methods and Operators
    public void Clear()
    {
        this.storage.Clear();
    }

    int BufferBase.GetPosition() { return Length(); }

    void BufferBase.ReadByteAt(int a, out byte b) { GetByte(a, out b); }

    void BufferBase.WriteByteAt(int a, ref byte b) { SetByte(a, ref b); }

    void BufferBase.Commit() { Clear(); }

    BufferBase BufferBase.Slice() { return Clone(); }

    public void Dispose()
    {
        this.storage.Dispose();
        // After Dispose the field is null, so any later call fails with NullReferenceException.
        this.storage = null;
    }
    #endregion
}
