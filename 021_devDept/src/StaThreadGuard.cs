/*
 * Opens a native handle on construction and closes it on Dispose, each only when
 * NativeMethods.IsSupported. RunOnStaThread runs a delegate on a new STA thread and blocks until
 * it ends.
 */
using System;
using System.Threading;
using System.Windows.Forms;

internal sealed class StaThreadGuard : IDisposable
{
	private IntPtr handle;

	public StaThreadGuard()
	{
		this.handle = IntPtr.Zero;
		if (NativeMethods.IsSupported)
		{
			this.Open();
		}
	}

	public void Dispose()
	{
		if (NativeMethods.IsSupported)
		{
			this.Close();
		}
	}

	private void Open()
	{
		NativeMethods.OpenHandle(ref this.handle);
	}

	private void Close()
	{
		NativeMethods.CloseHandle(this.handle);
	}

	public static void RunOnStaThread(MethodInvoker del)
	{
		MethodInvoker invoker = del;
		Exception error = null;
		Thread thread = new Thread(delegate()
		{
			try
			{
				invoker();
			}
			catch (Exception ex)
			{
				error = ex;
			}
		});
		thread.SetApartmentState(ApartmentState.STA);
		thread.Start();
		thread.Join();
		if (error != null)
		{
			// Rethrows the worker's exception on the calling thread.
			throw error;
		}
	}
}
