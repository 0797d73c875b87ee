internal sealed class KernelNative {
	/// <summary>
	/// Returns the native thread id, which is not the same as ManagedThreadId.
	/// </summary>
	[System.Runtime.InteropServices.DllImport("Kernel32", EntryPoint = "GetCurrentThreadId")] public static extern uint GetCurrentThreadId();
	public KernelNative() {
	}
}
