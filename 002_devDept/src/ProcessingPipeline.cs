/*
 * Collects steps in a public list: each Add overload wraps its argument, as a MeasuredShape or an
 * aho, and appends it. The copy constructor and Dispose do no work.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class ProcessingPipeline : IDisposable
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public List<ResourceBase> Steps = new List<ResourceBase>();

	public ProcessingPipeline()
	{
	}

	public ProcessingPipeline(ProcessingPipeline other)
	{
	}

	public void Dispose()
	{
	}

	public void Add(DistanceSegment segment)
	{
		Steps.Add(new MeasuredShape(segment));
	}

	public void Add(bkb item)
	{
		Steps.Add(new aho(item));
	}
}
