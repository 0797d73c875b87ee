/*
 * Runs a vertex traversal of an Eyeshot model on one background thread at a time, with all state
 * kept in static fields shared by every instance. Start stores the environment, creates a fresh
 * cancellation source and launches the thread. Stop only requests cancellation. Reset stops the
 * run, waits for the thread with Join and clears everything, including the singleton. RunTraversal
 * returns early when the stored environment is null and always clears that environment when it
 * finishes.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using devDept.Diagnostic;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

internal sealed class AnalysisRunner
{
	private static AnalysisRunner instance;

	private static Thread thread;

	private static devDept.Eyeshot.Environment environment;

	public static object syncRoot = new object();

	private static CancellationTokenSource cancellation = new CancellationTokenSource();

	/// <summary>
	/// Double-checked locking: the second null test inside the lock keeps two racing callers from
	/// each creating an instance.
	/// </summary>
	public static AnalysisRunner GetInstance()
	{
		if (instance == null)
		{
			lock (syncRoot)
			{
				if (instance == null)
				{
					instance = new AnalysisRunner();
				}
			}
		}
		return instance;
	}

	internal static void RunTraversal(object model, object state)
	{
		try
		{
			devDept.Eyeshot.Environment env = (Model)model;
			if (environment == null)
			{
				return;
			}
			BlockReference root = env.GetRootReference();
			TraversalParams traversal = new TraversalParams((Transformation)null, env);
			IList<Point3D> vertices;
			root.GetAllVerticesParallel(traversal, state, out vertices);
		}
		catch (Exception e)
		{
			Logger.Instance.Error(StringResolver.GetString(-436330934), e.Message, (Exception)null);
		}
		finally
		{
			if (state != null)
			{
				CancellationToken token = (CancellationToken)state;
				// Processing is switched off only for a cancelled run, and the environment is read
				// here before the line below clears it.
				if (token.IsCancellationRequested && environment != null)
				{
					environment.SetProcessing(false);
				}
			}
			environment = null;
		}
	}

	internal void Start(devDept.Eyeshot.Environment env)
	{
		if (IsRunning())
		{
			return;
		}
		if (cancellation != null)
		{
			cancellation.Dispose();
			cancellation = null;
		}
		cancellation = new CancellationTokenSource();
		environment = env;
		// The thread passes on the env argument captured by the lambda, while RunTraversal's own
		// null check looks at the static field set just above.
		thread = new Thread(() =>
		{
			if (cancellation != null)
			{
				RunTraversal(env, cancellation.Token);
			}
		});
		thread.IsBackground = true;
		thread.Start();
	}

	internal void Stop()
	{
		if (IsRunning())
		{
			cancellation.Cancel();
		}
	}

	internal bool IsRunning()
	{
		if (thread != null)
		{
			return thread.IsAlive;
		}
		return false;
	}

	public void Reset(devDept.Eyeshot.Environment env)
	{
		Stop();
		// Join blocks until the traversal thread ends, so the token source below is disposed only
		// after that thread has finished.
		if (thread != null)
			thread.Join();
		if (cancellation != null)
		{
			cancellation.Dispose();
			cancellation = null;
		}
		thread = null;
		environment = null;
		// Clearing the singleton makes the next GetInstance build a new runner.
		instance = null;
	}
}
