/*
 * Exposes the Windows GetCurrentThreadId call, which returns the calling thread's native
 * identifier.
 */
using System.Runtime.InteropServices;

internal sealed class KernelThreadNative
{
    [System.Runtime.InteropServices.DllImport("Kernel32")]
    public static extern uint GetCurrentThreadId();
}
