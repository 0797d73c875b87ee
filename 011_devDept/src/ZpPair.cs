using System;
using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;

internal sealed class ZpPair
{
	public ZpPair(SampleHeader first, SampleHeader second)
	{

	}

	/// <summary>
	/// Both headers come from the same source in order; the first read becomes the first header.
	/// </summary>
	public static ZpPair FromSource(ParameterBlock source)
	{
		return new ZpPair(SampleHeader.ReadHeader(source), SampleHeader.ReadHeader(source));
	}
}
