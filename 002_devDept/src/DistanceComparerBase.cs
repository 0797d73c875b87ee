/*
 * Base for comparers that order Entity objects: a subclass implements Compare and calls one of the
 * two helpers with each entity's color or a per-entity flag. Both helpers put the opaque or
 * unflagged entity first, call two opaque or unflagged entities equal, and rank the remaining
 * pairs by squared distance of adjb from ReferencePoint, farther first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

internal abstract class DistanceComparerBase : IComparer<Entity>
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected Point3D ReferencePoint;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected displayType DisplayType;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected LayerKeyedCollection LayerCollection;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected MaterialKeyedCollection MaterialCollection;

	public abstract int Compare(Entity x, Entity y);

	public DistanceComparerBase(Point3D referencePoint, LayerKeyedCollection layers, MaterialKeyedCollection materials)
	{
		ReferencePoint = referencePoint;
		LayerCollection = layers;
		MaterialCollection = materials;
	}

	protected int CompareByAlphaThenDistance(Entity first, Entity second, Color firstColor, Color secondColor)
	{
		// Any alpha below 255 counts as translucent, and a mixed pair is decided by alpha alone
		// before any distance is computed.
		if (firstColor.A < 255 && secondColor.A == 255)
		{
			return 1;
		}
		if (secondColor.A < 255 && firstColor.A == 255)
		{
			return -1;
		}
		if (firstColor.A == 255 && secondColor.A == 255)
		{
			return 0;
		}
		Point3D point = first.adjb;
		Point3D point2 = second.adjb;
		Point3D point3 = ReferencePoint;
		// Squared distances keep the order of true distances without a square root; with first at
		// 9 and second at 4, Math.Sign(4 - 9) gives -1, so the farther first entity sorts earlier.
		double num = (point.X - point3.X) * (point.X - point3.X) + (point.Y - point3.Y) * (point.Y - point3.Y) + (point.Z - point3.Z) * (point.Z - point3.Z);
		return Math.Sign((point2.X - point3.X) * (point2.X - point3.X) + (point2.Y - point3.Y) * (point2.Y - point3.Y) + (point2.Z - point3.Z) * (point2.Z - point3.Z) - num);
	}

	protected int CompareByFlagThenDistance(Entity first, Entity second, bool firstFlag, bool secondFlag)
	{
		if (firstFlag && !secondFlag)
		{
			return 1;
		}
		if (secondFlag && !firstFlag)
		{
			return -1;
		}
		// Same rule as the alpha helper, with a true flag in the place of alpha below 255.
		if (!firstFlag && !secondFlag)
		{
			return 0;
		}
		Point3D point = first.adjb;
		Point3D point2 = second.adjb;
		Point3D point3 = ReferencePoint;
		double num = (point.X - point3.X) * (point.X - point3.X) + (point.Y - point3.Y) * (point.Y - point3.Y) + (point.Z - point3.Z) * (point.Z - point3.Z);
		return Math.Sign((point2.X - point3.X) * (point2.X - point3.X) + (point2.Y - point3.Y) * (point2.Y - point3.Y) + (point2.Z - point3.Z) * (point2.Z - point3.Z) - num);
	}
}
