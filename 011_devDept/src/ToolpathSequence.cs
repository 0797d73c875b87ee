using System;
using System.Collections.Generic;
using System.Diagnostics;
internal class ToolpathSequence : ToolpathCommand
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected CurveData Source;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected double LineWidth;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected List<IncumbentPoint>[] Segments;

	public ToolpathSequence()
	{
		RenderContext = null;
		Owner = null;
		Source = null;
		LineWidth = 0.0;
		shapes.Clear();
		shapes.Add(new ToolpathTask());
		pathDivisionsLength = 0.1;
	}

	public override void Dispose()
	{
		shapes.Clear();
		base.Dispose();
	}

	public void SetSource(CurveData source)
	{
		Source = source;
		shapes[0].ClearItems();
	}

	public void SetLineWidth(double width)
	{
		LineWidth = width;
	}

	public double GetLineWidth()
	{
		return LineWidth;
	}

	/// <summary>
	/// Valid only after Recompute. The array is new but the lists are shared.
	/// </summary>
	public List<IncumbentPoint>[] GetSegments()
	{
		List<IncumbentPoint>[] array = new List<IncumbentPoint>[Segments.Length];
		for (int i = 0; i < Segments.Length; i++)
		{
			array[i] = Segments[i];
		}
		return array;
	}

	public override void Recompute()
	{
		RebuildInternal();
	}

	private void RebuildInternal()
	{
		Segments = new List<IncumbentPoint>[Source.Commands.Count];
		for (int i = 0; i < Source.Commands.Count; i++)
		{
			ValueSource curve = Source.Commands[i];
			CreatePath(curve);
			shapes[0].Recompute();
			// The points are copied before the shared shape is cleared for the next curve.
			Segments[i] = new List<IncumbentPoint>(shapes[0].GetPathPoints());
			shapes[0].ClearItems();
		}
	}

	private void CreatePath(ValueSource curve)
	{
		// count is the whole part of length/0.1 + 1, and count+1 points with s from 0 to 1
		// inclusive are taken. Example: length 0.25 gives 3.5, so count 3 and s = 0, 1/3, 2/3, 1.
		uint count = (uint)(curve.GetScale() / pathDivisionsLength + 1.0);
		for (uint i = 0u; i <= count; i++)
		{
			double s = (double)i / (double)count;
			Vector32 vector = curve.Sample(s);
			IncumbentPoint item = new IncumbentPoint(vector.X, vector.Y, vector.Z);
			// The sampled Z is replaced, so every point sits at the line-width height.
			item.Z = LineWidth;
			shapes[0].AddPoint(item);
		}
	}
}
