/*
 * An abstract comparer that subclasses use to order entities against a reference point. The
 * CompareByDepth helpers sort opaque or unflagged entities first and treat them as ties.
 * Translucent or flagged entities follow, ordered farthest from the origin first by their sphere
 * centres.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

internal abstract class EntityComparer : IComparer<Entity>
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected Point3D origin;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected displayType displayMode;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected LayerKeyedCollection layers;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected MaterialKeyedCollection materials;
	public abstract int Compare(Entity x, Entity y);

	public EntityComparer(Point3D cp, LayerKeyedCollection lrs, MaterialKeyedCollection mtls)
	{
		origin = cp;
		layers = lrs;
		materials = mtls;
	}

	/// <summary>
	/// Alpha 255 means opaque. Opaque sorts before translucent, and two opaque entities compare
	/// equal, so the sort decides their order.
	/// </summary>
	protected int CompareByDepth(Entity x, Entity y, Color clrx, Color clry)
	{
		if (clrx.A < 255 && clry.A == 255)
			return 1;
		if (clry.A < 255 && clrx.A == 255)
			return -1;
		if (clrx.A == 255 && clry.A == 255)
			return 0;

		var ctrx = x.sphereCenter;
		var ctry = y.sphereCenter;

		// Squared distances are enough because only the sign is used. If x is at squared distance
		// 10 and y at 4, sign(4 - 10) = -1, so the farther x comes first.
		var cl2ctr = DistanceSquared(ctrx, origin);

		return Math.Sign(DistanceSquared(ctry, origin) - cl2ctr);
	}

	/// <summary>
	/// Same ordering as the colour overload, with a true flag playing the part of a translucent
	/// entity.
	/// </summary>
	protected int CompareByDepth(Entity x, Entity y, bool invx, bool invy)
	{
		if (invx && !invy)
			return 1;
		if (invy && !invx)
			return -1;
		if (!invx && !invy)
			return 0;

		var ctrx = x.sphereCenter;
		var ctry = y.sphereCenter;

		var cl2ctr = DistanceSquared(ctrx, origin);

		return Math.Sign(DistanceSquared(ctry, origin) - cl2ctr);
	}

	private static double DistanceSquared(Point3D p, Point3D q)
	{
		double dx = p.X - q.X;
		double dy = p.Y - q.Y;
		double dz = p.Z - q.Z;
		return dx * dx + dy * dy + dz * dz;
	}
}
