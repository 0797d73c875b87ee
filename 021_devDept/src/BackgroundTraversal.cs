/*
 * Runs one extraction of all world vertices of an Eyeshot environment on a background thread.
 * Start stores the environment in the static data field, makes a new cancellation source and
 * launches a thread that calls RunTraversal with its token. Cancel only signals that token.
 * Release cancels, joins the thread and clears all static state, including the singleton.
 * RunTraversal skips the work when data has already been cleared, and on exit it resets data to
 * null, so each Start drives at most one traversal.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Diagnostic;

/// <summary>
/// Class for extraction of entity vertices in a separate thread.
/// </summary>
internal sealed class BackgroundTraversal
{
	/// <summary>
	/// These fields are static, so every instance shares one worker, one environment and one
	/// cancellation source.
	/// </summary>
	static BackgroundTraversal _instance;
	static Thread workerThread;
	/// <summary>
	/// Environment of the current run. RunTraversal treats null as a request to skip, and it is
	/// cleared both when the traversal returns and by Release.
	/// </summary>
	static devDept.Eyeshot.Environment data;

	public BackgroundTraversal()
	{
	}

	public static object syncRoot = new object();
	static CancellationTokenSource ts = new CancellationTokenSource();

	/// <summary>
	/// Double-checked locking: the second null test inside the lock stops two threads from each
	/// creating an instance.
	/// </summary>
	public static BackgroundTraversal GetInstance()
	{
		if (_instance == null)
		{
			lock (syncRoot)
			{
				if (_instance == null)
				{
					_instance = new BackgroundTraversal();
				}
			}
		}
		return _instance;
	}

	internal static void RunTraversal(object modelObject, object state)
	{
		try
		{
			devDept.Eyeshot.Environment model = (devDept.Eyeshot.Environment)modelObject;

			// Release may have cleared data before this thread got to run, in which case there is
			// nothing to extract.
			if (data == null) // Release
				return;

			BlockReference blockReference = model.CreateOpenBlockReference();

			TraversalParams p = new TraversalParams(null, model);
			IList<Point3D> vertices;
			blockReference.GetAllVerticesParallel(p, state, out vertices);
		}
		catch (Exception ex)
		{
			Logger.Instance.Error("Loading background exception", ex.Message, null);
		}
		finally
		{
			// The state is the token passed by Start. A cancelled run clears the environment's
			// convex hulls, provided data is still set.
			if (state != null)
			{
				CancellationToken ct = (CancellationToken)state;
				if (ct.IsCancellationRequested && data != null)
					data.ClearConvexHulls(false);
			}

			Logger.Instance.Info("World vertex extraction thread returned");
			data = null;
		}
	}

	internal void Start(devDept.Eyeshot.Environment _data)
	{
		Logger.Instance.Info(string.Format("Starting DrawingThread with data == null => {0}", _data == null));

		// Only one worker runs at a time. A Start while the thread is alive is ignored, including
		// the environment it was given.
		if (IsRunning())
			return;

		Logger.Instance.Info(StringResolver.Lookup(965892094));

		// A cancelled source stays cancelled, so each run gets a new one and the old one is
		// disposed.
		if (ts != null)
		{
			Logger.Instance.Info("ts != null");
			ts.Dispose();
			ts = null;
		}

		ts = new CancellationTokenSource();

		data = _data;

		Logger.Instance.Info(string.Format("Started DrawingThread data == null => {0}", _data == null));

		// The lambda captures _data but reads the static ts when the thread actually starts.
		workerThread = new Thread(() =>
		{
			if (ts != null)
				RunTraversal(_data, ts.Token);
		});
		// As a background thread it does not keep the process alive on exit.
		workerThread.IsBackground = true;
		workerThread.Start();

		Logger.Instance.Info(string.Format("Started worker thread data == null => {0}", _data == null));
	}

	internal void Cancel()
	{
		if (IsRunning())
		{
			Logger.Instance.Info("DrawingThread.Stop worker thread state: " + workerThread.ThreadState.ToString());
			ts.Cancel();
		}
	}

	internal bool IsRunning()
	{
		if (workerThread != null)
		{
			return workerThread.IsAlive;
		}
		else
		{
			return false;
		}
	}

	public void Release(devDept.Eyeshot.Environment _data)
	{
		Logger.Instance.Info("Call to RegenThread CloseFast");

		// Cancel only signals the token, so the worker is awaited before the fields below are
		// cleared.
		Cancel();

		// Join blocks until RunTraversal, including its finally block, has returned.
		if (workerThread != null)
			workerThread.Join();

		if (ts != null)
		{
			ts.Dispose();
			ts = null;
		}

		workerThread = null;
		data = null;
		// Clearing the singleton makes the next GetInstance build a new object.
		_instance = null;
	}
}
