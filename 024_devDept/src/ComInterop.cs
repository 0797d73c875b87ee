using System;
using System.Runtime.InteropServices;
using StructLayoutAttribute = System.Runtime.InteropServices.StructLayoutAttribute;

internal static class ComInterop
{
    private static readonly QueryInterfaceDelegate? queryInterface = null;

    /// <summary>
    /// Winapi selects the platform's default unmanaged calling convention.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Winapi)]
    delegate ComInterface2 QueryInterfaceDelegate(ref Guid guid, out IntPtr pTarget);
}
