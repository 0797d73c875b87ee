using System;
using System.Runtime.InteropServices;
using StructLayoutAttribute = System.Runtime.InteropServices.StructLayoutAttribute;

internal static class ComInterop
{
    private static readonly QueryInterfaceDelegate? queryInterface = null;

    /// <summary>
    /// Asks the native debug entry point for the interface of T (its Guid attribute); false when
    /// there is no entry point, the call fails or it hands back no pointer.
    /// </summary>
    public static bool TryCreateInstance<T>(out IntPtr pointer) where T : class
    {
        pointer = IntPtr.Zero;
        if (queryInterface == null)
        {
            return false;
        }
        Guid guid = typeof(T).GUID;
        SharpDX.Result result = queryInterface(ref guid, out pointer);
        return result.Success && pointer != IntPtr.Zero;
    }

    /// <summary>
    /// Winapi selects the platform's default unmanaged calling convention.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Winapi)]
    delegate SharpDX.Result QueryInterfaceDelegate(ref Guid guid, out IntPtr pTarget);
}
