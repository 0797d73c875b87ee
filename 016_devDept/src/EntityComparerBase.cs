using System.Collections.Generic;
using System.Drawing;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

/// <summary>
/// Orders entities for drawing transparency: opaque entities first, then the transparent ones
/// back to front, the farthest from the view point (by bounding box centre) first.
/// </summary>
internal abstract class EntityComparerBase : IComparer<Entity>
{
	protected readonly Point3D ViewPoint;

	protected readonly LayerKeyedCollection Layers;

	protected readonly MaterialKeyedCollection Materials;

	protected EntityComparerBase(Point3D viewPoint, LayerKeyedCollection layers, MaterialKeyedCollection materials)
	{
		ViewPoint = viewPoint;
		Layers = layers;
		Materials = materials;
	}

	public abstract int Compare(Entity a, Entity b);

	/// <summary>
	/// A colour with alpha below 255 makes its entity transparent.
	/// </summary>
	protected int CompareByDepth(Entity a, Entity b, Color colorA, Color colorB)
	{
		return CompareByDepth(a, b, colorA.A < 255, colorB.A < 255);
	}

	protected int CompareByDepth(Entity a, Entity b, bool transparentA, bool transparentB)
	{
		if (transparentA != transparentB)
		{
			return transparentA ? 1 : -1;
		}
		if (!transparentA)
		{
			return 0;
		}
		// Farther first: the larger distance sorts before the smaller one.
		return DistanceFromView(b).CompareTo(DistanceFromView(a));
	}

	private double DistanceFromView(Entity entity)
	{
		if (entity.BoxMin == null || entity.BoxMax == null)
		{
			return 0;
		}
		return Point3D.Distance(ViewPoint, Point3D.MidPoint(entity.BoxMin, entity.BoxMax));
	}
}
