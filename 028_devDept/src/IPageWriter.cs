/*
 * Writes pages from a read context while also acting as a cursor, a record set and a disposable.
 */
using System;

internal interface IPageWriter : IStreamCursor, IRecordSet, IDisposable
{
    PageData BeginWrite(IReadContext context);
    void Write(IReadContext context, IKey key);
}
