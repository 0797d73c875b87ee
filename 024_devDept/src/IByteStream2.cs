/*
 * A disposable byte source offering reads, peeks, position queries and optional seeking.
 */
using System;

internal interface IByteStream2 : IDisposable
{
    long GetLength();

    bool CanRead();

    byte ReadByte();

    long GetPosition();

    byte? PeekByte();

    bool CanSeek();

    void SetPosition(long position);

    int ReadBlock(byte[] buffer, int? count);
}
