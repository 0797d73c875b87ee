using System;
using System.Numerics;
using devDept.Eyeshot.Entities;
using devDept.Graphics;
using devDept.Serialization;
using devDept.Geometry;
using System.Text;
using Point3D = devDept.Geometry.Point3D;

internal sealed class Cylinder : Cutter
{
	public Cylinder()
	{
	}

	public Cylinder(double inDiameter, double inHeight)
	{
		hkw = inDiameter;
		// hkx is the radius; hkz caches its square for the height formula below.
		hkx = inDiameter / 2;
		hky = inHeight;

		hkt = hkx;
		hku = 0;
		hkv = 0;

		hkz = hkx * hkx;
		// hla is the radius plus 5%; for a diameter of 10 it is 5.25.
		hla = hkx + hkx / 20.0;
	}

	public override Cutter __n8ffa09f75faad227832409b4(double Offset)
	{
		// Offsetting grows the diameter by twice the offset and the height by the offset, and uses
		// the offset as the corner radius.
		var temp = new ArcSegment(hkw + 2.0 * Offset, Offset, hky + Offset);
		return temp;
	}

	public override string ToString()
	{
		return StringResources.GetString(922952926) + hkw.ToString() + StringResources.GetString(922953079) + hky.ToString() + StringResources.GetString(923163380);
	}

	public override bool IntersectsTriangle(SegmentChain node, Edge2 curve, LevelTriangle edge, devDept.Geometry.Point3D[] edgeVertices)
	{
		bool collide = false;
		for (int i = 0; i < 3; i++)
		{
			// check vertex
			var v = edgeVertices[edge[i]];
			var vertex = new Vector32(v.X, v.Y, v.Z);
			if (hlk(node, curve, vertex, FeatureKind.VERTEX))
			{
				collide = true;
			}
		}

		// check the two vertetex cylinders
		var v1 = new Vector32();
		var v2 = new Vector32();
		// The vertex-cylinder checks use the triangle's crossing points at the node's start level;
		// both points are forced onto that level before testing.
		if (edge.ClipByLevel(ref v1, ref v2, node.Start.xeg, edgeVertices))
		{
			v1.xeg = node.Start.xeg;
			v2.xeg = node.Start.xeg;
			// check vertex 1 cylinder
			if (hlk(node, curve, v1, FeatureKind.VERTEX_CYL))
			{
				collide = true;
			}
			// check vertex 2 cylinder
			if (hlk(node, curve, v2, FeatureKind.VERTEX_CYL))
			{
				collide = true;
			}
		}
		return collide;
	}

	public override bool IntersectsTriangleInAxialRange(SegmentChain node, Edge2 curve, LevelTriangle edge, double lowBound, double highBound, devDept.Geometry.Point3D[] edgeVertices)
	{
		bool collide = false;
		for (int i = 0; i < 3; i++)
		{
			// check vertex
			var v = edgeVertices[edge[i]];
			var vertex = new Vector32(v.X, v.Y, v.Z);
			// Only vertices whose xef lies in [lowBound, highBound] are tested; the clipped level
			// points are always tested.
			if (vertex.xef >= lowBound)
			{
				if (vertex.xef <= highBound)
				{
					if (hlk(node, curve, vertex, FeatureKind.VERTEX))
					{
						collide = true;
					}
				}
			}
		}

		// check the two vertetex cylinders
		var v1 = new Vector32();
		var v2 = new Vector32();
		if (edge.ClipByLevel(ref v1, ref v2, node.Start.xeg, edgeVertices))
		{
			v1.xeg = node.Start.xeg;
			v2.xeg = node.Start.xeg;
			// check vertex 1 cylinder
			if (hlk(node, curve, v1, FeatureKind.VERTEX_CYL))
			{
				collide = true;
			}
			// check vertex 2 cylinder
			if (hlk(node, curve, v2, FeatureKind.VERTEX_CYL))
			{
				collide = true;
			}
		}
		return collide;
	}

	public override bool IntersectsTriangleInAngleRange(SegmentChain node, Edge2 curve, LevelTriangle edge, double loX, double hiX, devDept.Geometry.Point3D[] edgeVertices)
	{
		bool collide = false;
		for (int i = 0; i < 3; i++)
		{
			// check vertex
			var v = edgeVertices[edge[i]];
			var vertex = new Vector32(v.X, v.Y, v.Z);
			if (vertex.xee >= loX)
			{
				if (vertex.xee <= hiX)
				{
					if (hlk(node, curve, vertex, FeatureKind.VERTEX))
					{
						collide = true;
					}
				}
			}
		}

		// check the two vertetex cylinders
		var v1 = new Vector32();
		var v2 = new Vector32();
		if (edge.ClipByLevel(ref v1, ref v2, node.Start.xeg, edgeVertices))
		{
			v1.xeg = node.Start.xeg;
			v2.xeg = node.Start.xeg;
			// check vertex 1 cylinder
			if (hlk(node, curve, v1, FeatureKind.VERTEX_CYL))
			{
				collide = true;
			}
			// check vertex 2 cylinder
			if (hlk(node, curve, v2, FeatureKind.VERTEX_CYL))
			{
				collide = true;
			}
		}
		return collide;
	}

	protected override Tuple<double, double> __ndab616b0bff9b45261c1c6ac(Vector32 pos, Vector32 dir)
	{
		// This is the half-chord of the circle at height xef; it is NaN when |xef| is greater than
		// the radius.
		double rady = Math.Sqrt(hkz - (pos.xef * pos.xef));

		Vector32 pit = new Vector32(rady, pos.xef, 0);
		Vector32 mit = new Vector32(-rady, pos.xef, 0);

		Vector32 med = dir - pos;

		pit.xep(pos, med);
		mit.xep(pos, med);

		double outmin, outmax;

		if (pit.xeg > mit.xeg)
		{
			outmin = pit.xee;
			outmax = pit.xeg;
		}
		else
		{
			outmin = mit.xee;
			outmax = mit.xeg;
		}

		return new Tuple<double, double>(outmin, outmax);
	}

	public override double ClassifyRadius(double Z)
	{
		// Heights up to the radius return 0 and anything above returns -1.
		return (Z <= hkx ? 0 : -1);
	}

	public override double GetRadius(double U)
	{
		return hkx;
	}
}
