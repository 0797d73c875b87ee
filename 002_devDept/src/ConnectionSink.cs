/*
 * Subscribes itself to a COM connection point found in the container and forwards the three
 * manipulation callbacks to target. It keeps the advise cookie so that Dispose can unsubscribe.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

internal sealed class ConnectionSink : IManipulationSink, IDisposable
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly IConnectionPoint connectionPoint;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly IManipulationSink target;

	/// <summary>
	/// A value of -1 means no subscription is held.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int cookie = -1;

	public ConnectionSink(IConnectionPointContainer container, IManipulationSink target)
	{
		this.target = target;
		Guid riid = new Guid(StringTable.plg(-908604575));
		container.FindConnectionPoint(ref riid, out connectionPoint);
		connectionPoint.Advise(this, out cookie);
	}

	public void SetOrigin(float A_0, float A_1)
	{
		target.SetOrigin(A_0, A_1);
	}

	public void SetTransform(float A_0, float A_1, float A_2, float A_3, float A_4, float A_5, float A_6, float A_7, float A_8, float A_9, float A_10, float A_11)
	{
		target.SetTransform(A_0, A_1, A_2, A_3, A_4, A_5, A_6, A_7, A_8, A_9, A_10, A_11);
	}

	public void SetTranslation(float A_0, float A_1, float A_2, float A_3, float A_4, float A_5, float A_6)
	{
		target.SetTranslation(A_0, A_1, A_2, A_3, A_4, A_5, A_6);
	}

	private void Dispose(bool disposing)
	{
		if (disposing)
		{
			// Unadvise runs only when Advise set a cookie; the finalizer passes false and so
			// leaves the connection point alone.
			if (cookie != -1)
			{
				connectionPoint.Unadvise(cookie);
			}
			// After an explicit dispose the finalizer no longer runs.
			GC.SuppressFinalize(this);
		}
	}

	~ConnectionSink()
	{
		Dispose(false);
	}

	public void Dispose()
	{
		Dispose(true);
	}
}
