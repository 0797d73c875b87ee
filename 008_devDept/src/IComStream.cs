/*
 * COM interface with a fixed Guid as its identity and ComStreamVTable as its proxy type. On top of
 * its base interfaces it adds seeking, resizing, copying, commit, range locking, opening and
 * cloning.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

[Guid("0000000c-0000-0000-C000-000000000046")]
[ProxyType(typeof(ComStreamVTable))]
internal interface IComStream : IEventSink, IComCallback, IDisposable
{
	long Seek(long offset, SeekOrigin origin);

	void SetLength(long length);

	long CopyTo(IComStream target, long count, out long bytesRead);

	void SetMode(kj mode);

	void Commit();

	void Lock(long offset, long count, bcz lockType);

	void Unlock(long offset, long count, bcz lockType);

	NativeEntry Open(btl flags);

	IComStream Clone();
}
