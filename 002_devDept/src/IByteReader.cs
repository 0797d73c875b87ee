/*
 * Disposable byte source read by index that can be counted, rewound and cloned.
 */
using System;

internal interface IByteReader : IDisposable
{
	int GetCount();
	void TryReadByte(int i, out byte b);
	void ReadByteInto(int i, ref byte b);
	void Rewind();
	IByteReader Clone();
}
