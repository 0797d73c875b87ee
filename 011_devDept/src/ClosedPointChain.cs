using System;
using System.Diagnostics;
using devDept.Geometry;
using static devDept.Eyeshot.Milling.Machining;

internal sealed class ClosedPointChain : ToolpathBase
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly bool restrict1Ref;

	/// <summary>
	/// The chain rejects some point lists at construction and keeps restrict1 for later IsValid
	/// calls.
	/// </summary>
	public ClosedPointChain(Point3D[] pointCoords, bool restrict1 = false) 
	: base(pointCoords)
	{
		// An invalid point list throws before restrict1 is stored.
		if(IsClosed(pointCoords) || IsSelfIntersecting(pointCoords)) 
		{
			throw new Exception(StringResources.GetString(923208541)); 
		}

		this.restrict1Ref = restrict1;
	}

	/// <summary>
	/// Copy constructor used by Clone, with no check on the points; restrict1Ref is taken from a
	/// ClosedPointChain source and is otherwise false.
	/// </summary>
	public ClosedPointChain(ToolpathBase spl) : base(spl)
	{
		this.restrict1Ref = (spl as ClosedPointChain)?.restrict1Ref ?? false;
	}

	public override bool IntersectsPath(Point3D[] pointCoords)
	{
		// IsValid is always false unless the instance was built with restrict1 true.
		if(!restrict1Ref)
			return false;
		
		return base.IntersectsPath(pointCoords);
	}

	public override object Clone()
	{
		return new ClosedPointChain(this);
	}
}
