using System;
using System.Collections.Generic;
using System.Diagnostics;
using devDept.Eyeshot;
using devDept.Geometry;

internal sealed class GeometryLookup
{
	public GeometryLookup(int value)
	{
	}
	public static GeometryLookup Create(ParameterBlock block)
	{
		return new GeometryLookup(block.GetSource().ReadAlignedInt());
	}
}
