/*
 * Base for comparers that order entities by transparency and by distance from a viewpoint.
 * Subclasses implement Compare and pass the colours they resolve for the two entities to
 * CompareByTransparencyAndDistance. The layers, materials and display mode fields are kept for the
 * subclasses to use.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

internal abstract class DepthComparerBase : IComparer<Entity>
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected Point3D origin;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected displayType displayMode;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected LayerKeyedCollection layers;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected MaterialKeyedCollection materials;

	public abstract int Compare(Entity p0, Entity p1);

	public DepthComparerBase(Point3D viewOrigin, LayerKeyedCollection layerCollection, MaterialKeyedCollection materialCollection)
	{
		origin = viewOrigin;
		layers = layerCollection;
		materials = materialCollection;
	}

	protected int CompareByTransparencyAndDistance(Entity first, Entity second, System.Drawing.Color firstColor, System.Drawing.Color secondColor)
	{
		// An opaque entity (alpha 255) always sorts before a transparent one, and two opaque
		// entities compare as equal.
		if ((firstColor.A < 255) && (secondColor.A == 255))
		{
			return 1;
		}
		if ((secondColor.A < 255) && (firstColor.A == 255))
		{
			return -1;
		}
		if ((firstColor.A == 255) && (secondColor.A == 255))
		{
			return 0;
		}
		// Both entities are transparent, so they are ordered by squared distance from their sort
		// centres to origin. Squaring keeps the order and avoids square roots.
		Point3D firstCenter = first.SortCenter;
		Point3D secondCenter = second.SortCenter;
		Point3D eye = origin;
		double firstDistance = ((firstCenter.X - eye.X) * (firstCenter.X - eye.X)) + ((firstCenter.Y - eye.Y) * (firstCenter.Y - eye.Y)) + ((firstCenter.Z - eye.Z) * (firstCenter.Z - eye.Z));
		// The farther entity comes first. If the first is at squared distance 100 and the second
		// at 25, Sign(25 - 100) = -1, which puts the first earlier.
		return System.Math.Sign(((secondCenter.X - eye.X) * (secondCenter.X - eye.X)) + ((secondCenter.Y - eye.Y) * (secondCenter.Y - eye.Y)) + ((secondCenter.Z - eye.Z) * (secondCenter.Z - eye.Z)) - firstDistance);
	}
}
