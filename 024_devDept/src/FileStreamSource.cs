/*
 * Opens the file named by originalFileName read-only, ignoring kind and originalStream, and
 * ReleaseStream closes the stream it is given. Dispose does nothing, and the inner disposable is
 * only stored and handed back.
 */
using System;

internal sealed class FileStreamSource : IContentStream, IDisposableChain, IDisposable
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    System.IDisposable inner;

    public FileStreamSource()
    {
    }
    public void Dispose()
    {
    }
    public System.IO.Stream OpenStream(ContentKind kind, string originalFileName, System.IO.Stream originalStream)
    {
        // FileMode.Open throws if the file does not exist.
        return new System.IO.FileStream(originalFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
    }
    public void ReleaseStream(System.IO.Stream stream)
    {
        stream.Close();
    }
    public System.IDisposable GetInner()
    {
        return inner;
    }
    public void SetInner(System.IDisposable value)
    {
        inner = value;
    }
}
