/*
 * Runs Execute on a background STA thread named after ToString(). StartAndWait blocks until the
 * run ends. The event is set in the finally block, so it is signalled after success, after a
 * failure, and after a rethrow.
 */
using System;
using System.Threading;

internal abstract class ThreadedWorker
{
	private bool throwOnFailure;

	protected abstract void Execute();

	private ManualResetEvent completed = new ManualResetEvent(initialState: false);

	protected ThreadedWorker()
	{
	}

	public void Start()
	{
		Thread thread = new Thread(Run);
		thread.SetApartmentState(ApartmentState.STA);
		thread.IsBackground = true;
		thread.Name = ToString();
		thread.Start();
	}

	public void StartAndWait()
	{
		// Resetting first keeps a Set from an earlier run from releasing the wait at once.
		completed.Reset();
		Start();
		completed.WaitOne();
	}

	private void Run()
	{
		try
		{
			Execute();
		}
		catch (Exception ex)
		{
			// When throwOnFailure is set, the exception is rethrown on the worker thread and is
			// not caught there. Otherwise Execute is retried once after one second. If the retry
			// also fails, the first exception is shown.
			if (throwOnFailure)
			{
				throw;
			}
			try
			{
				Thread.Sleep(1000);
				Execute();
			}
			catch
			{
				MessageDialog.ShowError(ex);
			}
		}
		finally
		{
			completed.Set();
		}
	}

	public bool IsThrowOnFailure()
	{
		return throwOnFailure;
	}

	public void SetThrowOnFailure(bool value)
	{
		throwOnFailure = value;
	}
}
