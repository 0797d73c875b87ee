using System;

internal interface IByteReader : IDisposable
{
    int GetIndex();

    /// <summary>
    /// The byte comes back through an out parameter, so the caller's variable is always assigned on
    /// a normal return.
    /// </summary>
    void PeekByte(int index, out byte value);

    /// <summary>
    /// The value is passed by ref, so the implementation can both read the caller's byte and write
    /// a new one back into it.
    /// </summary>
    void UpdateByte(int index, ref byte value);

    void Rewind();

    IByteReader Duplicate();
}
