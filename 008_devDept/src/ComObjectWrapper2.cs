/*
 * Wraps a native COM pointer and ties it to a DocumentHandle. GetDocument caches that handle in a
 * field. A wrapper built from an owner and a document already has the handle cached, so no native
 * call is made. A wrapper built from a raw pointer fetches the handle on the first GetDocument
 * call and reuses it afterwards.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

[Guid("EFC5557E-6265-4613-8A94-43857889EB36")]
internal sealed partial class ComObjectWrapper2 : SharpDX.ComObject
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private DocumentHandle document;

    public ComObjectWrapper2(IntPtr pointer) : base(pointer)
    {
    }

    /// <summary>
    /// The owner's fpd call receives the document's aede value and this wrapper before the document
    /// is stored. A later GetDocument then returns the stored document without touching native
    /// code.
    /// </summary>
    public ComObjectWrapper2(DocumentHandle3 owner, DocumentHandle document)
    {
        owner.fpd(document.aede(), this);
        this.document = document;
    }

    /// <summary>
    /// The explicit conversion turns IntPtr.Zero into null instead of a wrapper around a null
    /// pointer.
    /// </summary>
    public static explicit operator ComObjectWrapper2(IntPtr pointer)
    {
        if (pointer != IntPtr.Zero)
        {
            return new ComObjectWrapper2(pointer);
        }
        return null;
    }

    public DocumentHandle3 GetNativeObject()
    {
        DocumentHandle3 nativeObject;
        lio(out nativeObject);
        return nativeObject;
    }

    public DocumentHandle GetDocument()
    {
        if (document != null)
        {
            return document;
        }
        // The first lip call passes a null buffer and only fills size. A blob of that size is then
        // allocated, and the second lip call writes into the blob's memory. The result is cached,
        // so this path runs once per wrapper.
        int size = 0;
        lip(IntPtr.Zero, ref size);
        SharpDX.Direct3D.Blob buffer;
        NativeBridge.lzf(size, out buffer);
        lip(buffer.nfo(), ref size);
        document = new DocumentHandle(buffer);
        return document;
    }
}
