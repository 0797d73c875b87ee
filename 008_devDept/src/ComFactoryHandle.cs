using System;
using System.Runtime.InteropServices;

[Guid("1bc6ea02-ef36-464f-bf0c-21ca39e5168a")]
internal sealed partial class ComFactoryHandle : ComHandleBase3
{
    /// <summary>
    /// Chains through the zero-pointer constructor first, then stores the factory that DXGI creates
    /// for this class's interface id.
    /// </summary>
    public ComFactoryHandle() : this(IntPtr.Zero)
    {
        IntPtr pointer;
        DxgiNative.CreateFactory(StringMarshaller.GetTypeGuid(GetType()), out pointer);
        SetNativePointer(pointer);
    }

    public ComFactoryHandle(IntPtr pointer) : base(pointer)
    {
    }

    public NativeCollection2 CreateChild()
    {
        IntPtr pointer;
        // The returned pointer is wrapped as it is, without a zero check.
        CreateChildPointer(StringMarshaller.GetTypeGuid(typeof(NativeCollection2)), out pointer);
        return new NativeCollection2(pointer);
    }

    public static explicit operator ComFactoryHandle(IntPtr pointer)
    {
        // A zero pointer maps to null rather than to an empty wrapper.
        if (!(pointer == IntPtr.Zero))
        {
            return new ComFactoryHandle(pointer);
        }
        return null;
    }
}
