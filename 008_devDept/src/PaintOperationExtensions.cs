using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;

internal static class PaintOperationExtensions
{
	/// <summary>
	/// Combined modes count for each of their parts: FillThenStrokeClip is filling, stroking and
	/// clipping at once.
	/// </summary>
	public static bool IsFilling(this PaintMode value)
	{
		return value == PaintMode.Fill ||
		       value == PaintMode.FillThenStroke || 
		       value == PaintMode.FillClip ||
		       value == PaintMode.FillThenStrokeClip;
	}

	public static bool IsStroking(this PaintMode value)
	{
		return value == PaintMode.Stroke ||
		       value == PaintMode.FillThenStroke ||
		       value == PaintMode.StrokeClip ||
		       value == PaintMode.FillThenStrokeClip;
	}

	public static bool IsClipping(this PaintMode value)
	{
		// NeitherClip clips without filling or stroking.
		return value == PaintMode.FillClip ||
		       value == PaintMode.StrokeClip ||
		       value == PaintMode.FillThenStrokeClip || 
		       value == PaintMode.NeitherClip;
	}
}
