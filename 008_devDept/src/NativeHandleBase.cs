/*
 * COM-style wrapper that stores a string as a property under Identifiers.ClassId, turning the
 * string into native memory through StringMarshaller. It can wrap a raw pointer, and a zero
 * pointer converts to null.
 */
using System;
using System.Runtime.InteropServices;

[Guid("3d3e0379-f9de-4d58-bb6c-18d62992f1a6")]
internal class NativeHandleBase : NativeObject
{
    public NativeHandleBase(IntPtr pointer) : base(pointer)
    {
    }
    public void SetStringValue(string format)
    {
        // Null and empty strings both clear the value with length 0 and a zero pointer.
        if (string.IsNullOrEmpty(format))
        {
            SetProperty(Identifiers.ClassId, 0, IntPtr.Zero);
            return;
        }
        IntPtr labelPointer = StringMarshaller.ToNativeString(format);
        // The length passed is the number of UTF-16 chars in format.
        SetProperty(Identifiers.ClassId, format.Length, labelPointer);
    }
    public static explicit operator NativeHandleBase(IntPtr pointer)
    {
        if (pointer != IntPtr.Zero)
        {
            return new NativeHandleBase(pointer);
        }
        return null;
    }
}
