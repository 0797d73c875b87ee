using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]
internal sealed class ProviderHandle : HandleBase<Attachment>
{
    /// <summary>
    /// Creates a new instance of the ProviderHandle class with the specified interop pointer.
    /// </summary>
    /// <param name="pUnknwn">
    /// A pointer to the native object.
    /// </param>
    public ProviderHandle(IntPtr pUnknwn) : base(pUnknwn) { }

    /// <summary>
    /// Defines an explicit conversion of an interop pointer to a ProviderHandle object.
    /// </summary>
    public static explicit operator ProviderHandle(IntPtr ptr)
    {
        // A zero pointer converts to null, so a null result means no native object was given.
        return ptr == IntPtr.Zero ? null : new ProviderHandle(ptr);
    }
}
