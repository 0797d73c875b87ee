/// <summary>
/// Reads the bytes of a document one at a time, forwards, with a position that can be moved.
/// </summary>
internal interface ByteReader
{
    /// <summary>The count of bytes read so far.</summary>
    long GetPosition();

    /// <summary>Moves to the next byte; false at the end.</summary>
    bool Advance();

    /// <summary>The byte last moved to.</summary>
    byte GetCurrentByte();

    long GetLength();

    /// <summary>The byte after the current one, or null at the end.</summary>
    byte? PeekNext();

    bool IsAtEnd();

    /// <summary>Moves so that the next byte read is the one at the position.</summary>
    void Seek(long position);

    /// <summary>Copies up to count bytes (all the buffer holds when null) and returns how many were copied.</summary>
    int ReadInto(byte[] buffer, int? count = null);
}
