/*
 * Wraps a native COM object and forwards calls to NativeBridge or to inherited native methods. The
 * paired methods differ only in the argument array: the plain form passes null, and the
 * WithArguments form passes the Color4Bytes array. The property getters wrap the bridge's result
 * in a BufferView.
 */
using System;
using System.Runtime.InteropServices;

[Guid("580CA87E-1D3C-4d54-991D-B7D3E3C298CE")]
internal partial class NativeHandleWrapper2 : NativeComBase
{
    // constructor required for marshalling
    public NativeHandleWrapper2(IntPtr pNativeObject)
        : base(pNativeObject)
    {

    }

    public void Invoke(int first, ImageFormat2 format)
    {
        // Argument order differs from the public signature: the wrapper comes first, then null
        // where the argument array goes, then the number and format.
        NativeBridge.mhh(this, null, first, format);
    }

    public void InvokeWithArguments(int first, ImageFormat2 format, params Color4Bytes[] arguments)
    {
        NativeBridge.mhh(this, arguments, first, format);
    }

    public static void SetProperty(NativeHandleWrapper2 into, string methodName, MethodDescriptor descriptor)
    {
        // The method name comes first, the descriptor second and the target object third.
        NativeBridge.mgx(methodName, descriptor, into, null);
    }

    public static void SetPropertyWithArguments(NativeHandleWrapper2 into, string methodName, MethodDescriptor descriptor, params Color4Bytes[] arguments)
    {
        NativeBridge.mgx(methodName, descriptor, into, arguments);
    }

    public static BufferView GetProperty(NativeHandleWrapper2 into, MethodDescriptor descriptor)
    {
        return new BufferView(NativeBridge.mhl(descriptor, into, null));
    }

    public static BufferView GetPropertyWithArguments(NativeHandleWrapper2 into, MethodDescriptor descriptor, params Color4Bytes[] arguments)
    {
        return new BufferView(NativeBridge.mhl(descriptor, into, arguments));
    }

    public int GetState()
    {
        return lpi();
    }

    public void SetState(int value)
    {
        lph(value);
    }

    public static explicit operator NativeHandleWrapper2(IntPtr ptr)
    {
        // Zero maps to null; any other pointer is wrapped.
        return ptr == IntPtr.Zero ? null : new NativeHandleWrapper2(ptr);
    }

    public int GetLength()
    {
        return lpj();
    }

    public NativeVariant GetValue()
    {
        return lpl();
    }

    public void SetValue(NativeVariant value)
    {
        lpk(value);
    }
}
