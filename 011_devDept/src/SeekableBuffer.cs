/*
 * Copies a character array into a byte buffer, keeping the low 8 bits of each character, and reads
 * it sequentially through a cursor. Seek moves the cursor relative to the current position, the
 * start or the end, and each Read advances it by the number of bytes copied.
 */
#region Class SeekableBuffer

internal sealed class SeekableBuffer
{
    #region Properties
    private ulong max;
    private ulong idx;
    private byte[] p;
    #endregion

    #region Ctors

    public SeekableBuffer(char[] s /* data */, ulong _size)
    {
        max = _size;
        p = new byte[(int)_size];
        for (int i = 0; i < (int)_size; i++)
        {
            p[i] = (byte)s[i];
        }
    }
    #endregion

    #region Methods
    public ulong GetPosition() { return idx; }

    public bool Seek(ulong off, int whence)
    {
        if (whence == ReadKind.ModeOne /* cur */)
        {
            idx += off;
        }
        else if (whence == ReadKind.ModeNone /* set */)
        {
            idx = off;
        }
        else if (whence == ReadKind.ModeTwo /* end */)
        {
            // Seeking from the end sets the cursor to size minus the offset: with size 100,
            // Seek(30, ModeTwo) leaves it at 70.
            idx = max - off;
        }

        // A seek past max ends by moving to max and returning false.
        if (idx > max)
        {
            idx = max;
            return false;
        }

        return true;
    }

    public void Read(byte[] buf, ulong z)
    {
        ulong curr = idx;
        for (int i = 0; i < (int)z; i++)
        {
            buf[i] = p[curr + ((ulong)i)];
            idx++;
        }
    }
    #endregion
}

#endregion
