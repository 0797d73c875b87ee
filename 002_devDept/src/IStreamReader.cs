/*
 * Disposable byte reader with position, length, peek, seek and bulk reads.
 */
using System;

internal interface IStreamReader : IDisposable
{
	long GetPosition();
	bool CanSeek();
	byte ReadByte();
	long GetLength();
	byte? PeekByte();
	bool CanRead();
	void Seek(long position);
	int Read(byte[] bytes, int? length);
}
