/*
 * Exposes two managed callbacks as native function pointers. Native code calls a pointer with
 * result and input pointers plus a GCHandle value. The callback recovers the managed delegate from
 * that handle, writes its return value into the result, and turns any exception into a status
 * code, so no exception propagates into native code.
 */
using System;
using System.Runtime.InteropServices;

#nullable enable

internal static class NativeCallbacks2
{
    static unsafe NativeCallbacks2()
    {
        // The delegates are kept in static fields for the life of the process. A pointer from
        // GetFunctionPointerForDelegate stays valid only while its delegate is alive.
        ValueCallbackInstance = new ValueCallback(InvokeValue);
        ExpressionCallbackInstance = new ExpressionCallback(InvokeExpression);
        ValueCallbackPtr = Marshal.GetFunctionPointerForDelegate(ValueCallbackInstance);
        ExpressionCallbackPtr = Marshal.GetFunctionPointerForDelegate(ExpressionCallbackInstance);
    }

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private unsafe delegate ResourceOwner ExpressionCallback(FloatVector4* result, SharpDX.Mathematics.Interop.RawVector3* first, SharpDX.Mathematics.Interop.RawVector3* second, IntPtr handle);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private unsafe delegate ResourceOwner ValueCallback(FloatVector4* result, Point2F* first, Point2F* second, IntPtr handle);

    private static unsafe ResourceOwner InvokeValue(FloatVector4* result, Point2F* first, Point2F* second, IntPtr handle)
    {
        System.Runtime.InteropServices.GCHandle gcHandle;
        ResourceOwner tempResult;
        try
        {
            // The handle must come from a GCHandle whose target is a ValueFunc. Any other target
            // makes the cast throw, which is reported as Failure.
            gcHandle = System.Runtime.InteropServices.GCHandle.FromIntPtr(handle);
            *result = ((ValueFunc)gcHandle.Target).Invoke(*first, *second);
        }
        catch (InvalidStateException e)
        {
            // An InvalidStateException carries its own code, which is passed back after Normalize.
            tempResult = e.GetErrorCode();
            return tempResult.Normalize();
        }
        catch (Exception)
        {
            return ResourceOwner.Failure.ToResult();
        }

        return ResourceOwner.Success.Normalize();
    }

    private static unsafe ResourceOwner InvokeExpression(FloatVector4* result, SharpDX.Mathematics.Interop.RawVector3* first, SharpDX.Mathematics.Interop.RawVector3* second, IntPtr handle)
    {
        System.Runtime.InteropServices.GCHandle gcHandle;
        ResourceOwner tempResult;
        try
        {
            // Same contract as InvokeValue, except the handle's target must be a CompareHandler
            // that takes 3D vectors.
            gcHandle = System.Runtime.InteropServices.GCHandle.FromIntPtr(handle);
            *result = ((CompareHandler)gcHandle.Target).Invoke(*first, *second);
        }
        catch (InvalidStateException e)
        {
            tempResult = e.GetErrorCode();
            return tempResult.Normalize();
        }
        catch (Exception)
        {
            return ResourceOwner.Failure.ToResult();
        }

        return ResourceOwner.Success.Normalize();
    }

    public static IntPtr ValueCallbackPtr;
    public static IntPtr ExpressionCallbackPtr;
    private static Delegate ExpressionCallbackInstance;
    private static Delegate ValueCallbackInstance;
}
