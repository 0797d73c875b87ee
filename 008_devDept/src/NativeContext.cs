using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

[Guid("a04bfb29-08ef-43d6-a49c-a9bdbdcbe686")]
internal partial class NativeContext : Session
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected internal DisposableResource2 handle;

    public NativeContext(IntPtr pointer) : base(pointer)
    {
    }

    public ComHandleBasic CreateTypedHandle<T>(ObjectDescriptor descriptor, FeatureLevel[] featureLevels, out FeatureLevel featureLevel) where T : ComObject
    {
        ComHandleBasic result = new ComHandleBasic(IntPtr.Zero);
        // The array length is passed as the count; the wrapper starts with a zero pointer and is
        // filled by the native call.
        CreateTypedHandle(descriptor, featureLevels, featureLevels.Length, 7, StringMarshaller.GetTypeGuid(typeof(T)), out featureLevel, result);
        return result;
    }

    protected override void Dispose(bool disposing)
    {
        // The handle is cleared after disposal, so a later GetOrCreateHandle queries a fresh one;
        // the base is disposed last.
        if (disposing && handle != null)
        {
            handle.Dispose();
            handle = null;
        }
        base.Dispose(disposing);
    }

    public static explicit operator NativeContext(IntPtr pointer)
    {
        // A zero pointer maps to null instead of to a wrapper around nothing.
        if (!(pointer == IntPtr.Zero))
        {
            return new NativeContext(pointer);
        }
        return null;
    }

    public DisposableResource2 GetOrCreateHandle()
    {
        if (handle == null)
        {
            QueryHandle(out handle);
        }
        return handle;
    }
}
