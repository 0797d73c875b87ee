/*
 * Wraps a native COM object, through SharpDX's ComObject, that holds a list of Direct3D blobs tied
 * to a document handle. The object can be wrapped from an existing pointer or created by the
 * document itself. The blobs are read back with a query-count-then-fill pair of calls.
 */
using System;
using System.Runtime.InteropServices;

[Guid("DD13C59C-36FA-4098-A8FB-C7ED39DC8546")]
internal sealed partial class ComBufferList : SharpDX.ComObject
{
    public ComBufferList(IntPtr handle) : base(handle)
    {
    }

    /// <summary>
    /// The document creates the native list from the buffers and attaches it to this instance.
    /// </summary>
    public ComBufferList(DocumentHandle3 document, SharpDX.Direct3D.Blob[] buffers)
    {
        document.CreateBufferList(buffers, this);
    }

    /// <summary>
    /// A zero pointer converts to null instead of to a wrapper around nothing.
    /// </summary>
    public static explicit operator ComBufferList(IntPtr a)
    {
        return (a == IntPtr.Zero ? null : new ComBufferList(a));
    }

    public DocumentHandle3 GetResult()
    {
        DocumentHandle3 result;
        this.GetResultCore(out result);
        return result;
    }

    /// <summary>
    /// The first call passes no array and only learns the count. The second call fills an array of
    /// that size. An empty list returns null rather than an empty array.
    /// </summary>
    public SharpDX.Direct3D.Blob[] GetBufferArray()
    {
        var count = 0;
        this.GetBuffersCore(null, ref count);
        if (count == 0)
        {
            return null;
        }
        var buffers = new SharpDX.Direct3D.Blob[count];
        this.GetBuffersCore(buffers, ref count);
        return buffers;
    }
}
