/*
 * Two helpers for native-context and threading work. An ApartmentScope captures the current native
 * context when it is built and makes that context current again on Dispose, which suits a using
 * block. Both steps happen only while NativeMethods2.IsLoaded. RunOnSta runs a delegate on a new
 * STA thread, blocks until that thread ends, and rethrows on the caller's thread any exception the
 * delegate raised.
 */
using System;
using System.Windows.Forms;
using devDept.Eyeshot;


/// <summary>
/// Saves the current native context and restores it when disposed.
/// </summary>
internal sealed class ApartmentScope : IDisposable
{
	/// <summary>
	/// Remains IntPtr.Zero when the native library wasn't loaded at construction.
	/// </summary>
	private IntPtr savedcontext;

	public ApartmentScope()
	{
		savedcontext = IntPtr.Zero;
		if (NativeMethods2.IsLoaded)
		{
			SaveRCInformation();
		}
	}

	public void Dispose()
	{
		if (NativeMethods2.IsLoaded)
		{
			RestoreRCInformation();
		}
	}

	private void SaveRCInformation()
	{
		NativeMethods2.GetCurrentContext(ref savedcontext);
	}

	private void RestoreRCInformation()
	{
        NativeMethods2.MakeCurrent(savedcontext);
	}

    public static void RunOnSta(MethodInvoker call)
    {
        ThreadInvokeState holder = new ThreadInvokeState();
        holder.Invoker = call;
        holder.Error = null;
        System.Threading.Thread thread = new System.Threading.Thread(holder.Run);
        thread.SetApartmentState(System.Threading.ApartmentState.STA);
        thread.Start();
        // Join blocks the caller, so Error is read only after the worker thread has finished
        // writing it.
        thread.Join();
        if (holder.Error != null)
        {
            throw holder.Error;
        }
    }

    private sealed class ThreadInvokeState
    {
        public MethodInvoker Invoker;
        public Exception Error;

        internal void Run()
        {
            try
            {
                Invoker();
            }
            catch (Exception ex)
            {
                // The exception is stored rather than rethrown because it would otherwise end the
                // worker thread instead of reaching RunOnSta's caller.
                Error = ex;
            }
        }
    }
}
